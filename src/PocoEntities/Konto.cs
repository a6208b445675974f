using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    public class Konto : PocoBase
    {
        private Kontotyp _kontotyp;

        public int KontoID { get; set; }

        public string Kontoname { get; set; }

        public int KontotypID { get; set; }

        public int? OnlineZugang { get; set; }

        public decimal? Kontostand { get; set; }

        /// <summary>The bookings of this account.</summary>
        public IList<Buchung> BuchungKontoIDSet => GetSet<Buchung>(b => b.KontoID == KontoID);

        public Kontotyp Kontotyp
        {
            get => GetEntity(KontotypID, _kontotyp);
            set
            {
                _kontotyp = value;
                KontotypID = value?.KontotypID ?? 0;
            }
        }

        public bool IsOnlineKonto => OnlineZugang > 0;

        public bool IsWertpapierDepot => KontotypID == Kontotyp.Wertpapier;

        public static void PreloadDataAndAllNavigationSets(IUnitOfWork uow)
        {
            uow.GetRepository<Konto>().GetAll();
        }

        /// <summary>
        /// Sets Kontostand to the sum of the account's bookings that are booked on it; split parts are left out,
        /// their main booking carries the total. Nothing is saved.
        /// </summary>
        public void CalculateAccountBalance(bool speichern)
        {
            Kontostand = BuchungKontoIDSet.Where(b => b.BuchungstypEnum == BuchungsTyp.Konto && b.SplittID == null)
                .Sum(b => b.Betrag.GetValueOrDefault());
        }
    }
}
