using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.Interfaces
{
    public interface IWaehrungsCache
    {
        Waehrung Hauswaehrung { get; }
    }
}
