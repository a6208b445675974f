/*
 * Checks two pieces of the services layer against shared static state. The first test fills a data
 * file with records that need more than the running build allows. It swaps the notice display for
 * a lambda whose answer the test sets, then runs DerivatCheck three times: silent, declined and
 * accepted. Only the accepted run may write, and a separate unit of work then reads back what was
 * stored. The second test pins how TransactionTypeHelper maps order types to groups, create types
 * and booking codes.
 */
using System;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.LetsTrade.Constanten;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Configurations;
using Rendazo.DalraNex.Services.Hinweise;
using Rendazo.DalraNex.Services.PocoEntities;
using Xunit;

namespace Rendazo.DalraNex.Services.Tests
{
    /// <summary>
    /// Tests in the Start collection run one after another, which matters here because the data
    /// provider, the configuration and the notice display are static.
    /// </summary>
    [Collection("Start")]
    public class DerivatCheckTests
    {
        /// <summary>
        /// Data of a larger edition (categories, an online account, outbox, two start pages) checked against this
        /// build, which holds no licence: silent and unconfirmed checks change nothing, a confirmed one adapts the data.
        /// </summary>
        [Fact]
        public void DataOfALargerEditionIsAdaptedOnlyWhenConfirmed()
        {
            using (new TestData())
            {
                var uow = DataProviderContainer.DefaultUnitOfWork;
                var konto = uow.CreateObject<Konto>();
                konto.KontotypID = 101;
                konto.OnlineZugang = 1;
                uow.GetRepository<Konto>().Add(konto);
                // Only this booking carries a category, and the outbox entry below points to it.
                var kategorisiert = new Buchung { Konto = konto, KategorieID1 = 5 };
                uow.GetRepository<Buchung>().Add(kategorisiert);
                uow.GetRepository<Buchung>().Add(new Buchung { Konto = konto });
                uow.GetRepository<Ausgangskorb>().Add(new Ausgangskorb { BuchungID = kategorisiert.BuchungID });
                uow.GetRepository<Startseite>().Add(new Startseite { Bezeichnung = "Meine Finanzen" });
                uow.GetRepository<Startseite>().Add(new Startseite { Bezeichnung = "Zweite" });
                uow.Save();
                // Set at database scope so the check finds categories switched on before it runs.
                Config.SetProperty(Config.Scope.Database, "DerivatCheck", "CategoriesAllowed", true);
                string gezeigt = null;
                var antwort = 0;
                // The lambda captures antwort, so setting it later changes what the next notice
                // returns; gezeigt joins notice id and text so both can be checked.
                HinweisProvider.Anzeige = (id, text) => { gezeigt = id + text; return antwort; };
                try
                {
                    // A silent check cancels without showing any notice, so gezeigt stays null.
                    Assert.Throws<OperationCanceledException>(() => new DerivatCheck().Check(true));
                    Assert.Null(gezeigt);
                    antwort = 3;
                    Assert.Throws<OperationCanceledException>(() => new DerivatCheck().Check(false));
                    // Answer 3 cancels as well and leaves everything untouched: nothing pending in
                    // the unit of work, both start pages kept and no account kinds.
                    Assert.False(uow.Changed());
                    Assert.Equal(2, uow.GetRepository<Startseite>().Count());
                    Assert.Empty(KontoartFactory.GetKontoartCollection());

                    antwort = 4;
                    // Answer 4 lets the check finish without throwing and adapt the data.
                    new DerivatCheck().Check(false);
                }
                finally
                {
                    // Reset so later tests in the collection never reach this lambda.
                    HinweisProvider.Anzeige = null;
                }

                // The notice id comes first because gezeigt was built as id followed by text.
                Assert.StartsWith(HinweisKonstanten.HDerivatPruefung.ToString(), gezeigt);
                // Of the two bookings only one has a category, so the notice counts 1.
                Assert.Contains("- 1 Kategorie(n) zurücksetzen", gezeigt);
                Assert.Contains("- Löschen der Konten", gezeigt);
                // A separate unit of work reads what was actually saved, not the objects still
                // held by the default one.
                var pruefung = DataProviderContainer.UnitOfWorkProvider.GetUnitOfWork("Pruefung", NotificationMethod.None);
                Assert.Empty(pruefung.GetRepository<Konto>());
                Assert.Equal(0, pruefung.GetRepository<Buchung>().GetById(kategorisiert.BuchungID).KategorieID1);
                Assert.Empty(pruefung.GetRepository<Ausgangskorb>());
                // Of the two start pages only the one named Meine Finanzen is kept.
                Assert.Equal("Meine Finanzen", pruefung.GetRepository<Startseite>().Single().Bezeichnung);
                // Defaults opposite to the expected values prove the settings were written, not
                // merely missing.
                Assert.Equal(0, Config.GetIntProperty("User", "OnlineBSEEnabled", 1));
                Assert.False(Config.GetBoolProperty("DerivatCheck", "CategoriesAllowed", true));
            }
        }

        [Fact]
        public void OrderTypesMapToTheirGroupsCreateTypesAndBookingCodes()
        {
            Assert.True(TransactionTypeHelper.IsLastschrift(TransactionType.SepaLastschriftLoeschen));
            Assert.True(TransactionTypeHelper.IsLastschrift(TransactionType.LastschriftEinzug));
            // The second argument decides whether the standing-order edit type counts among the
            // direct-debit types.
            Assert.False(TransactionTypeHelper.IsSepaAllLastschrift(TransactionType.SepaDauerBearbeiten, false));
            Assert.True(TransactionTypeHelper.IsSepaAllLastschrift(TransactionType.SepaDauerBearbeiten, true));
            Assert.True(TransactionTypeHelper.CanChangeLastExcuting(TransactionType.SepaLastschriftBearbeiten));
            Assert.False(TransactionTypeHelper.CanChangeLastExcuting(TransactionType.SepaTerminOfflineEinreichen));
            // Edit types map to their create types; a type without such a mapping comes back
            // unchanged, as the standing-order edit shows.
            Assert.Equal(TransactionType.SepaTerminUeberweisungAnlegen,
                TransactionTypeHelper.ChangeIfSepalastschriftbeartbeiten(TransactionType.SepaTerminUeberweisungBearbeiten));
            Assert.Equal(TransactionType.SepaLastschrift,
                TransactionTypeHelper.ChangeIfSepalastschriftbeartbeiten(TransactionType.SepaLastschriftBearbeiten));
            Assert.Equal(TransactionType.SepaDauerBearbeiten,
                TransactionTypeHelper.ChangeIfSepalastschriftbeartbeiten(TransactionType.SepaDauerBearbeiten));
            // The booking code depends on the location as well as the order type: the same
            // transfer gives 9 in Berlin and 34 at head office.
            Assert.Equal(new[] { 9, 34, 11, 10, 49 }, new[]
            {
                TransactionTypeHelper.GetBuchungsartByTransactionType(TransactionType.UmbuchungPostbank, Buchungsstandort.Berlin),
                TransactionTypeHelper.GetBuchungsartByTransactionType(TransactionType.UmbuchungPostbank, Buchungsstandort.Hauptsitz),
                TransactionTypeHelper.GetBuchungsartByTransactionType(TransactionType.SepaDauerBearbeiten, Buchungsstandort.Hauptsitz),
                TransactionTypeHelper.GetBuchungsartByTransactionType(TransactionType.SepaDauerBearbeiten, Buchungsstandort.Berlin),
                TransactionTypeHelper.GetBuchungsartByTransactionType(TransactionType.SepaLastschriftLoeschen, Buchungsstandort.Berlin)
            });
        }
    }
}
