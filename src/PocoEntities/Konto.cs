using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Interfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    public class Konto : PocoBase
    {
        private Waehrung _waehrung;
        private Kontotyp _kontotyp;

        public int KontoID { get; set; }

        public string Kontoname { get; set; }

        public string KontaktID { get; set; }

        public int? OnlineZugang { get; set; }

        public int KontotypID { get; set; }

        public int? WaehrungID { get; set; }

        public decimal? Kontostand { get; set; }

        /// <summary>The bookings of this account.</summary>
        public IList<Buchung> BuchungKontoIDSet => GetSet<Buchung>(b => b.KontoID == KontoID);

        /// <summary>The orders of this depot account.</summary>
        public IList<DepotOrder> DepotOrderSet => GetSet<DepotOrder>(d => d.KontoID == KontoID);

        public Waehrung Waehrung
        {
            get => GetEntity(WaehrungID, _waehrung);
            set
            {
                _waehrung = value;
                WaehrungID = value?.WaehrungID;
            }
        }

        public Kontotyp Kontotyp
        {
            get => GetEntity(KontotypID, _kontotyp);
            set
            {
                _kontotyp = value;
                KontotypID = value?.KontotypID ?? 0;
            }
        }

        public string KontotypBezeichnung => Kontotyp?.Bezeichnung;

        public string Waehrungskuerzel => Waehrung?.Kuerzel;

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
