using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.PocoEntities.Interface;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    public class Konto : PocoBase, IPrognoseKonto
    {
        private Kontotyp _kontotyp;
        private Waehrung _waehrung;

        public int KontoID { get; set; }

        public string Kontoname { get; set; }

        public bool? KontoAktiv { get; set; }

        /// <summary>The account is a favourite of the navigation bar.</summary>
        public bool? Favorit { get; set; }

        /// <summary>The account type (Kontoart ids: 101.. cash, 401/402/501 depots, 601 points).</summary>
        public int KontotypID { get; set; }

        public int? WaehrungID { get; set; }

        /// <summary>The stored program balance.</summary>
        public decimal? Kontostand { get; set; }

        /// <summary>The balance the bank reported last.</summary>
        public decimal? Bankkontostand { get; set; }

        /// <summary>The online access; 0 or null is offline.</summary>
        public int? OnlineZugang { get; set; }

        /// <summary>The date of the last online transaction query.</summary>
        public DateTime? LUAbfrage { get; set; }

        public bool? IgnoreForBudget { get; set; }

        /// <summary>The counter account (of a collective transfer).</summary>
        public int? GegenkontoID { get; set; }

        /// <summary>Selected by the caller of the running forecast; not stored.</summary>
        [NotMapped]
        public bool KontoUsedForPrognose { get; set; }

        public Kontotyp Kontotyp
        {
            get => GetEntity(KontotypID, _kontotyp);
            set
            {
                _kontotyp = value;
                KontotypID = value?.KontotypID ?? 0;
            }
        }

        public Waehrung Waehrung
        {
            get => GetEntity(WaehrungID, _waehrung);
            set
            {
                _waehrung = value;
                WaehrungID = value?.WaehrungID;
            }
        }

        public bool IsPunktekonto => KontotypID == 601;

        public bool IsDepot => KontotypID == 401 || KontotypID == 402 || KontotypID == 501;

        public bool IsOnlineKonto => OnlineZugang > 0;

        public bool IsWertpapierDepot => KontotypID == Kontotyp.Wertpapier;

        /// <summary>An online account whose program balance differs from the bank balance.</summary>
        public bool KontostandAbweichung => OnlineZugang > 0 && Kontostand.GetValueOrDefault() != Bankkontostand.GetValueOrDefault();

        /// <summary>The bookings of this account.</summary>
        public IList<Buchung> BuchungKontoIDSet => GetSet<Buchung>(b => b.KontoID == KontoID);

        /// <summary>The bookings that have this account as counter account.</summary>
        public IList<Buchung> BuchungGegenKontoIDSet => GetSet<Buchung>(b => b.GegenkontoID == KontoID);

        /// <summary>The outbox entries of the bookings of this account.</summary>
        public IList<Ausgangskorb> AusgangskorbSet => GetSet<Ausgangskorb>(a => a.Buchung?.KontoID == KontoID);

        /// <summary>
        /// The program balance as of the date: the sum of the account's booked rows (Buchungstyp 0, split parts
        /// counted through their main row) up to that day; with the flags also its expected (2), scheduled (4) and
        /// future (3) rows.
        /// </summary>
        public decimal GetKontostandZuDatum(DateTime datum, bool mitErwarteten, bool mitVorgemerkten, bool mitZukuenftigen)
        {
            return BuchungKontoIDSet
                .Where(b => !b.SplittID.HasValue && b.Valuta.Date <= datum.Date
                            && (b.Buchungstyp == 0 || mitErwarteten && b.Buchungstyp == 2 || mitVorgemerkten && b.Buchungstyp == 4 || mitZukuenftigen && b.Buchungstyp == 3))
                .Sum(b => b.Betrag.GetValueOrDefault());
        }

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
