/*
 * Tests money values, the currency cache and the currency calculator against the data from
 * WaehrungTestDaten.Erstellen, which each test builds afresh and disposes. Membership in the
 * "Start" collection keeps these tests from running in parallel with others in it, since they
 * share the container's cache and unit of work. Expected numbers come from the fixed rates: USD
 * 1.10, 1.20 and 1.25 at days -10, -5 and -2, JPY 160, and DEM 1.95583 from its join date.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.LetsTrade.Contracts;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.DalraNex.Services.PocoEntities.SubscriberArgs;
using Rendazo.DalraNex.Services.WaehrungsHelper;
using Rendazo.Utils.Classes.DataConversions;
using Xunit;
using static Rendazo.DalraNex.Services.Tests.WaehrungTestDaten;

namespace Rendazo.DalraNex.Services.Tests
{
    [Collection("Start")]
    public class WaehrungTests
    {
        /// <summary>
        /// Resolved from the container on every access, so after data.Reopen the tests ask again
        /// instead of keeping an earlier instance.
        /// </summary>
        private static WaehrungsCache Cache => (WaehrungsCache)DataProviderContainer.Resolve<IWaehrungsCache>();

        [Fact]
        public void MoneyParstRechnetRundetRechnetUmUndFormatiert()
        {
            using (Erstellen())
            {
                // German-style input: "," is the decimal separator and "." groups thousands. A
                // text without a symbol is taken as the home currency, and "CHF" keeps its ISO
                // code even though no such currency exists in the data.
                Assert.Equal(new Money(12.50m, "EUR"), new Money("12,50 €"));
                Assert.Equal(new Money(1234.56m, "EUR"), new Money("1.234,56"));
                Assert.Equal(new Money(-3m, "USD"), new Money("-3 $"));
                Assert.Equal("CHF", new Money("CHF 12,50").IsoCurrencySymbol);

                var summe = Money.Sum(new[] { new Money(1.5m, "USD"), new Money(2m, "USD") });
                Assert.Equal(new Money(3.5m, "USD"), summe);
                // (3.5 - 1.5) / 2 * 1 = 1 USD, and the currency is carried through each operator.
                Assert.Equal(new Money(1m, "USD"), (summe - new Money(1.5m, "USD")) / 2 * 1);
                // A midpoint rounds away from zero, 2.345 to 2.35 and -12.5 JPY to -13, and JPY
                // rounds to whole units.
                Assert.Equal(2.35m, new Money(2.345m, "EUR").Round().Amount);
                Assert.Equal(-13m, new Money(-12.5m, "JPY").Round().Amount);
                // 110 USD on day -7 uses the -10 rate: 110 / 1.10 = 100 EUR. 120 USD on day -4
                // uses 1.20: 100 EUR × 160 = 16000 JPY.
                Assert.Equal(new Money(100m, "EUR"), new Money(110m, "USD").Convert("EUR", Heute.AddDays(-7)));
                Assert.Equal(new Money(16000m, "JPY"), new Money(120m, "USD").Convert("JPY", Heute.AddDays(-4)));

                // The culture is restored in finally so that a failed assert does not leave de-DE
                // on the test thread.
                var kultur = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
                try
                {
                    Assert.Equal("1.234,50 €", new Money(1234.5m).Format());
                    // 1234.5 JPY has no decimals and rounds to 1235. With UseSymbol false the ISO
                    // code is printed instead of the symbol.
                    Assert.Equal("1.235 JPY", new Money(1234.5m, "JPY").Format(new WaehrungConversionParameter { UseSymbol = false }));
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = kultur;
                }

                Assert.Throws<InvalidCurrencyException>(() => new Money(1m, "EUR") + new Money(1m, "USD"));
                var parameter = new StringConversions().DefaultStringToNumberConversionParameter;
                // With a non-throwing parameter, unparsable text yields the fallback value and the
                // error is kept in parameter.Exception. The throwing parameter at the next check
                // turns "€ 1 $" into an ArgumentException.
                var ungueltig = new Money("1 EUR 2", parameter, new Money(7m, "USD"));
                Assert.Equal(new Money(7m, "USD"), ungueltig);
                Assert.NotNull(parameter.Exception);
                Assert.Throws<ArgumentException>(() => new Money("€ 1 $", new StringToNumberConversionParameter { ThrowExceptionOnFail = true }));
            }
        }

        [Fact]
        public void CacheKenntWaehrungenUndKurseNachDatum()
        {
            using (Erstellen())
            {
                var cache = Cache;
                var usd = cache.WaehrungByKuerzel("USD");
                var dem = cache.WaehrungByKuerzel("DEM");
                Assert.Equal("EUR", cache.HauswaehrungKuerzel);
                Assert.Same(usd, cache.WaehrungBySymbol("$"));
                // An empty code gives a separate copy of the home currency, not the cached
                // instance.
                var plain = cache.WaehrungPlainByKuerzel("");
                Assert.Equal("EUR", plain.Kuerzel);
                Assert.NotSame(cache.Hauswaehrung, plain);
                // Digits for unknown "XXX" are 0, and USD and JPY match their factors 100 and 1.
                Assert.Equal(new byte[] { 2, 0, 0 }, new[] { "USD", "JPY", "XXX" }.Select(cache.GetDecimalDigits));
                Assert.Equal(new[] { "DEM", "JPY", "USD" }, cache.WaehrungenMitKursen.Select(w => w.Kuerzel).OrderBy(k => k));
                Assert.Contains(cache.Hauswaehrung, cache.WaehrungenMitKursenInklHauswaehrung);

                // The latest rate on or before the date is taken. Dates before the first rate
                // (-30) still get 1.10, and today gets 1.25 from day -2.
                Assert.Equal(1.10m, cache.GetKursValueByDate("USD", Heute.AddDays(-7)));
                Assert.Equal(1.10m, cache.GetKursValueByDate(usd, Heute.AddDays(-30)));
                Assert.Equal(1.25m, cache.GetKursValueByDate(usd, Heute));
                // With the third argument true, day -7, which has no rate of its own, yields null
                // instead of the earlier rate.
                Assert.Null(cache.GetKursByDate(usd, Heute.AddDays(-7), true));
                Assert.Equal(1m, cache.GetKursValueByDate("EUR", Heute.AddDays(-7)));
                // DEM keeps its rate from the join date for today, although no DEM rate is dated
                // later.
                Assert.Equal(1.95583m, cache.GetKursValueByDate(dem, Heute));

                var kurse = cache.Kurse(usd).ToList();
                // The first rate is "Gleich"; 1.10 to 1.20 and 1.20 to 1.25 are both "Hoch".
                Assert.Equal("Gleich Hoch Hoch", string.Join(" ", kurse.Select(k => k.Tendenz)));
                // A rate is valid until the day before the next one (-5 gives -6); the newest rate
                // is open-ended.
                Assert.Equal(Heute.AddDays(-6), cache.KursGueltigBis(kurse[0]));
                Assert.Equal(DateTime.MaxValue, cache.KursGueltigBis(kurse[2]));
                Assert.Equal(2, cache.Kurse(usd, Heute.AddDays(-5)).Count());
                // Six rates across all currencies: 3 USD, 1 JPY and 2 DEM.
                Assert.Equal(6, cache.AnzahlKurse(null));

                // A currency that joined the EWU on a day without a rate: a later day gets the latest rate before it.
                usd.EWU = true;
                usd.EWUSeit = Heute.AddDays(-7);
                // Day -3 still gets the -5 rate of 1.20, although it lies after the join date,
                // rather than the -10 rate.
                Assert.Equal(1.20m, cache.GetKursValueByDate(usd, Heute.AddDays(-3)));
            }
        }

        [Fact]
        public void KurseSetzenLoeschenSpeichernUndVerwerfen()
        {
            using (var data = Erstellen())
            {
                var cache = Cache;
                var aktionen = new List<KursAction>();
                WaehrungsCacheKurseChangedEventHandler handler = (s, e) => aktionen.Add(e.Action);
                cache.KurseChangedEvent += handler;
                var usd = cache.WaehrungByKuerzel("USD");
                var dem = cache.WaehrungByKuerzel("DEM");

                // 15:00 on day -1 adds a rate. The same day without a time returns that same
                // object and raises Change, so rates are matched per day. The currency's own Kurs
                // follows the newest rate.
                var neu = cache.SetKursForDate(usd, Heute.AddDays(-1).AddHours(15), 1.3m);
                Assert.Equal(usd.WaehrungID, neu.WaehrungID);
                Assert.Same(neu, cache.SetKursForDate(usd, Heute.AddDays(-1), 1.31m));
                Assert.Equal(1.31m, usd.Kurs);
                // DEM cannot take a rate after its join date, so null comes back and no event is
                // raised.
                Assert.Null(cache.SetKursForDate(dem, EwuSeit.AddDays(1), 2m));
                cache.DeleteKurse(cache.Kurse(usd).Where(k => k.Datum == Heute.AddDays(-10)));
                // Deleting every DEM rate raises a single Delete and leaves the rate on the join
                // date.
                cache.DeleteKurse(cache.Kurse(dem).ToList());
                Assert.Equal("Add Change Delete Delete", string.Join(" ", aktionen));
                Assert.Equal(new DateTime?[] { EwuSeit }, cache.Kurse(dem).Select(k => k.Datum));
                DataProviderContainer.DefaultUnitOfWork.Save();

                // The unsaved rate of 9 is dropped by CancelEdit, so today again resolves to the
                // saved 1.31 from day -1.
                cache.SetKursForDate(usd, Heute, 9m);
                DataProviderContainer.DefaultUnitOfWork.CancelEdit();
                Assert.Equal(1.31m, Cache.GetKursValueByDate("USD", Heute));
                cache.KurseChangedEvent -= handler;

                data.Reopen();
                // Saved state after reopening: the -10 rate is gone, and -5, -2 and the new -1
                // remain.
                Assert.Equal(new[] { 1.20m, 1.25m, 1.31m }, Cache.Kurse(Cache.WaehrungByKuerzel("USD")).Select(k => k.Kurs.Value));
            }
        }

        [Fact]
        public void AktualisiereWaehrungenHoltFehlendeKurseAusDerKursdatei()
        {
            using (var data = Erstellen())
            {
                var cache = Cache;
                var aktionen = new List<int>();
                WaehrungsCacheKurseChangedEventHandler handler = (s, e) => aktionen.Add(e.Kurse.Count());
                cache.KurseChangedEvent += handler;
                var max = 0;
                var schritte = 0;
                cache.ReportMaxProgress += (s, e) => max = e.Max;
                cache.ReportProgress += (s, e) => schritte++;

                // A missing rates file is not an error: the call returns true and adds no rates.
                LetsTradeApp.Instance.Kursdatei = System.IO.Path.Combine(data.Folder, "fehlt.csv");
                Assert.True(cache.AktualisiereWaehrungen(false, out var waehrungen, out var anzahl));
                Assert.Equal(0, anzahl);

                LetsTradeApp.Instance.Kursdatei = Kursdatei(data);
                Assert.True(cache.AktualisiereWaehrungen(false, out waehrungen, out anzahl));
                cache.KurseChangedEvent -= handler;
                // JPY and USD (DEM joined the EWU before the 30 days); USD keeps its rate of two days ago.
                Assert.Equal(2, waehrungen);
                // USD gains -1 and -3 (2 rates) and JPY gains -1, -2 and -3 (3 rates), so 5 in
                // all. They arrive in one KurseChanged event, and the progress maximum is the 2
                // currencies.
                Assert.Equal(5, anzahl);
                Assert.Equal(2, max);
                Assert.Equal(4, schritte);
                Assert.Equal(new[] { 5 }, aktionen);
                var usd = cache.WaehrungByKuerzel("USD");
                // The existing 1.25 wins over the file's 1.32 for day -2.
                Assert.Equal(1.25m, cache.GetKursValueByDate(usd, Heute.AddDays(-2)));
                Assert.Equal(1.31m, cache.GetKursValueByDate(usd, Heute.AddDays(-1)));
                Assert.Equal(153m, cache.GetKursValueByDate("JPY", Heute.AddDays(-3)));
            }
        }

        [Fact]
        public void HauswaehrungWechselnLoeschtAlleKurse()
        {
            using (Erstellen())
            {
                var cache = Cache;
                var usd = cache.WaehrungByKuerzel("USD");
                var geaendert = 0;
                EventHandler<EventArgs> handler = (s, e) => geaendert++;
                cache.HauswaehrungChanged += handler;
                // Changing the home currency deletes all rates, sets every currency's Kurs to 1,
                // clears the old flag and raises HauswaehrungChanged once.
                cache.ChangeHauswaehrung(usd);
                cache.HauswaehrungChanged -= handler;

                Assert.Same(usd, cache.Hauswaehrung);
                Assert.False(cache.WaehrungByKuerzel("EUR").HausWaehrung);
                Assert.Equal(0, cache.AnzahlKurse(null));
                Assert.All(cache.Waehrungen, w => Assert.Equal(1m, w.Kurs));
                Assert.Equal(1, geaendert);
                Assert.Throws<ArgumentNullException>(() => cache.ChangeHauswaehrung(null));

                // With no currency marked yet, as on a first setup, the change sets the home currency all the same.
                usd.HausWaehrung = false;
                // After usd's flag is cleared, no currency is marked.
                cache.ChangeHauswaehrung(cache.WaehrungByKuerzel("JPY"));
                Assert.Equal("JPY", cache.HauswaehrungKuerzel);
            }
        }

        [Fact]
        public void VerwendeteWaehrungenKommenAusKontenUndWertpapieren()
        {
            using (Erstellen(mitDepot: true))
            {
                var cache = Cache;
                // The account is in EUR and the security in USD. By default the home currency is
                // left out; with true it is included, so the order is sorted before comparing.
                Assert.Equal(new[] { "USD" }, cache.GetUsedCurrencies().Select(w => w.Kuerzel));
                Assert.Equal(new[] { "EUR", "USD" }, cache.GetUsedCurrencies(true).Select(w => w.Kuerzel).OrderBy(k => k));
            }
        }

        [Fact]
        public void DevisenkontoIstEinUngespeichertesPlatzhalterkonto()
        {
            using (Erstellen())
            {
                // The account is only created: the repository stays empty because this data set
                // has no accounts.
                var konto = new WaehrungUtils().CreateDummyDevisenKonto();
                Assert.Equal("Devisen", konto.Kontoname);
                Assert.Equal("-222222_DevisenKurse", konto.KontaktID);
                Assert.Equal(DalraNexKonstanten.DEVISEN_FAKEACCOUNT_ID, konto.KontoID);
                Assert.Equal(0, konto.OnlineZugang);
                Assert.Empty(DataProviderContainer.DefaultUnitOfWork.GetRepository<Konto>());
            }
        }

        [Fact]
        public void RechnerRechnetZwischenHausUndFremdwaehrungen()
        {
            using (Erstellen())
            {
                var rechner = (WaehrungsCalculator)DataProviderContainer.Resolve<IWaehrungsCalculator>();
                var usd = Cache.WaehrungByKuerzel("USD");
                var jpy = Cache.WaehrungByKuerzel("JPY");
                // 110 / 1.10 = 100 EUR on day -7, 100 × 1.20 = 120 USD on day -4, and 7.7125 × 160
                // = 1234 JPY with the single JPY rate.
                Assert.Equal(100m, DataProviderContainer.Resolve<IWaehrungsCalculator>().ConvertFremdwaehrungToHauswaehrung(110m, Heute.AddDays(-7), usd));
                Assert.Equal(120m, rechner.ConvertHauswaehrungToFremdwaehrung(100m, Heute.AddDays(-4), "USD", false));
                Assert.Equal(1234m, rechner.ConvertHauswaehrungToFremdwaehrung(7.7125m, Heute, jpy));
                Assert.Equal(16000m, rechner.ConvertFremdwaehrungToFremdwaehrung(120m, Heute.AddDays(-4), "USD", "JPY"));
                // With an explicit rate, 100 / 3 is rounded to 33.33. A rate of 0 returns the
                // amount unchanged instead of dividing.
                Assert.Equal(33.33m, rechner.ConvertFremdwaehrungToHauswaehrung(100m, 3m));
                Assert.Equal(100m, rechner.ConvertFremdwaehrungToHauswaehrung(100m, 0m));
                Assert.Equal(1.2m, rechner.Convert(1m, "EUR", "USD", Heute.AddDays(-4)));
                // A calculator created with new instead of resolved from the container throws when
                // it has to look up a rate.
                Assert.Throws<ArgumentNullException>(() => new WaehrungsCalculator().ConvertFremdwaehrungToHauswaehrung(1m, Heute, usd));
            }
        }

        [Fact]
        public void RechnerBeantwortetVeroeffentlichteUmrechnungen()
        {
            using (Erstellen())
            {
                var rechner = (WaehrungsCalculator)DataProviderContainer.Resolve<IWaehrungsCalculator>();
                var usd = Cache.WaehrungByKuerzel("USD");
                var konverter = new WaehrungsConverterPublishArgs { Amount = 110m, CurrencySymbol = "USD", ToCurrency = "EUR", Date = Heute.AddDays(-7) };
                // SubscriberProc fills Result on the argument object it is given, choosing the
                // work by the argument type.
                rechner.SubscriberProc(konverter);
                Assert.Equal(100m, konverter.Result);

                // 10 EUR × 1.25 (today's USD rate) = 12.5, and the rate used is written back to
                // Kurs. In the reverse direction, 10 / 4 = 2.5 with one decimal.
                var hausZuFremd = new WaehrungsCalculatorPublishArgs { Direction = Direction.HausZuFremd, Waehrung = usd, Betrag = 10m, Runden = true, Datum = Heute };
                rechner.SubscriberProc(hausZuFremd);
                Assert.Equal(12.5m, hausZuFremd.Result);
                Assert.Equal(1.25m, hausZuFremd.Kurs);
                var fremdZuHaus = new WaehrungsCalculatorPublishArgs { Direction = Direction.FremdZuHaus, Kurs = 4m, Betrag = 10m, Runden = true, Nachkommastellen = 1 };
                rechner.SubscriberProc(fremdZuHaus);
                Assert.Equal(2.5m, fremdZuHaus.Result);

                var fremdZuFremd = new FremdWaehrungToFremdWaehrungPublishArgs
                    { WaehrungVon = usd, WaehrungZu = Cache.WaehrungByKuerzel("JPY"), Betrag = 120m, Runden = true, Datum = Heute.AddDays(-4) };
                rechner.SubscriberProc(fremdZuFremd);
                Assert.Equal(16000m, fremdZuFremd.Result);
                // Both rates used for 120 USD to JPY on day -4 are reported: 1.2 for USD and 160
                // for JPY.
                Assert.Equal(new[] { 1.2m, 160m }, new[] { fremdZuFremd.KursVon, fremdZuFremd.KursZu });

                // A Direction value outside the enum is rejected.
                Assert.Throws<ArgumentOutOfRangeException>(() => rechner.SubscriberProc(new WaehrungsCalculatorPublishArgs { Direction = (Direction)7 }));
            }
        }
    }
}
