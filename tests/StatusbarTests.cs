/*
 * Tests StatusbarProvider, which loads the program messages of the open data file, counts them by
 * type and prunes them according to the history settings. Each test seeds messages through Meldung
 * and saves them. It then reopens the file with TestData.Reopen, so the provider starts from saved
 * data. Finally it compares the provider's list with Gespeichert, which reads what is stored.
 * Settings changed on VerlaufsEinstellungen are removed again in finally blocks.
 */
using System;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Configurations;
using Rendazo.DalraNex.Services.Configurations.Einstellungen;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.UI.Controls;
using Xunit;

namespace Rendazo.DalraNex.Services.Tests
{
    [Collection("Start")]
    public class StatusbarTests
    {
        /// <summary>
        /// Creates a message and adds it to the repository of the given unit of work; it is stored
        /// only when that unit of work is saved. Klasse holds the message type as its integer.
        /// </summary>
        private static ProgrammMeldung Meldung(IUnitOfWork uow, string header, HistoryMessageType typ, DateTime datum, int? kontoId = null)
        {
            var meldung = uow.CreateObject<ProgrammMeldung>();
            meldung.Header = header;
            meldung.Klasse = (int)typ;
            meldung.Datum = datum;
            meldung.KontoID = kontoId;
            uow.GetRepository<ProgrammMeldung>().Add(meldung);
            return meldung;
        }

        private static string[] Gespeichert()
        {
            // A separate unit of work without notifications reads what is saved, oldest first,
            // apart from the provider's own unit of work.
            using (var uow = DataProviderContainer.UnitOfWorkProvider.GetUnitOfWork("Pruefen", NotificationMethod.None))
            {
                return uow.GetRepository<ProgrammMeldung>().OrderBy(m => m.Datum).Select(m => m.Header).ToArray();
            }
        }

        private static void EinstellungenZuruecksetzen()
        {
            // Removes the four history settings from the database scope so that they don't carry
            // over to other tests.
            foreach (var key in new[] { "Tage", "VerlaufLoeschen", "Intervall", "VerlaufVerhalten" })
            {
                Config.RemoveProperty(Config.Scope.Database, "Verlauf", key);
            }
        }

        [Fact]
        public void MessagesOfTheDataFileAreLoadedCountedAndPrunedByCount()
        {
            using (var data = new TestData())
            {
                var uow = DataProviderContainer.DefaultUnitOfWork;
                Meldung(uow, "alt1", HistoryMessageType.Error, DateTime.Today.AddDays(-30));
                Meldung(uow, "alt2", HistoryMessageType.Warning, DateTime.Today.AddDays(-20));
                Meldung(uow, "alt3", HistoryMessageType.Tip, DateTime.Today.AddDays(-10));
                Meldung(uow, "heute1", HistoryMessageType.Error, DateTime.Today.AddSeconds(1));
                Meldung(uow, "heute2", HistoryMessageType.Notify, DateTime.Today.AddSeconds(2));
                uow.Save();
                try
                {
                    // With Tage set to 3, the following reopen keeps only the three newest
                    // messages.
                    VerlaufsEinstellungen.Instance.Tage = 3;
                    data.Reopen();
                    var provider = StatusbarProvider.CreateStatusbarProvider(data.Container);

                    // alt1 and alt2, the two oldest, are gone from the file.
                    Assert.Equal(new[] { "alt3", "heute1", "heute2" }, Gespeichert());
                    // The list shows only today's messages, newest first, while the counts cover
                    // all three kept messages: error heute1, notify heute2 and tip alt3.
                    Assert.Equal(new[] { "heute2", "heute1" }, provider.Meldungen.Select(m => m.Header));
                    Assert.Equal(new[] { 0, 1, 0, 1, 1 }, new[] { provider.OkayCount, provider.ErrorCount, provider.WarningCount, provider.NotifyCount, provider.TipCount });

                    // A message saved elsewhere is taken over, the oldest one goes.
                    var andere = DataProviderContainer.UnitOfWorkProvider.GetUnitOfWork("Andere");
                    Meldung(andere, "neu", HistoryMessageType.Warning, DateTime.Today.AddSeconds(3));
                    andere.Save();
                    andere.Dispose();
                    // The limit of three still holds, so alt3 goes; the provider puts neu at the
                    // top, and its tip count falls to 0.
                    Assert.Equal(new[] { "heute1", "heute2", "neu" }, Gespeichert());
                    Assert.Equal(new[] { "neu", "heute2", "heute1" }, provider.Meldungen.Select(m => m.Header));
                    Assert.Equal(0, provider.TipCount);
                    Assert.Equal(1, provider.WarningCount);
                }
                finally
                {
                    EinstellungenZuruecksetzen();
                }
            }
        }

        [Fact]
        public void ADisposedProviderHearsNoMoreFileEventsAndTheNextOpenMakesANewOne()
        {
            using (var data = new TestData())
            {
                Meldung(DataProviderContainer.DefaultUnitOfWork, "erste", HistoryMessageType.Tip, DateTime.Today.AddSeconds(1));
                DataProviderContainer.DefaultUnitOfWork.Save();
                data.Reopen();
                var provider = StatusbarProvider.CreateStatusbarProvider(data.Container);
                // Only erste was saved before the reopen.
                Assert.Single(provider.Meldungen);

                // Disposed while the file is open: closing and opening the file leave it alone.
                provider.Dispose();
                Meldung(DataProviderContainer.DefaultUnitOfWork, "zweite", HistoryMessageType.Tip, DateTime.Today.AddSeconds(2));
                DataProviderContainer.DefaultUnitOfWork.Save();
                data.Reopen();
                // The disposed provider did not reload on the reopen and still holds only erste.
                Assert.Single(provider.Meldungen);
                var neu = StatusbarProvider.CreateStatusbarProvider(data.Container);
                // A provider made after the reopen loads both messages, newest first.
                Assert.Equal(new[] { "zweite", "erste" }, neu.Meldungen.Select(m => m.Header));

                // Disposed after the file was closed, when it holds no unit of work.
                DalraNexStart.Close();
                // Dispose must not throw while no data file is open.
                neu.Dispose();
            }
        }

        [Fact]
        public void MessagesArePrunedByAgeDeletedPerAccountRemovedAndMarkedRead()
        {
            using (var data = new TestData())
            {
                var uow = DataProviderContainer.DefaultUnitOfWork;
                Meldung(uow, "alt", HistoryMessageType.Tip, DateTime.Today.AddDays(-10));
                Meldung(uow, "woche", HistoryMessageType.Tip, DateTime.Today.AddDays(-3), 7);
                Meldung(uow, "konto", HistoryMessageType.Error, DateTime.Today.AddSeconds(1), 7);
                Meldung(uow, "entfernt", HistoryMessageType.Warning, DateTime.Today.AddSeconds(2));
                Meldung(uow, "gelesen", HistoryMessageType.Information, DateTime.Today.AddSeconds(3));
                uow.Save();
                try
                {
                    data.Reopen();
                    var provider = StatusbarProvider.CreateStatusbarProvider(data.Container);
                    // Only today's three show at first: konto, entfernt and gelesen.
                    Assert.Equal(3, provider.Meldungen.Count);

                    // Switching to deletion by age with a one-week interval prunes at once: alt,
                    // at ten days, goes, and woche, at three days, stays.
                    VerlaufsEinstellungen.Instance.VerlaufLoeschen = VerlaufsEinstellungen.LoeschModus.NachZeit;
                    VerlaufsEinstellungen.Instance.Intervall = "1 Woche";
                    Assert.Equal(new[] { "woche", "konto", "entfernt", "gelesen" }, Gespeichert());

                    VerlaufsEinstellungen.Instance.NurHeuteAnzeigen = false;
                    // Showing more than today adds woche.
                    Assert.Equal(4, provider.Meldungen.Count);

                    // Removes both messages of account 7, woche and konto, from the provider's
                    // list.
                    StatusbarProvider.DeleteMessagesForKonto(7);
                    Assert.Equal(new[] { "gelesen", "entfernt" }, provider.Meldungen.Select(m => m.Header));

                    // Removes entfernt (index 1) and marks gelesen (index 0) as read; with
                    // entfernt gone, WarningCount drops to 0.
                    provider.OnMessageRemoved(new MessageHistoryEventArgs { Message = provider.Meldungen[1] }, null);
                    provider.OnMarkAsRead(new MessageHistoryEventArgs { Messages = new[] { provider.Meldungen[0] } }, null);
                    Assert.Equal(0, provider.WarningCount);

                    data.Reopen();
                    // After the reopen only gelesen is stored, with its read flag set, so the
                    // account deletion, the removal and the mark-as-read all reached the file.
                    var rest = DataProviderContainer.DefaultUnitOfWork.GetRepository<ProgrammMeldung>().Single();
                    Assert.Equal("gelesen", rest.Header);
                    Assert.True(rest.Gelesen);
                }
                finally
                {
                    EinstellungenZuruecksetzen();
                }
            }
        }
    }
}
