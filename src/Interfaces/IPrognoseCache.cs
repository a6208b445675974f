namespace Rendazo.DalraNex.Services.Interfaces.Prognose
{
    /// <summary>The cache of the financial forecast.</summary>
    public interface IPrognoseCache
    {
        void Reset();
    }
}
