/*
 * Checks the unit-of-work layer. Objects are created, added, linked, saved, cancelled, watched
 * from a second unit of work and read back after reopening, and a new data file is checked for its
 * account types and home currency.
 */
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.LetsTrade.Constanten;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.PocoEntities;
using Xunit;

namespace Rendazo.DalraNex.Services.Tests
{
    [Collection("Start")]
    public class DataLayerTests
    {
        [Fact]
        public void PendingChangesAreSeenSavedCancelledAndReadBack()
        {
            using (var data = new TestData())
            {
                var uow = DataProviderContainer.DefaultUnitOfWork;
                var konten = uow.GetRepository<Konto>();
                // CreateObject only builds the entity, which joins GetAll once it is added.
                var giro = konten.CreateObject();
                giro.Kontoname = "Giro";
                Assert.DoesNotContain(giro, konten.GetAll());
                konten.Add(giro);
                var buchung = new Buchung { Konto = giro, Betrag = 12.5m };
                uow.GetRepository<Buchung>().Add(buchung);
                Assert.Contains(giro, konten.GetAll());
                Assert.Same(giro, buchung.Konto);
                // Setting the booking's Konto links it into the account's booking set before any
                // save.
                Assert.Equal(new[] { buchung }, giro.BuchungKontoIDSet);
                Assert.True(uow.Changed());
                // Save returns the number of saved entities, here the account and the booking.
                Assert.Equal(2, uow.Save());
                Assert.False(uow.Changed());

                // A second unit of work over the same file sees the saved account and reports
                // later updates through ObjectSetChanged.
                var other = DataProviderContainer.UnitOfWorkProvider.GetUnitOfWork("Zweite");
                var types = Enumerable.Empty<ObjectSetChangedTypes>().ToList();
                other.GetRepository<Konto>().ObjectSetChanged += (s, e) => types.Add(e.ObjectSetChangedType);
                Assert.Equal("Giro", other.GetRepository<Konto>().Single().Kontoname);

                giro.Kontoname = "Girokonto";
                uow.GetRepository<Buchung>().Delete(buchung);
                // Deleting twice is harmless. The booking leaves the account's set and stays
                // marked as deleted until a save.
                uow.GetRepository<Buchung>().Delete(buchung);
                Assert.Empty(giro.BuchungKontoIDSet);
                Assert.True(buchung.IsDeletedNotYetSaved);
                // CancelEdit undoes both the rename and the deletion, leaving nothing pending.
                uow.CancelEdit();
                Assert.Equal("Giro", giro.Kontoname);
                Assert.Equal(new[] { buchung }, giro.BuchungKontoIDSet);
                Assert.False(uow.Changed());

                giro.Kontoname = "Girokonto";
                uow.Save();
                Assert.Equal("Girokonto", other.GetRepository<Konto>().Single().Kontoname);
                Assert.Contains(ObjectSetChangedTypes.Update, types);
                other.Dispose();

                data.Reopen();
                var wieder = DataProviderContainer.DefaultUnitOfWork.GetRepository<Konto>().Single();
                Assert.Equal("Girokonto", wieder.Kontoname);
                Assert.Equal(12.5m, wieder.BuchungKontoIDSet.Single().Betrag);
                // A newly created account gets an ID that differs from the saved one.
                Assert.NotEqual(wieder.KontoID, DataProviderContainer.DefaultUnitOfWork.CreateObject<Konto>().KontoID);
            }
        }

        [Fact]
        public void NewDataFileHoldsTheAccountTypesAndTheHomeCurrency()
        {
            using (new TestData())
            {
                var uow = DataProviderContainer.DefaultUnitOfWork;
                var giro = uow.CreateObject<Konto>();
                // A new data file already holds the account type rows, so setting only the ID
                // makes Kontotyp resolve.
                giro.KontotypID = 101;
                uow.GetRepository<Konto>().Add(giro);
                Assert.Equal(AccountType.Giro, giro.Kontotyp.AccountType);

                var waehrungen = DataProviderContainer.Resolve<IWaehrungsCache>();
                // The home currency of a new file is EUR, with two decimal digits.
                Assert.Equal("EUR", waehrungen.Hauswaehrung.Kuerzel);
                Assert.Equal(2, waehrungen.GetDecimalDigits("EUR"));
            }
        }
    }
}
