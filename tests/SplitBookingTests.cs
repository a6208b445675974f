/*
 * Checks SplitBookingValidator on the sample split booking of PrognoseTestData. The first test
 * covers how the balancing split is created, recomputed and removed as the main amount changes.
 * The second covers how shared fields of the main booking are copied to its parts. The Check
 * methods return false when they had to change something and true when everything was already in
 * order.
 */
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.BuchungsHelper;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.Utils.Classes;
using Xunit;

namespace Rendazo.DalraNex.Services.Tests
{
    [Collection("Start")]
    public class SplitBookingTests
    {
        [Fact]
        public void BalancingSplitIsCreatedAdjustedAndDeleted()
        {
            using (var data = new PrognoseTestData())
            {
                var validator = new SplitBookingValidator(data.Uow);
                var split = data.Split;
                // The validator adds the missing balancing split and therefore reports false.
                Assert.False(validator.CheckSplits(new[] { data.Gebucht, split }));
                var ausgleich = split.SplittBuchungSet.Single(b => b.ArtEnum == Buchungsart.SplitAusgleich);
                // The other parts total -90, so -100 - (-90) = -10.
                Assert.Equal(-10m, ausgleich.Betrag);
                Assert.Equal("Splitausgleichsbuchung", ausgleich.Verwendungszweck);
                Assert.Equal(split.Valuta, ausgleich.Valuta);
                Assert.Equal(-100m, split.BetragHauswaehrung);
                Assert.True(validator.CheckSingleSplit(split));
                data.Uow.Save();

                // in dollars at 1.25: the balancing split follows the main amount, its home amount too
                split.Kurs = 1.25m;
                split.Betrag = -125m;
                foreach (var teil in split.SplittBuchungSet)
                {
                    teil.Kurs = 1.25m;
                    teil.SetHauswaehrungsBetraege();
                }
                validator.HandleSplitBetragChanged(split.SplittBuchungSet.First());
                // Recomputed from the main amount: -125 - (-90) = -35, and -35 / 1.25 = -28 in
                // home currency; the main home amount stays -125 / 1.25 = -100.
                Assert.Equal(-35m, ausgleich.Betrag);
                Assert.Equal(-28m, ausgleich.BetragHauswaehrung);
                Assert.Equal(-100m, split.BetragHauswaehrung);

                // a balancing split without an amount still balances
                ausgleich.Betrag = null;
                // A null amount counts as a change: the check refills -35 and returns false.
                Assert.False(validator.CheckSingleSplit(split));
                Assert.Equal(-35m, ausgleich.Betrag);

                split.Betrag = -90m;
                // The main amount now equals the other parts (-90), so no balancing split is
                // needed; it is flagged as deleted but not yet saved, and two entries remain in
                // the set.
                Assert.False(validator.CheckSingleSplit(split));
                Assert.True(ausgleich.IsDeletedNotYetSaved);
                Assert.Equal(2, split.SplittBuchungSet.Count);
                // A null list is rejected.
                Assert.Throws<ValueNullException>(() => validator.CheckSplits(null));
            }
        }

        [Fact]
        public void PartsTakeOverTheSharedFieldsOfTheirMainBooking()
        {
            using (var data = new PrognoseTestData())
            {
                var validator = new SplitBookingValidator(data.Uow);
                var split = data.Split;
                var adresse = data.Add(new Adresse());
                Assert.True(validator.CheckSingleSplitKonsistenz(split));
                split.Valuta = split.Valuta.AddDays(1);
                split.Empfaenger = "Vermieter";
                split.Adresse = adresse;
                split.Gelesen = true;
                // The check copies value date, recipient, address and read flag from the main
                // booking into every part, and returns false because it changed them.
                Assert.False(validator.CheckSingleSplitKonsistenz(split));
                Assert.All(split.SplittBuchungSet, t =>
                {
                    Assert.Equal(split.Valuta, t.Valuta);
                    Assert.Equal("Vermieter", t.Empfaenger);
                    Assert.Equal(adresse.AdresseID, t.AdresseID);
                    Assert.True(t.Gelesen);
                });
                Assert.True(validator.CheckSingleSplitKonsistenz(split));

                split.Buchungsdatum = split.Buchungsdatum.AddDays(2);
                split.EmpfBLZ = "BIC";
                // These two copy the booking date and the bank code to the parts directly, without
                // a check.
                validator.UpdateSplitDates(split);
                validator.UpdateAdresse(split);
                Assert.All(split.SplittBuchungSet, t => Assert.Equal((split.Buchungsdatum, "BIC"), (t.Buchungsdatum, t.EmpfBLZ)));
                Assert.True(validator.CheckSingleSplitKonsistenz(data.Gebucht));
            }
        }
    }
}
