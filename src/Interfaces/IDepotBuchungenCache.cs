namespace Rendazo.DalraNex.Services.Interfaces
{
    /// <summary>The depot booking list computed in the background.</summary>
    public interface IDepotBuchungenCache
    {
        void Start();

        void Stop();

        void Reset();
    }
}
