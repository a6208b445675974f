using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    public class Waehrung : PocoBase
    {
        public int WaehrungID { get; set; }

        /// <summary>The ISO code.</summary>
        public string Kuerzel { get; set; }

        public bool? HausWaehrung { get; set; }
    }
}
