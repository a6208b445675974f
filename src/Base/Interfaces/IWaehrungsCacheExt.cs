namespace Rendazo.DalraNex.Services.Base.Interfaces
{
    /// <summary>The extended view of a currency cache.</summary>
    public interface IWaehrungsCacheExt
    {
    }
}
