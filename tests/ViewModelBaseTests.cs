/*
 * Tests the queue of stored actions in ViewModelBase, which runs only while the view is active and
 * executes through the dispatcher. It also tests the file-event hooks of ViewModelBase. Both go
 * through Modell, a subclass that writes every call and every file event reason into Ablauf.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Rendazo.DalraNex.Services.BaseClasses;
using Rendazo.DalraNex.Services.FileAccess;
using Unity;
using Xunit;

namespace Rendazo.DalraNex.Services.Tests
{
    [Collection("Start")]
    public class ViewModelBaseTests
    {
        private class Modell : ViewModelBase
        {
            public Modell(IUnityContainer container) : base(container, "Test")
            {
            }

            public List<string> Ablauf { get; } = new List<string>();

            public void Merke(string text) => Ablauf.Add(text);

            public void Andere() => Ablauf.Add("andere");

            public void Speichere(Delegate aktion, bool ersetzen, params object[] parameter)
            {
                // An empty parameter array is passed on as null Parameters.
                StoreAction(new StoreActionInfo(aktion) { Parameters = parameter.Length == 0 ? null : parameter }, ersetzen);
            }

            protected override void OnFileEventChanged(object sender, FileEventArgs e) => Ablauf.Add(e.Reason.ToString());
        }

        /// <summary>Runs what is queued on this thread's dispatcher at background priority.</summary>
        private static void Abarbeiten()
        {
            var frame = new DispatcherFrame();
            // ApplicationIdle ranks below Background, so this stop item runs after all work queued
            // at background priority; PushFrame pumps messages until the item sets Continue to
            // false.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }

        [Fact]
        public void StoredActionsRunWhenTheViewBecomesActiveAndFileEventsArriveUntilDisposed()
        {
            using (var data = new TestData())
            {
                var modell = new Modell(data.Container);
                modell.Speichere(new Action(modell.Andere), false);
                modell.Speichere(new Action<string>(modell.Merke), false, "erst");
                modell.Speichere(new Action<string>(modell.Merke), true, "ersetzt");
                // Nothing runs while the view is inactive.
                Assert.Empty(modell.Ablauf);

                modell.IsActive = true;
                Abarbeiten();
                // The replacing store dropped the "erst" call, and "andere" still runs first.
                Assert.Equal(new[] { "andere", "ersetzt" }, modell.Ablauf);

                // The queue is empty after the run.
                modell.IsActive = false;
                modell.IsActive = true;
                Abarbeiten();
                Assert.Equal(2, modell.Ablauf.Count);

                data.Reopen();
                // A reopen raises these five reasons in this order, from writing and closing to
                // configuring, reading and opening.
                Assert.Equal(new[] { "DatenbankSchreiben", "BeforeClose", "DatenbankKonfigurieren", "DatenbankLesen", "AfterOpen" }, modell.Ablauf.Skip(2));

                bool fertig = false;
                // IsInit must already be true when InitComplete fires.
                modell.InitComplete += (s, e) => fertig = modell.IsInit;
                modell.DoAfterLoad();
                Assert.True(fertig);

                modell.Dispose();
                modell.Speichere(new Action(modell.Andere), false);
                modell.IsActive = false;
                modell.IsActive = true;
                data.Reopen();
                Abarbeiten();
                // After Dispose, neither the stored action nor the reopen's file events arrive, so
                // the count stays at 2 + 5 = 7 entries.
                Assert.Equal(7, modell.Ablauf.Count);
            }
        }
    }
}
