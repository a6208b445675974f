using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A rule of the booking rules.</summary>
    public class Regelverwaltung : PocoBase
    {
        public int RegelverwaltungID { get; set; }

        public bool? Systemregel { get; set; }
    }
}
