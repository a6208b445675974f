using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>An outbox entry: an order for the bank.</summary>
    public class Ausgangskorb : PocoBase
    {
        private Buchung _buchung;

        public int AusgangskorbID { get; set; }

        /// <summary>2: waiting to be sent; 4: at the bank for a later execution.</summary>
        public int? AkAktiv { get; set; }

        /// <summary>The header of a collective transfer.</summary>
        public bool IsSammler { get; set; }

        public int? BuchungID { get; set; }

        public string AkEmpfName { get; set; }

        public Buchung Buchung
        {
            get => GetEntity(BuchungID, _buchung);
            set
            {
                _buchung = value;
                BuchungID = value?.BuchungID;
            }
        }

        public static void PreloadDataAndAllNavigationSets(IUnitOfWork uow)
        {
            uow.GetRepository<Ausgangskorb>().GetAll();
        }
    }
}
