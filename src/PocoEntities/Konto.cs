using System.Collections.Generic;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    public class Konto : PocoBase
    {
        private Kontotyp _kontotyp;

        public int KontoID { get; set; }

        public string Kontoname { get; set; }

        public int KontotypID { get; set; }

        /// <summary>The account is a favourite of the navigation bar.</summary>
        public bool? Favorit { get; set; }

        public bool? KontoAktiv { get; set; }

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
    }
}
