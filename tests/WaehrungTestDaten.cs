/*
 * Builds fresh currency test data through the default unit of work: the existing home currency is
 * looked up, USD, JPY and DEM are added with their rates, and with mitDepot a EUR depot gets a USD
 * security, two prices and four orders. Everything is saved at the end and Reopen is called before
 * the data is returned. Kursdatei writes a separate import file for the same currencies, and
 * WarteBis polls a condition that is set on another thread.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.Tests
{
    /// <summary>
    /// Writes a data file with the currencies EUR (home), USD, JPY and the EWU currency DEM, USD and JPY with rates
    /// on several days before today, and optionally a securities depot with a USD security, its prices and orders;
    /// then opens it again through the start.
    /// </summary>
    internal static class WaehrungTestDaten
    {
        public static readonly DateTime Heute = DateTime.Today;

        public static readonly DateTime EwuSeit = new DateTime(2001, 12, 31);

        public static TestData Erstellen(bool mitDepot = false)
        {
            var data = new TestData();
            var uow = DataProviderContainer.DefaultUnitOfWork;
            // Single throws unless exactly one currency is flagged as home currency; the tests
            // treat that one as EUR.
            var eur = uow.GetRepository<Waehrung>().Single(w => w.HausWaehrung == true);
            var usd = Waehrung(uow, "USD", "$", 100);
            var jpy = Waehrung(uow, "JPY", "¥", 1);
            var dem = Waehrung(uow, "DEM", "DM", 100);
            dem.EWU = true;
            dem.EWUSeit = EwuSeit;
            // USD rates at -10, -5 and -2 days. A lookup for day -7 falls between the first two
            // and takes 1.10, so 110 USD at -7 gives 100 EUR.
            Kurs(uow, usd, Heute.AddDays(-10), 1.10m);
            Kurs(uow, usd, Heute.AddDays(-5), 1.20m);
            Kurs(uow, usd, Heute.AddDays(-2), 1.25m);
            Kurs(uow, jpy, Heute.AddDays(-10), 160m);
            // One DEM rate before the join date and one on it. The tests expect 1.95583 for today
            // and keep only the EwuSeit rate after a delete.
            Kurs(uow, dem, EwuSeit.AddDays(-1), 1.9m);
            Kurs(uow, dem, EwuSeit, 1.95583m);

            if (mitDepot)
            {
                var depot = uow.CreateObject<Konto>();
                depot.Kontoname = "Depot";
                depot.KontotypID = Kontotyp.Wertpapier;
                depot.Waehrung = eur;
                uow.GetRepository<Konto>().Add(depot);
                var aktie = uow.CreateObject<Wertpapier>();
                aktie.Waehrung = "USD";
                aktie.Kursfaktor = 1;
                uow.GetRepository<Wertpapier>().Add(aktie);
                Preis(uow, aktie, Heute.AddDays(-10), 50m);
                Preis(uow, aktie, Heute.AddDays(-5), 60m);
                // Buy 10 and then sell -4 (a sale carries a negative count), so Nennwert sums to
                // 6. The two entries on day -3 carry only a cash flow.
                Order(uow, depot, aktie, Heute.AddDays(-10), OrderTyp.Kauf, 10, 50m, 1.10m, 5m, 0);
                Order(uow, depot, aktie, Heute.AddDays(-5), OrderTyp.Verkauf, -4, 60m, 1.20m, 5m, 0);
                Order(uow, depot, aktie, Heute.AddDays(-3), OrderTyp.Gewinn, 0, 0, 0, 0, 5m);
                Order(uow, depot, aktie, Heute.AddDays(-3), OrderTyp.Nachkauf, 0, 0, 0, 0, 2m);
            }
            // Everything is written in this single call, so nothing is saved if an earlier step
            // throws.
            uow.Save();
            data.Reopen();
            return data;
        }

        public static void Preis(IUnitOfWork uow, Wertpapier aktie, DateTime datum, decimal kurs)
        {
            // Unlike currency rates and orders, a price is linked by WertpapierID rather than by
            // object reference.
            uow.GetRepository<Kur>().Add(new Kur { WertpapierID = aktie.WertpapierID, Datum = datum, Kurs = kurs });
        }

        /// <summary>Writes a rates file of the banking stand-in: USD and JPY against EUR on the last three days.</summary>
        public static string Kursdatei(TestData data)
        {
            var datei = Path.Combine(data.Folder, "Kurse.csv");
            // A "Basis;EUR" header, then for t = 1..3 a USD line (1.31, 1.32, 1.33) and a JPY line
            // (151, 152, 153) dated t days back. The invariant culture keeps "." and yyyy-MM-dd
            // regardless of the thread culture.
            var zeilen = new[] { "Basis;EUR" }.Concat(Enumerable.Range(1, 3).SelectMany(t => new[]
            {
                string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd};USD;{1}", Heute.AddDays(-t), 1.30m + t / 100m),
                string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd};JPY;{1}", Heute.AddDays(-t), 150 + t)
            }));
            File.WriteAllLines(datei, zeilen);
            return datei;
        }

        /// <summary>Waits until the condition holds (the depot cache computes on its own thread).</summary>
        public static void WarteBis(Func<bool> bedingung)
        {
            // Checks every 50 ms and throws TimeoutException after 30 seconds. A condition that is
            // already true returns without sleeping.
            var ende = DateTime.Now.AddSeconds(30);
            while (!bedingung())
            {
                if (DateTime.Now > ende)
                {
                    throw new TimeoutException();
                }
                Thread.Sleep(50);
            }
        }

        private static Waehrung Waehrung(IUnitOfWork uow, string kuerzel, string symbol, int faktor)
        {
            var w = uow.CreateObject<Waehrung>();
            w.Kuerzel = kuerzel;
            w.Symbol = symbol;
            w.Bezeichnung = kuerzel;
            w.Faktor = faktor;
            w.HausWaehrung = false;
            uow.GetRepository<Waehrung>().Add(w);
            return w;
        }

        private static void Kurs(IUnitOfWork uow, Waehrung w, DateTime datum, decimal kurs)
        {
            uow.GetRepository<WaehrungKur>().Add(new WaehrungKur { Waehrung = w, Datum = datum, Kurs = kurs });
        }

        /// <summary>
        /// The order type is stored as its int value.
        /// </summary>
        private static void Order(IUnitOfWork uow, Konto depot, Wertpapier aktie, DateTime datum, OrderTyp typ, decimal stueck, decimal kurs,
            decimal wechselKurs, decimal courtage, decimal cashflow)
        {
            uow.GetRepository<DepotOrder>().Add(new DepotOrder
            {
                Konto = depot, Wertpapier = aktie, OrderDatum = datum, OrderTyp = (int)typ, Nennwert = stueck, Kurs = kurs,
                WechselKurs = wechselKurs, Courtage = courtage, Cashflow = cashflow
            });
        }
    }
}
