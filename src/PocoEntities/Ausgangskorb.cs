using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>An order waiting to be sent to the bank.</summary>
    public class Ausgangskorb : PocoBase
    {
        public int AusgangskorbID { get; set; }
    }
}
