using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using LT5Banking.Interface;
using LT5Common;
using Rendazo.Banking.Adapter.Interfaces;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.PocoEntities.Interface;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    public class Konto : PocoBase, IPrognoseKonto, IBankAccount
    {
        private Kontotyp _kontotyp;
        private Waehrung _waehrung;
        private Bank _bank;

        public int KontoID { get; set; }

        public string Kontoname { get; set; }

        public bool? KontoAktiv { get; set; }

        public string KontaktID { get; set; }

        /// <summary>The account is a favourite of the navigation bar.</summary>
        public bool? Favorit { get; set; }

        /// <summary>The account type (Kontoart ids: 101.. cash, 401/402/501 depots, 601 points).</summary>
        public int KontotypID { get; set; }

        public int? WaehrungID { get; set; }

        public string BLZ { get; set; }

        public string BIC { get; set; }

        public int? BankID { get; set; }

        /// <summary>The TAN medium of the account's bank access.</summary>
        public string TANMedium { get; set; }

        public string HBCIVersion { get; set; }

        public bool KontotickerAktivAsBool { get; set; }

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

        public Bank Bank
        {
            get => GetEntity(BankID, _bank);
            set
            {
                _bank = value;
                BankID = value?.BankID;
            }
        }

        public bool IsPunktekonto => KontotypID == 601;

        public bool IsDepot => KontotypID == 401 || KontotypID == 402 || KontotypID == Kontotyp.Wertpapier;

        public bool IsOnlineKonto => OnlineZugang > 0;

        public bool IsWertpapierDepot => KontotypID == Kontotyp.Wertpapier;

        /// <summary>An online account whose program balance differs from the bank balance.</summary>
        public bool KontostandAbweichung => OnlineZugang > 0 && Kontostand.GetValueOrDefault() != Bankkontostand.GetValueOrDefault();

        /// <summary>The bookings of this account.</summary>
        public IList<Buchung> BuchungKontoIDSet => GetSet<Buchung>(b => b.KontoID == KontoID);

        /// <summary>The orders of this depot account.</summary>
        public IList<DepotOrder> DepotOrderSet => GetSet<DepotOrder>(d => d.KontoID == KontoID);

        public string KontotypBezeichnung => Kontotyp?.Bezeichnung;

        public string Waehrungskuerzel => Waehrung?.Kuerzel;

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

        /// <summary>The bank code, or "" when there is none.</summary>
        public string GetBlzSafe()
        {
            return BLZ ?? string.Empty;
        }

        /// <summary>The banking engine's contact of the account's bank, or null for an account without online access.</summary>
        public LtContact GetLtContact()
        {
            return LtContacts.Find(BLZ);
        }

        /// <summary>How the account is reached; offline without a bank contact.</summary>
        public LtAccessType GetLtAccessType()
        {
            LtContact contact = GetLtContact();
            return contact == null ? LtAccessType.Offline : new LtAccessType(contact.AccessTypeName, contact.AccessTypeCode);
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

        /// <summary>
        /// Sets the balance of a depot account: for each security the holding after its last order times its
        /// latest price (else the order's price) divided by the price divisor, in the account's currency.
        /// </summary>
        public void CalculateDepotAccountBalance(IEnumerable<DepotOrder> orders)
        {
            var cache = DataProviderContainer.Resolve<IWaehrungsCache>();
            var heute = DateTime.Today;
            var summe = 0m;
            foreach (var gruppe in orders.Where(o => o.OrderDatum.Date <= heute).GroupBy(o => o.WertpapierID))
            {
                var letzte = gruppe.OrderBy(o => o.OrderDatum).ThenBy(o => o.DepotOrderID).Last();
                var wertpapier = letzte.Wertpapier;
                var kurs = GetSet<Kur>(k => k.WertpapierID == gruppe.Key && k.Datum <= heute)
                    .OrderBy(k => k.Datum).LastOrDefault()?.Kurs ?? letzte.Kurs ?? 0;
                var kursfaktor = wertpapier?.Kursfaktor ?? 1;
                var wert = (letzte.Bestand ?? 0) * kurs / (kursfaktor < 1 ? 1 : kursfaktor);
                if (cache != null && wertpapier != null)
                {
                    var kursVon = cache.GetKursValueByDate(cache.WaehrungByKuerzel(wertpapier.Waehrung), heute);
                    var kursZu = Waehrung == null ? 1 : cache.GetKursValueByDate(Waehrung, heute);
                    wert = kursVon == 0 ? wert : wert / kursVon * kursZu;
                }
                summe += wert;
            }
            Kontostand = Math.Round(summe, 2, MidpointRounding.AwayFromZero);
        }
    }
}

