/*
 * Checks the depot booking cache, which computes bookings for a securities depot in the background
 * from orders, prices and exchange rates, and computes them again when those change. Because the
 * runs are asynchronous, the tests wait for IsReady through WarteBis, or for the changed event,
 * before they read the list, the account balance or the order history fields. Erstellen, Heute,
 * Preis and WarteBis come from WaehrungTestDaten.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Configurations;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.DalraNex.Services.WertpapierHelper;
using Rendazo.Utils.Classes;
using Xunit;
using static Rendazo.DalraNex.Services.Tests.WaehrungTestDaten;

namespace Rendazo.DalraNex.Services.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so these tests never overlap with
    /// another test of the "Start" collection.
    /// </summary>
    [Collection("Start")]
    public class DepotBuchungenTests
    {
        /// <summary>
        /// Cast to the concrete cache, whose members the tests read.
        /// </summary>
        private static DepotBuchungenCache DepotCache => (DepotBuchungenCache)DataProviderContainer.Resolve<IDepotBuchungenCache>();

        private static string Buchungen(DepotBuchungenCache cache)
        {
            // Formats each entry as days from Heute, purpose and home amount. Invariant culture
            // makes decimals print with a point, e.g. "-10 Bestandsänderung Depot 459.55".
            return string.Join(" | ", cache.DepotBuchungen.Cast<DepotBuchungPlain>().Select(b =>
                string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", (b.Valuta - Heute).Days, b.Verwendungszweck, b.BetragHauswaehrung)));
        }

        private static decimal Summe(DepotBuchungenCache cache)
        {
            // Entries without a home amount count as 0.
            return cache.DepotBuchungen.Cast<DepotBuchungPlain>().Sum(b => b.BetragHauswaehrung ?? 0);
        }

        /// <summary>Waits until a run that started after the call has finished.</summary>
        private static void WarteAufNeueBerechnung(DepotBuchungenCache cache, Action aenderung)
        {
            var laeufe = 0;
            // The handler is added before the change is made, so a run that the change starts
            // cannot finish unseen. The wait then needs at least one reported run and a ready
            // cache.
            EventHandler<DepotBuchungsCacheDepotBuchungenChangedEventArgs> handler = (s, e) => laeufe++;
            cache.DepotBuchungenChangedEvent += handler;
            aenderung();
            WarteBis(() => laeufe > 0 && cache.IsReady);
            cache.DepotBuchungenChangedEvent -= handler;
        }

        [Fact]
        public void DepotBuchungenFolgenOrdersKursenUndDevisenkursen()
        {
            using (Erstellen(mitDepot: true))
            {
                var cache = DepotCache;
                WarteBis(() => cache.IsReady);
                Assert.True(cache.IsRunning);
                // These five entries sum to 459.55 − 5.00 − 195.00 + 40.45 − 12.00 = 288.00, the
                // balance the depot account must show.
                Assert.Equal("-10 Bestandsänderung Depot 459.55 | -10 Aktienverlust Depot -5.00 | -5 Bestandsänderung Depot -195.00 | "
                             + "-5 Aktiengewinn Depot 40.45 | -2 Aktienverlust Depot -12.00", Buchungen(cache));
                var depot = DataProviderContainer.DefaultUnitOfWork.GetRepository<Konto>().Single();
                Assert.Equal(288.00m, depot.Kontostand);
                Assert.Equal(288.00m, Summe(cache));
                Assert.All(cache.DepotBuchungen.Cast<DepotBuchungPlain>(), b => Assert.Equal("EUR", b.WaehrungKuerzel));

                var uow = DataProviderContainer.DefaultUnitOfWork;
                // A reader still enumerating the list while a recalculation fills it goes on over what it got.
                using (var gelesen = cache.DepotBuchungen.GetEnumerator())
                {
                    Assert.True(gelesen.MoveNext());
                    WarteAufNeueBerechnung(cache, () =>
                    {
                        // Setting today's price to 70 starts a new run, which raises the sum to
                        // 336.00, 48.00 more than before.
                        Preis(uow, uow.GetRepository<Wertpapier>().Single(), Heute, 70m);
                        uow.Save();
                    });
                    Assert.True(gelesen.MoveNext());
                }
                Assert.Equal(336.00m, Summe(cache));

                var waehrungen = (WaehrungsHelper.WaehrungsCache)DataProviderContainer.Resolve<IWaehrungsCache>();
                // A new USD rate for today also starts a run and brings the sum to 300.00.
                WarteAufNeueBerechnung(cache, () => waehrungen.SetKursForDate(waehrungen.WaehrungByKuerzel("USD"), Heute, 1.4m));
                Assert.Equal(300.00m, Summe(cache));

                // Stopped, a reset only marks the list as pending; the start computes it again.
                cache.Stop();
                cache.Reset();
                Assert.Empty(cache.DepotBuchungen);
                Assert.False(cache.IsReady);
                cache.Start();
                WarteBis(() => cache.IsReady);
                Assert.Equal(300.00m, Summe(cache));
            }
        }

        [Fact]
        public void FehlgeschlagenerLaufBleibtAusstehend()
        {
            using (var data = Erstellen(mitDepot: true))
            {
                var cache = DepotCache;
                WarteBis(() => cache.IsReady);
                var erwartet = Buchungen(cache);
                var hauswaehrung = DataProviderContainer.Resolve<IWaehrungsCache>().Hauswaehrung;
                var logFile = DefaultLogging.LogFile;
                DefaultLogging.LogFile = Path.Combine(data.Folder, "Log.txt");
                try
                {
                    // With no home currency marked the run fails: neither the list nor the stored request counts as done.
                    Config.SetProperty(Config.Scope.Database, "DepotCache", "RecalcCache", true);
                    hauswaehrung.HausWaehrung = false;
                    cache.Reset();
                    Assert.NotNull(cache.DepotBuchungen);
                    // The run has ended once the run and its caller have both logged the error.
                    WarteBis(() => cache.IsReady
                                   || File.Exists(DefaultLogging.LogFile) && File.ReadAllLines(DefaultLogging.LogFile).Count(z => z.Contains("[Fehler]")) >= 2);
                    // The flag is restored before the next read, so that read can succeed.
                    hauswaehrung.HausWaehrung = true;
                    Assert.False(cache.IsReady);
                    // The stored request stays set after the failed run and is cleared only once a
                    // run succeeds.
                    Assert.True(Config.GetBoolProperty("DepotCache", "RecalcCache", false));

                    // The next read computes it again.
                    Assert.NotNull(cache.DepotBuchungen);
                    WarteBis(() => cache.IsReady);
                    Assert.Equal(erwartet, Buchungen(cache));
                    Assert.False(Config.GetBoolProperty("DepotCache", "RecalcCache", false));
                }
                finally
                {
                    DefaultLogging.LogFile = logFile;
                }
            }
        }

        [Fact]
        public void OrderHistorieFuehrtBestandMittelkursUndErtraege()
        {
            using (Erstellen(mitDepot: true))
            {
                var cache = DepotCache;
                WarteBis(() => cache.IsReady);
                var uow = DataProviderContainer.DefaultUnitOfWork;
                var orders = uow.GetRepository<DepotOrder>();
                var erste = orders.OrderBy(o => o.DepotOrderID).First();
                // Sells the 6 units still held (Nennwert −6) at 60 on the day before Heute.
                var verkaufAlle = new DepotOrder { Konto = erste.Konto, Wertpapier = erste.Wertpapier, OrderDatum = Heute.AddDays(-1), OrderTyp = (int)OrderTyp.Verkauf, Nennwert = -6, Kurs = 60m };
                orders.Add(verkaufAlle);

                // The call to ReCalcOrderHistory is itself the change that the wait waits on.
                WarteAufNeueBerechnung(cache, cache.ReCalcOrderHistory);
                // Nothing is left pending in the default unit of work afterwards, the added order
                // included.
                Assert.False(uow.Changed());
                // Each order shows its holding, average buy price, average buy rate and
                // interest/dividends. The holding goes 10 → 6 → 0 with the new sale, sales leave
                // the averages at 50.55 and 1.1, and the two middle orders bring 5 and 3 in
                // income.
                Assert.Equal("10 50.55 1.1 0 | 6 50.55 1.1 0 | 6 50.55 1.1 5 | 6 50.55 1.1 3 | 0 50.55 1.1 0",
                    string.Join(" | ", orders.OrderBy(o => o.OrderDatum).ThenBy(o => o.DepotOrderID).Select(o => string.Format(CultureInfo.InvariantCulture,
                        "{0} {1} {2} {3}", o.Bestand, o.MittKaufKurs, o.MittKaufDevKurs, o.ZinsUndDivi))));
                // The sale's value date is set to its order date.
                Assert.Equal(Heute.AddDays(-1), verkaufAlle.Valuta);
                // With everything sold, the depot balance is 0.
                Assert.Equal(0m, uow.GetRepository<Konto>().Single().Kontostand);
            }
        }
    }
}
