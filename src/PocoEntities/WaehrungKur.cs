using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>An exchange rate of a currency.</summary>
    public class WaehrungKur : PocoBase
    {
        public int WaehrungKurID { get; set; }
    }
}
