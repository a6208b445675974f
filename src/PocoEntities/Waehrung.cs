using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A currency.</summary>
    public class Waehrung : PocoBase
    {
        public int WaehrungID { get; set; }

        public string Kuerzel { get; set; }
    }
}
