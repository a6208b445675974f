using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>An order in the outbox.</summary>
    public class Ausgangskorb : PocoBase
    {
        public int AusgangskorbID { get; set; }

        public int? BuchungID { get; set; }

        public string AkEmpfName { get; set; }

        public Buchung Buchung => GetEntity<Buchung>(BuchungID);

        public static void PreloadDataAndAllNavigationSets(IUnitOfWork uow)
        {
            uow.GetRepository<Ausgangskorb>().GetAll();
        }
    }
}
