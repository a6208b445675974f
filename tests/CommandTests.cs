/*
 * Checks the static composite commands and the event aggregator by registering handlers, firing
 * them and reading what reached the handlers. It then checks how command argument objects parse a
 * transaction text and pick their values from a marked entity.
 */
using System.Collections.Generic;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Rendazo.DalraNex.LetsTrade.Constanten;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Commands;
using Rendazo.DalraNex.Services.Events;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.DalraNex.Services.PocoEntities.Interface;
using Unity;
using Xunit;

namespace Rendazo.DalraNex.Services.Tests
{
    [Collection("Start")]
    public class CommandTests
    {
        /// <summary>
        /// Minimal markable entity whose two properties are set one at a time, so each
        /// ErinnerungCommandArgs case sees only one of them.
        /// </summary>
        private class Markiert : IMarkablePoco
        {
            public Kennzeichnung Kennzeichnung { get; set; }

            public Erinnerung Erinnerung { get; set; }
        }

        [Fact]
        public void CompositeCommandsRunTheirRegisteredHandlersAndEventsReachTheirSubscribers()
        {
            var erhalten = new List<object>();
            var sicherung = new DelegateCommand<object>(erhalten.Add);
            // This handler can execute only for strings. "Konten" passes, so both registered
            // handlers record their arguments in call order.
            var bereich = new DelegateCommand<object>(erhalten.Add, p => p is string);
            MainCommands.ShowBackupDialogCommand.RegisterCommand(sicherung);
            ProgrammbereichCommands.CallProgrammbereich.RegisterCommand(bereich);
            try
            {
                MainCommands.ShowBackupDialogCommand.Execute(1);
                ProgrammbereichCommands.CallProgrammbereich.Execute("Konten");
                Assert.Equal(new object[] { 1, "Konten" }, erhalten);
            }
            finally
            {
                MainCommands.ShowBackupDialogCommand.UnregisterCommand(sicherung);
                ProgrammbereichCommands.CallProgrammbereich.UnregisterCommand(bereich);
            }

            using (var data = new TestData())
            {
                var konto = new Konto { Kontoname = "Giro" };
                var aggregator = data.Container.Resolve<IEventAggregator>();
                // The subscriber answers by writing into the args object. A Prism subscription
                // runs on the publisher's thread by default, so the account is already set when
                // Publish returns.
                aggregator.GetEvent<GetAccountEvent>().Subscribe(a => a.Account = konto);
                var args = new GetAccountEventArgs();
                aggregator.GetEvent<GetAccountEvent>().Publish(args);
                Assert.Same(konto, args.Account);
            }
        }

        [Fact]
        public void ArgumentsAreParsedAndTakenFromTheMarkedEntity()
        {
            var ueberweisung = new PaymentTransactionCommandArgs("UEB");
            var einnahme = new PaymentTransactionCommandArgs("Einnahme");
            var unbekannt = new PaymentTransactionCommandArgs("Sonstwas");
            Assert.Equal((TransactionType.UEB, PaymentTransactionTask.Buchung), (ueberweisung.TransactionType, ueberweisung.Task));
            Assert.Equal((TransactionType.Credit, PaymentTransactionTask.OhneImportDateien), (einnahme.TransactionType, einnahme.Task));
            // A text that matches neither UEB nor Einnahme falls back to a debit booking.
            Assert.Equal((TransactionType.Debet, PaymentTransactionTask.Buchung), (unbekannt.TransactionType, unbekannt.Task));

            var erinnerung = new Erinnerung();
            var ohne = new ErinnerungCommandArgs(default(BereichKennzeichnung), new Markiert { Erinnerung = erinnerung });
            // Without a Kennzeichnung, SetKeine is expected to be true and the entity's Erinnerung
            // is still taken. With a Kennzeichnung, SetKeine is false and that Kennzeichnung is
            // taken.
            Assert.True(ohne.SetKeine);
            Assert.Same(erinnerung, ohne.Erinnerung);
            var kennzeichnung = new Kennzeichnung();
            var mit = new ErinnerungCommandArgs(default(BereichKennzeichnung), new Markiert { Kennzeichnung = kennzeichnung });
            Assert.False(mit.SetKeine);
            Assert.Same(kennzeichnung, mit.Kennzeichnung);
        }
    }
}
