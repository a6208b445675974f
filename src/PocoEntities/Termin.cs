using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A scheduled payment or standing order.</summary>
    public class Termin : PocoBase
    {
        public int TerminID { get; set; }
    }
}
