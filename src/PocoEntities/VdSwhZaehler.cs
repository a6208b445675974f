using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A meter of the housing costs.</summary>
    public class VdSwhZaehler : PocoBase
    {
        public int VdSwhZaehlerID { get; set; }
    }
}
