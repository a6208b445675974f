/*
 * Runs the forecast cache end to end against the sample data of PrognoseTestData. Each test opens
 * a fresh data set, resolves IPrognoseCache from DataProviderContainer, builds a PrognoseParameter
 * and checks the rows that GetPrognose or GetPrognoseAsync returns. The Parameter helper gives the
 * common request, and Row finds one row by its purpose text. Further tests cover the worker
 * registry with its change event, and the tax preview. The tax preview reaches the cache through
 * an ISteuervorschauExtern instance registered in the container before the data file opens.
 * TestSteuervorschau and TestSteuerjahr implement that module's interfaces in memory and record
 * which years the cache asked to compute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.Interfaces.Prognose;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.DalraNex.Services.PocoEntities.BusinessLogik;
using Rendazo.DalraNex.Services.PocoEntities.Interface;
using Rendazo.DalraNex.Services.Prognose;
using Rendazo.Utils.Classes;
using Unity;
using Xunit;

namespace Rendazo.DalraNex.Services.Tests
{
    [Collection("Start")]
    public class PrognoseTests
    {
        /// <summary>
        /// Builds the request that most tests share: both sample accounts plus the budget account,
        /// all row types, and an end date one day before a month after NaechsterMonat, so that next
        /// month's standing orders and budget fall inside it. The art defaults to due and expected
        /// budgets, and AllowCreateParents lets the cache add the sum rows that group their
        /// children.
        /// </summary>
        private static PrognoseParameter Parameter(PrognoseTestData data, PrognoseBudgetsArt art = PrognoseBudgetsArt.Faellige | PrognoseBudgetsArt.Erwartete)
        {
            return new PrognoseParameter
            {
                // the budget rows are booked on the budget account, so the caller selects it to see them
                Konten = new List<IPrognoseKonto> { data.Giro, data.DollarKonto, PrognoseWorkerBudgetPrognose.BudgetKonto },
                EndDate = PrognoseTestData.NaechsterMonat.AddMonths(1).AddDays(-1),
                PrognoseBuchungTypes = new[] { PrognoseBuchungType.All },
                PrognoseBudgetArt = art,
                AllowCreateParents = true
            };
        }

        /// <summary>
        /// Single throws unless exactly one row has this purpose, so each lookup also asserts that
        /// the text is unique in the result.
        /// </summary>
        private static IPrognoseBuchung Row(IEnumerable<IPrognoseBuchung> rows, string verwendungszweck)
        {
            return rows.Single(r => r.AuswertungBuchung.Verwendungszweck == verwendungszweck);
        }

        [Fact]
        public void ForecastGivesEveryKindOfRowWithItsSumRows()
        {
            using (var data = new PrognoseTestData())
            {
                // Gives the expected booking a purpose text so that Row can find its child row
                // later; it is saved before the forecast so that the cache reads it.
                data.Erwartet.Verwendungszweck = "erwartet";
                data.Uow.Save();
                var cache = DataProviderContainer.Resolve<IPrognoseCache>();
                var rows = cache.GetPrognose(Parameter(data)).ToList();

                // current balances: the split main row counts once, the dollars at the home rate
                var stand = Row(rows, "Aktueller Kontostand");
                // The home total is 10 = 0 (no account) + 200 USD converted to 160 + Giro -150, so
                // the rate is 160 / 200 = 0.8.
                Assert.Equal(10m, stand.BetragHauswaehrung);
                var staende = rows.Where(r => r.ParentID == stand.ID).ToList();
                // The balance row's children come in this order; the bucket for bookings without
                // an account has an empty account name and a zero amount.
                Assert.Equal(new[] { "Buchungen ohne Konto", "Kontostand", "Kontostand" }, staende.Select(r => r.AuswertungBuchung.Verwendungszweck));
                Assert.Equal(new[] { "", "Dollar", "Giro" }, staende.Select(r => r.AuswertungBuchung.Kontoname));
                Assert.Equal(new decimal?[] { 0m, 200m, -150m }, staende.Select(r => r.Betrag));
                // Betrag stays in account currency (200), while BetragHauswaehrung is converted
                // (160).
                Assert.Equal(160m, staende[1].BetragHauswaehrung);

                var erwartet = Row(rows, "Summe erwarteter Buchungen einschl. heute");
                Assert.Equal(-20m, erwartet.Betrag);
                // The expected-sum row has exactly one child, and that child wraps the very object
                // data.Erwartet (Assert.Same).
                Assert.Same(data.Erwartet, erwartet.Childs.Single().AuswertungBuchung);
                Assert.Equal(erwartet.ID, Row(rows, "erwartet").ParentID);
                Assert.Equal(-15m, Row(rows, "Summe überfälliger erwarteter Buchungen").Betrag);
                Assert.Equal(-7m, Row(rows, "Summe überfälliger vorgemerkter Buchungen").Betrag);
                Assert.Equal(-30m, Row(rows, "Buchungen im Onlinecenter").Betrag);
                Assert.Contains(rows, r => r.PrognoseBuchungType == PrognoseBuchungType.VorgemerktZukünftig && r.AuswertungBuchung == data.VorgemerktZukuenftig);
                Assert.Contains(rows, r => r.PrognoseBuchungType == PrognoseBuchungType.ZukuenftigeBuchungen && r.AuswertungBuchung == data.Zukuenftig);

                // standing orders: one execution each in the next month, in home currency, as real orders
                var termine = rows.Where(r => r.PrognoseBuchungType == PrognoseBuchungType.TerminDauerauftrag).ToList();
                // The Giro-only test below sees just -100, so the -80 order is not on Giro;
                // sorting the amounts makes the check independent of row order.
                Assert.Equal(new[] { -100m, -80m }, termine.Select(r => r.BetragHauswaehrung.Value).OrderBy(b => b));
                // Every standing order row must carry Buchungstyp 8.
                Assert.All(termine, r => Assert.Equal(8, r.AuswertungBuchung.Buchungstyp));

                // budget 300 a month, 50 booked this month, next month 100 USD (80 EUR) fruit planned
                var budget = rows.Where(r => r.AuswertungBuchung is BudgetBuchung).ToList();
                // This month is 300 budget - 50 already booked = 250 left; next month is 300 - 80
                // planned = 220. Both columns match, so the budget amounts need no conversion.
                Assert.Equal(new decimal?[] { -250m, -220m }, budget.Select(r => r.Betrag));
                Assert.Equal(new decimal?[] { -250m, -220m }, budget.Select(r => r.BetragHauswaehrung));
                // Geplante is not in the default art, so no budget row is flagged WithPrognose.
                Assert.All(budget, r => Assert.False(((BudgetBuchung)r.AuswertungBuchung).WithPrognose));

                // The whole result must already come sorted ascending by value date.
                Assert.Equal(rows.Select(r => r.AuswertungBuchung.Valuta).OrderBy(v => v), rows.Select(r => r.AuswertungBuchung.Valuta));
            }
        }

        [Fact]
        public void OtherAccountsCountOnlyForTheBudgetAndPlannedOrdersNeedGeplante()
        {
            using (var data = new PrognoseTestData())
            {
                // Turns the rent standing order into a planning booking before the forecast reads
                // it; the request below adds Geplante to the budget art.
                data.MieteTermin.IstPlanungsbuchung = true;
                data.Uow.Save();
                var parameter = Parameter(data, PrognoseBudgetsArt.Faellige | PrognoseBudgetsArt.Geplante);
                // Drops the dollar account and leaves Giro and the budget account.
                parameter.Konten = new List<IPrognoseKonto> { data.Giro, PrognoseWorkerBudgetPrognose.BudgetKonto };
                var rows = DataProviderContainer.Resolve<IPrognoseCache>().GetPrognose(parameter).ToList();

                // GetPrognose must leave the caller's account list as it was, even with
                // AllowCreateParents set.
                Assert.Equal(new IPrognoseKonto[] { data.Giro, PrognoseWorkerBudgetPrognose.BudgetKonto }, parameter.Konten);
                // Only Giro's balance counts now: -150, without the dollar account's 160.
                Assert.Equal(-150m, Row(rows, "Aktueller Kontostand").Betrag);
                Assert.Equal(-100m, rows.Single(r => r.PrognoseBuchungType == PrognoseBuchungType.TerminDauerauftrag).Betrag);
                var budget = rows.Where(r => r.AuswertungBuchung is BudgetBuchung).ToList();
                // With Geplante requested, every budget row is flagged WithPrognose.
                Assert.All(budget, r => Assert.True(((BudgetBuchung)r.AuswertungBuchung).WithPrognose));
                // The budget amounts stay -250 and -220, as in the full request, so bookings on
                // the dropped dollar account still reduce the budget.
                Assert.Equal(new decimal?[] { -250m, -220m }, budget.Select(r => r.Betrag));
            }
        }

        [Fact]
        public void AsyncForecastCallsBackWithTheResult()
        {
            using (var data = new PrognoseTestData())
            {
                var cache = DataProviderContainer.Resolve<IPrognoseCache>();
                // Mono's Dispatcher cannot BeginInvoke, so the callback runs without one, on the worker thread
                var done = new ManualResetEventSlim();
                IEnumerable<IPrognoseBuchung> result = null;
                var parameter = new PrognoseParameterAsync
                {
                    Konten = new List<IPrognoseKonto> { data.Giro },
                    EndDate = PrognoseTestData.Heute,
                    PrognoseBuchungTypes = new[] { PrognoseBuchungType.KontostandVergangenheit },
                    PrognoseAsyncFinished = (p, r) =>
                    {
                        // The callback receives the parameter and the rows; it keeps the rows and
                        // releases the waiting test thread.
                        result = r;
                        done.Set();
                    }
                };
                cache.GetPrognoseAsync(parameter);
                // Waits at most ten seconds, so a callback that never comes fails the test instead
                // of hanging it.
                Assert.True(done.Wait(10000));
                // Only the past-balance type for Giro up to today was asked for, which gives one
                // row with Giro's -150.
                Assert.Equal(-150m, result.Single().Betrag);

                // without a callback the request fails through its task
                parameter.PrognoseAsyncFinished = null;
                // The returned task faults, and Task.Wait wraps the fault in an AggregateException
                // whose inner exception is the ValueNullException for the missing callback.
                var fehler = Assert.Throws<AggregateException>(() => cache.GetPrognoseAsync(parameter).Wait(10000));
                Assert.IsType<ValueNullException>(fehler.InnerException);
            }
        }

        [Fact]
        public void OnlineDepotShowsTheBankBalance()
        {
            using (var data = new PrognoseTestData())
            {
                // An account with online access whose local balance 100 differs from its bank
                // balance 120.
                var depot = data.Add(new Konto { Kontoname = "Depot", KontoAktiv = true, KontotypID = 501, Waehrung = data.Euro, OnlineZugang = 1, Kontostand = 100m, Bankkontostand = 120m });
                data.Uow.Save();
                var parameter = Parameter(data);
                parameter.Konten = new List<IPrognoseKonto> { depot };
                parameter.PrognoseBuchungTypes = new[] { PrognoseBuchungType.KontostandVergangenheit };
                var rows = DataProviderContainer.Resolve<IPrognoseCache>().GetPrognose(parameter);
                // The balance row takes the bank's figure, 120, not the local 100.
                Assert.Equal(120m, rows.Single(r => r.AuswertungBuchung.Konto == depot).Betrag);
            }
        }

        [Fact]
        public void RegistryResetsAndTellsOfSavedChanges()
        {
            using (var data = new PrognoseTestData())
            {
                // Cast to PrognoseCache to reach the registry members
                // AllRegisteredPrognoseBuchungTypes, AddWorker and AnyDataAvailable.
                var cache = (PrognoseCache)DataProviderContainer.Resolve<IPrognoseCache>();
                // The registered workers together cover every type except these six.
                Assert.Equal(PrognoseBuchungType.All & ~(PrognoseBuchungType.TagessaldoZentralkonto | PrognoseBuchungType.Umbuchung | PrognoseBuchungType.UmbuchungPush
                                                         | PrognoseBuchungType.FälligeErwarteteBuchungen | PrognoseBuchungType.ZurueckgestellteErwarteteBuchungenUndEinträgeDieBeobachtetWerdenSollen
                                                         | PrognoseBuchungType.Dauerauftraege), cache.AllRegisteredPrognoseBuchungTypes);
                // A second worker for types that already have one is refused.
                Assert.Throws<TypeAlreadyRelatedToOtherWorkerException>(() => cache.AddWorker(new PrognoseWorkerErwartet()));
                // The sample data has standing orders; this test registers no tax preview module,
                // so Steuervorschau reports no data.
                Assert.True(cache.AnyDataAvailable(PrognoseBuchungType.TerminDauerauftrag));
                Assert.False(cache.AnyDataAvailable(PrognoseBuchungType.Steuervorschau));

                var parameter = Parameter(data);
                parameter.PrognoseBuchungTypes = new[] { PrognoseBuchungType.KontostandVergangenheit };
                Assert.Equal(10m, Row(cache.GetPrognose(parameter), "Aktueller Kontostand").BetragHauswaehrung);

                var changed = new List<PrognoseBuchungType>();
                // Records each type that the cache reports as changed.
                PrognoseDataChanged handler = (s, t) => changed.Add(t);
                cache.PrognoseDataChanged += handler;
                // A -40 booking on Giro today must, once saved, raise the change event for past
                // balances and show in the next forecast: 10 - 40 = -30.
                data.AddBuchung(data.Giro, 0, PrognoseTestData.Heute, -40m, null);
                data.Uow.Save();
                Assert.Contains(PrognoseBuchungType.KontostandVergangenheit, changed);
                Assert.Equal(-30m, Row(cache.GetPrognose(parameter), "Aktueller Kontostand").BetragHauswaehrung);

                // a worker added after the unit of work was handed on gets it too
                var neu = new PrognoseCache();
                neu.SetUnitOfWork(data.Uow);
                var worker = new PrognoseWorkerTerminUndDauerauftrag();
                neu.AddWorker(worker);
                Assert.Same(data.Uow, worker.UnitOfWork);

                changed.Clear();
                // Reset on the shared cache raises the change event, here at least for the budget
                // forecast type.
                DataProviderContainer.Resolve<IPrognoseCache>().Reset();
                Assert.Contains(PrognoseBuchungType.BudgetPrognose, changed);
                // Keeps the handler delegate reachable until after Reset, so it is not collected
                // while the event is still expected.
                GC.KeepAlive(handler);
            }
        }

        [Fact]
        public void TaxPreviewGivesComputedYearsAndComputesTheOthers()
        {
            // the program hands in its tax preview module before the data file is opened
            var vorschau = new TestSteuervorschau();
            // The module action registers this instance in the container before each open.
            using (var data = new PrognoseTestData(c => c.RegisterInstance<ISteuervorschauExtern>(vorschau)))
            {
                // Year 2025: active, due in ten days, already computed with 500 and booked on
                // Giro.
                vorschau.Jahre.Add(new TestSteuerjahr { Jahr = 2025, PrognoseAktiv = true, PrognoseDatum = PrognoseTestData.Heute.AddDays(10), KontoId = data.Giro.KontoID, Ergebnis = 500m, ErgebnisText = "Steuererstattung" });
                // Year 2026: active, due in fifteen days, not computed yet, with no account set.
                vorschau.Jahre.Add(new TestSteuerjahr { Jahr = 2026, PrognoseAktiv = true, PrognoseDatum = PrognoseTestData.Heute.AddDays(15), NichtBerechnet = true, ErgebnisText = "Steuerzahlung" });
                // Year 2024 was due yesterday, so it must not appear.
                vorschau.Jahre.Add(new TestSteuerjahr { Jahr = 2024, PrognoseAktiv = true, PrognoseDatum = PrognoseTestData.Heute.AddDays(-1), Ergebnis = 9m });
                var cache = DataProviderContainer.Resolve<IPrognoseCache>();
                var parameter = Parameter(data);
                parameter.PrognoseBuchungTypes = new[] { PrognoseBuchungType.Steuervorschau };
                // Single holds because only 2025 gives a row: the uncomputed 2026 is left out for
                // now, and the past 2024 is dropped.
                var row = cache.GetPrognose(parameter).Single();
                Assert.Equal("zu erwartende Steuererstattung 2025", row.AuswertungBuchung.Verwendungszweck);
                Assert.Equal(500m, row.Betrag);
                // Instead of showing 2026, the cache asked the module to compute it, and Calculate
                // recorded the year.
                Assert.Equal(new[] { 2026 }, vorschau.Berechnet);

                // the module tells that the year is computed: the next forecast shows it without a reset
                vorschau.Fertig();

                // After DataChangedForExtern the cache reads the years again: 2025 with 500, then
                // 2026 with the -300 that Calculate set.
                var rows = cache.GetPrognose(parameter).ToList();
                Assert.Equal(new decimal?[] { 500m, -300m }, rows.Select(r => r.Betrag));
                // The KontoId of 2026 stayed 0, and its row is shown without an account.
                Assert.Equal("(kein Konto)", rows[1].AuswertungBuchung.Kontoname);
            }
        }

        /// <summary>
        /// Implements the external tax preview in memory. The years are exposed through the
        /// interface, Calculate fills in a fixed result, and Fertig raises the change event.
        /// </summary>
        private class TestSteuervorschau : ISteuervorschauExtern
        {
            public bool Enabled => true;

            public List<TestSteuerjahr> Jahre { get; } = new List<TestSteuerjahr>();

            public List<int> Berechnet { get; } = new List<int>();

            /// <summary>
            /// The explicit implementation hands out the typed list as the interface's sequence, so
            /// years that the test adds later are seen by the cache.
            /// </summary>
            IEnumerable<ISteuervorschauExternData> ISteuervorschauExtern.Jahre => Jahre;

            public event EventHandler<SteuervorschauExternDataEventArgs> DataChangedForExtern;

            /// <summary>
            /// Records the call, sets the year's result to -300 and marks it as computed. Single
            /// throws if the year is missing or listed twice, and imHintergrund is not used.
            /// </summary>
            public void Calculate(int jahr, bool imHintergrund)
            {
                Berechnet.Add(jahr);
                var daten = Jahre.Single(j => j.Jahr == jahr);
                daten.Ergebnis = -300m;
                daten.NichtBerechnet = false;
            }

            public int GetCurrentSteuerjahr()
            {
                // Returns the latest year in the list; Max throws InvalidOperationException on an
                // empty list.
                return Jahre.Max(j => j.Jahr);
            }

            /// <summary>The computation in the background is done.</summary>
            public void Fertig()
            {
                DataChangedForExtern?.Invoke(this, new SteuervorschauExternDataEventArgs());
            }
        }

        /// <summary>
        /// Settable data for one tax year; a KontoId left at 0 yields a row shown without an
        /// account.
        /// </summary>
        private class TestSteuerjahr : ISteuervorschauExternData
        {
            public int Jahr { get; set; }

            public bool PrognoseAktiv { get; set; }

            public DateTime PrognoseDatum { get; set; }

            public int KontoId { get; set; }

            public decimal Ergebnis { get; set; }

            public string ErgebnisText { get; set; }

            public bool NichtBerechnet { get; set; }
        }
    }
}
