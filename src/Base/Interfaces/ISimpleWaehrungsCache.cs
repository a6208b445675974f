namespace Rendazo.DalraNex.Services.Base.Interfaces
{
    /// <summary>A currency cache as seen by simple readers.</summary>
    public interface ISimpleWaehrungsCache
    {
    }
}
