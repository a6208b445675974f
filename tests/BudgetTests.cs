/*
 * Exercises the budget model and its interval calendar against seeded test data: bookings are
 * added and saved, then planned amounts, booked sums, filters, period checks and category
 * membership are read back and compared with hand-computed figures. The calendar helpers are
 * called directly with fixed dates, so their results do not depend on the current day. Each test
 * disposes its data set and model through using blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.BudgetHelper;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.Utils.Classes;
using Xunit;

namespace Rendazo.DalraNex.Services.Tests
{
    /// <summary>
    /// Classes that share the "Start" collection run one after another and never in parallel, so
    /// static state that several of them touch is not changed by two tests at once.
    /// </summary>
    [Collection("Start")]
    public class BudgetTests
    {
        /// <summary>
        /// Spans the first day of the current month up to the day before the first of the next
        /// month, which is the last day of this month. A new instance is built on each access.
        /// </summary>
        private static Zeitraum DieserMonat => new Zeitraum { Von = PrognoseTestData.Monatsanfang, Bis = PrognoseTestData.NaechsterMonat.AddDays(-1) };

        [Fact]
        public void EvaluationOfAPeriodSetsTheAmountsAndFilters()
        {
            using (var data = new PrognoseTestData())
            using (var model = new BudgetModel())
            {
                data.AddBuchung(data.Giro, 0, PrognoseTestData.Monatsanfang, -25m, data.Obst);
                // This +5 Obst booking is an income. Gebucht leaves it out until EinAusVerrechnen
                // is set, which moves the sum from -75 to -70.
                data.AddBuchung(data.Giro, 0, PrognoseTestData.Monatsanfang, 5m, data.Obst);
                // Neither -1000 booking, the one on Miete or the one of type Buchung on
                // Lebensmittel, is part of the Gebucht of -75 asserted below.
                data.AddBuchung(data.Giro, 0, PrognoseTestData.Monatsanfang, -1000m, data.Miete);
                data.AddBuchung(data.Giro, (int)BuchungsTyp.Buchung, PrognoseTestData.Monatsanfang, -1000m, data.Lebensmittel);
                data.Uow.Save();

                // Single() requires exactly one outgoing budget in the month and throws if the
                // filter yields none or more than one.
                var budget = model.GetCalculatedCollection(DieserMonat, new[] { BudgetFilterEnum.Ausgang }).Single();
                Assert.Equal(-300m, budget.Budgetiert);
                Assert.Equal(-75m, budget.Gebucht);
                // string.Format uses the current culture on both sides, so the comparison holds
                // whatever the decimal separator is.
                Assert.Equal(string.Format("{0:F2} EUR", -300m), budget.BudgetiertIntervall);
                // Verfehlt judges the budget's own difference. Because it returns false here, the
                // Verfehlt filter below yields nothing.
                Assert.False(model.Verfehlt(budget, budget.Differenz));
                Assert.Empty(model.GetCalculatedCollection(DieserMonat, new[] { BudgetFilterEnum.Ausgang, BudgetFilterEnum.Verfehlt }));
                // a budget inside the period that is not missed stays out when both filters are set
                Assert.Empty(model.GetCalculatedCollection(DieserMonat, new[] { BudgetFilterEnum.Ausgang, BudgetFilterEnum.Verfehlt, BudgetFilterEnum.NichtInZeitraum }));
                // The only budget is an outgoing one, so the income filter finds nothing.
                Assert.Empty(model.GetCalculatedCollection(DieserMonat, new[] { BudgetFilterEnum.Eingang }));
                // An empty filter array selects no budget at all, not every budget.
                Assert.Empty(model.GetCalculatedCollection(DieserMonat, new BudgetFilterEnum[0]));

                // CalculateCollection recomputes the entity itself, so the new sums are read
                // straight from data.Budget. The planned -300 stays the same while the +5 income
                // is now netted in.
                data.Budget.EinAusVerrechnen = true;
                model.CalculateCollection(new[] { data.Budget });
                Assert.Equal(-70m, data.Budget.Gebucht);
                Assert.Equal(-300m, data.Budget.Budgetiert);
            }
        }

        [Fact]
        public void ArithmeticProratesAndChecksThePeriodAndTheCategories()
        {
            using (var data = new PrognoseTestData())
            using (var model = new BudgetModel())
            {
                var budget = data.Add(new Budget { Bezeichnung = "Fest", Intervall = (int)BudgetIntervall.Monat });
                // This is a monthly plan of -300, valid from 2022. Over all of 2023 that gives 12
                // × -300 = -3600.
                data.Add(new BudgetDetail { BudgetID = budget.BudgetID, StartDatum = new DateTime(2022, 1, 1), Typ = (int)BudgetDetailTyp.Intervall, Betrag = -300m });
                var jahr = new DateTime(2023, 1, 1);
                // CalcBudgetiert takes the end date before the start date.
                Assert.Equal(-3600m, model.CalcBudgetiert(budget, true, new DateTime(2023, 12, 31), jahr));
                data.Add(new BudgetDetail { BudgetID = budget.BudgetID, StartDatum = new DateTime(2023, 7, 1), Typ = (int)BudgetDetailTyp.Intervall, Betrag = -600m });
                data.Add(new BudgetDetail { BudgetID = budget.BudgetID, StartDatum = new DateTime(2023, 3, 15), Typ = (int)BudgetDetailTyp.Einmalbetrag, Betrag = -50m });
                // Six months at -300 and six months from July at -600 give -1800 + -3600 = -5400.
                // The -50 one-off amount makes the total -5450.
                Assert.Equal(-5450m, model.CalcBudgetiert(budget, true, new DateTime(2023, 12, 31), jahr));
                // With the flag false the one-off amount is left out, which leaves -5400.
                Assert.Equal(-5400m, model.CalcBudgetiert(budget, false, new DateTime(2023, 12, 31), jahr));
                // The text spans the monthly amounts, and min holds the more negative one: -600,
                // against a max of -300.
                Assert.Equal(string.Format("{0:F2} bis {1:F2} EUR", -300m, -600m), model.CalcBudgetForIntervall(budget, new DateTime(2023, 12, 31), jahr, out var min, out var max));
                Assert.Equal(-600m, min);
                Assert.Equal(-300m, max);
                // a second one-off amount in March counts there, and the older one in February in its own month
                data.Add(new BudgetDetail { BudgetID = budget.BudgetID, StartDatum = new DateTime(2023, 3, 20), Typ = (int)BudgetDetailTyp.Einmalbetrag, Betrag = -20m });
                data.Add(new BudgetDetail { BudgetID = budget.BudgetID, StartDatum = new DateTime(2023, 2, 10), Typ = (int)BudgetDetailTyp.Einmalbetrag, Betrag = -400m });
                // One-off amounts add to the regular amount of their own month. February is -300 +
                // -400 = -700, March is -300 - 50 - 20 = -370 and July onwards is -600, so min
                // becomes -700.
                model.CalcBudgetForIntervall(budget, new DateTime(2023, 12, 31), jahr, out min, out max);
                Assert.Equal(-700m, min);

                var woche = data.Add(new Budget { Bezeichnung = "Woche", Intervall = (int)BudgetIntervall.Woche });
                data.Add(new BudgetDetail { BudgetID = woche.BudgetID, StartDatum = new DateTime(2023, 1, 1), Betrag = -70m });
                // Wed 2024-01-03 to Sun 2024-01-14: five days of the first week, then a whole one
                Assert.Equal(-120m, model.CalcBudgetiert(woche, true, new DateTime(2024, 1, 14), new DateTime(2024, 1, 3)));

                // An Ende detail closes the plan. The checks below show the budget active in
                // December 2023 but not in January 2024, where the end date falls.
                data.Add(new BudgetDetail { BudgetID = budget.BudgetID, StartDatum = new DateTime(2024, 1, 1), Typ = (int)BudgetDetailTyp.Ende });
                Assert.True(model.IsBudgetInZeitraum(budget, new Zeitraum { Von = new DateTime(2023, 12, 1), Bis = new DateTime(2023, 12, 31) }));
                Assert.False(model.IsBudgetInZeitraum(budget, new Zeitraum { Von = new DateTime(2024, 1, 1), Bis = new DateTime(2024, 1, 31) }));
                // Komplett requires the period to cover a whole monthly interval: all of November
                // passes, while 1 to 20 November does not.
                Assert.True(model.IsBudgetKomplettInZeitraum(budget, new Zeitraum { Von = new DateTime(2023, 11, 1), Bis = new DateTime(2023, 11, 30) }));
                Assert.False(model.IsBudgetKomplettInZeitraum(budget, new Zeitraum { Von = new DateTime(2023, 11, 1), Bis = new DateTime(2023, 11, 20) }));
                // A null period raises ValueNullException instead of counting as no match.
                Assert.Throws<ValueNullException>(() => model.IsBudgetInZeitraum(budget, null));

                // A difference of -1 counts as missed. Once UeberschreitenIsGruen is set, a
                // difference of +1 is reported as missed.
                Assert.True(model.Verfehlt(budget, -1m));
                budget.UeberschreitenIsGruen = true;
                Assert.True(model.Verfehlt(budget, 1m));

                // Trie codes are refreshed for all categories of the model before membership is
                // checked. A null category gives false rather than an exception.
                TrieCode.UpdateTrieCode(model.Kategorien.ToList());
                Assert.True(model.IsKategorieInBudget(data.Budget, data.Obst));
                Assert.False(model.IsKategorieInBudget(data.Budget, data.Miete));
                Assert.False(model.IsKategorieInBudget(data.Budget, null));
            }
        }

        [Fact]
        public void BookingsAreSelectedPerPeriodFromBudgetAccountsOnly()
        {
            using (var data = new PrognoseTestData())
            using (var model = new BudgetModel())
            {
                // Bookings of -1 go on accounts of type 501 and 601 and on one account flagged
                // IgnoreForBudget. The prognosis selection must contain none of them.
                var depot = data.Add(new Konto { Kontoname = "Depot", KontotypID = 501 });
                var punkte = data.Add(new Konto { Kontoname = "Punkte", KontotypID = 601 });
                var ignoriert = data.Add(new Konto { Kontoname = "Ignoriert", KontotypID = 101, IgnoreForBudget = true });
                foreach (var konto in new[] { depot, punkte, ignoriert })
                {
                    data.AddBuchung(konto, 0, PrognoseTestData.Heute, -1m, null);
                }
                var alle = model.GetFilterBuchungenForPrognose();
                Assert.DoesNotContain(alle, b => b.Betrag == -1m);

                // These Zeitraum instances serve as dictionary keys, and the same instances are
                // used for the lookups below, so the test holds whether or not Zeitraum overrides
                // equality.
                var tag3 = new Zeitraum { Von = PrognoseTestData.Heute.AddDays(3), Bis = PrognoseTestData.Heute.AddDays(3) };
                var tag1Bis5 = new Zeitraum { Von = PrognoseTestData.Heute.AddDays(1), Bis = PrognoseTestData.Heute.AddDays(5) };
                // Each period gets its own list, and periods may overlap: VorgemerktZukuenftig
                // falls on day 3 and so appears under both keys. The lists keep the order
                // Anstehend, VorgemerktZukuenftig, Zukuenftig.
                var proZeitraum = model.FilterBuchungen(data.Giro.BuchungKontoIDSet, new[] { tag3, tag1Bis5 });
                Assert.Equal(new[] { data.VorgemerktZukuenftig }, proZeitraum[tag3]);
                Assert.Equal(new[] { data.Anstehend, data.VorgemerktZukuenftig, data.Zukuenftig }, proZeitraum[tag1Bis5]);
                // The two-date overload covers days 3 to 5 with both ends included. It drops
                // Anstehend, which lies only in the wider period.
                Assert.Equal(new[] { data.VorgemerktZukuenftig, data.Zukuenftig }, model.FilterBuchungen(PrognoseTestData.Heute.AddDays(3), PrognoseTestData.Heute.AddDays(5)));
            }
        }

        [Fact]
        public void NamesAreCheckedBudgetsDeletedAndChangesReported()
        {
            using (var data = new PrognoseTestData())
            using (var model = new BudgetModel())
            {
                // Passing the budget's own ID excludes that budget from the name check, so a
                // budget is not reported as clashing with its own name.
                Assert.True(model.Exist("Essen"));
                Assert.False(model.Exist("Essen", data.Budget.BudgetID));
                // DataChanged is expected after a booking is changed and saved. The test requires
                // only at least one call.
                var geaendert = 0;
                model.DataChanged += (s, e) => geaendert++;
                data.Gebucht.Betrag = -51m;
                data.Uow.Save();
                Assert.True(geaendert > 0);

                // Delete reports success, and after Save no Budget, BudgetDetail or
                // BudgetZuordnung remains. Deleting a budget therefore takes its details and
                // assignments with it.
                Assert.True(model.Delete(new[] { data.Budget }));
                data.Uow.Save();
                Assert.Empty(data.Uow.GetRepository<Budget>());
                Assert.Empty(data.Uow.GetRepository<BudgetDetail>());
                Assert.Empty(data.Uow.GetRepository<BudgetZuordnung>());
            }
        }

        [Fact]
        public void IntervalCalendar()
        {
            // 2024 is a leap year, so the February interval ends on the 29th and has 29 days.
            Assert.Equal(new DateTime(2024, 2, 29), BudgetIntervallHelper.GetEndOfIntervall(new DateTime(2024, 2, 10), BudgetIntervall.Monat));
            Assert.Equal(29, BudgetIntervallHelper.GetIntervallsDays(new DateTime(2024, 2, 10), BudgetIntervall.Monat));
            // Weeks start on Monday, so Sunday 14 January 2024 belongs to the week that begins
            // Monday 8 January.
            Assert.Equal(new DateTime(2024, 1, 8), BudgetIntervallHelper.GetFirstOfIntervall(new DateTime(2024, 1, 14), BudgetIntervall.Woche));
            // From 10 February, the next quarter starts on 1 April.
            Assert.Equal(new DateTime(2024, 4, 1), BudgetIntervallHelper.GetNextDate(new DateTime(2024, 2, 10), BudgetIntervall.Quartal));
            // With a 15 January 2024 anchor, two-month periods start on the first of January,
            // March and May. The anchor's day of month is ignored, so 20 June lies in the period
            // from 1 May.
            Assert.Equal(new DateTime(2024, 5, 1), BudgetIntervallHelper.GetFirstOfIntervall(new DateTime(2024, 6, 20), BudgetIntervall.ZweiMonat, new DateTime(2024, 1, 15)));
            // Two-year periods counted from 2021 start on 1 January 2021 and 1 January 2023, so 20
            // June 2024 maps to 1 January 2023.
            Assert.Equal(new DateTime(2023, 1, 1), BudgetIntervallHelper.GetFirstOfIntervall(new DateTime(2024, 6, 20), BudgetIntervall.ZweiJahr, new DateTime(2021, 3, 1)));
            // a date early in the month or year where a new period of a mid-month or mid-year anchor begins
            Assert.Equal(new DateTime(2024, 3, 1), BudgetIntervallHelper.GetFirstOfIntervall(new DateTime(2024, 3, 5), BudgetIntervall.ZweiMonat, new DateTime(2024, 1, 15)));
            // The period that starts on 1 March ends on 30 April.
            Assert.Equal(new DateTime(2024, 4, 30), BudgetIntervallHelper.GetEndOfIntervall(new DateTime(2024, 3, 5), BudgetIntervall.ZweiMonat, new DateTime(2024, 1, 15)));
            // An anchor in 2019 gives periods from 2019 and from 2021, and 15 January 2021 already
            // lies in the second one.
            Assert.Equal(new DateTime(2021, 1, 1), BudgetIntervallHelper.GetFirstOfIntervall(new DateTime(2021, 1, 15), BudgetIntervall.ZweiJahr, new DateTime(2019, 3, 1)));
            // Days are counted only to the end of the start date's month: 10 to 31 March inclusive
            // is 22 days, and the April days are not counted.
            Assert.Equal(22, BudgetIntervallHelper.GetDays(new DateTime(2024, 3, 10), new DateTime(2024, 4, 20), BudgetIntervall.Monat));
            Assert.Equal(6, BudgetIntervallHelper.GetMonthsOfIntervall(BudgetIntervall.Halbjahr));
            // In the last representable year the next date cannot advance, so the result stays in
            // 9999, at 1 January.
            Assert.Equal(new DateTime(9999, 1, 1), BudgetIntervallHelper.GetNextDate(new DateTime(9999, 12, 20), BudgetIntervall.Jahr));
            // An undefined interval value raises InvalidEnumValueException.
            Assert.Throws<InvalidEnumValueException>(() => BudgetIntervallHelper.GetNextDate(DateTime.Today, (BudgetIntervall)99));
        }
    }
}
