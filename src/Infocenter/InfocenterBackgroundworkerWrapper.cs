/*
 * Runs an infocenter query on a BackgroundWorker thread and ignores new requests while one is
 * running. QueryAsync packs its arguments for OnWorkerDoWork, which raises IsBusyChanged, calls
 * Query with a cancellation callback and hands the NewOne value to OnWorkerCompleted.
 * OnWorkerCompleted logs errors or shows a status bar message, then raises IsBusyChanged again.
 */
using System;
using System.ComponentModel;
using Rendazo.UI.Controls;
using Rendazo.Utils.Classes;

namespace Rendazo.DalraNex.Services.Infocenter
{
    public class InfocenterBackgroundworkerWrapper : IDisposable
    {
        private readonly IInfocenterManager _infocenterManager;
        private BackgroundWorker _worker;

        public bool IsBusy => _worker.IsBusy;
        public event EventHandler<EventArgs> IsBusyChanged; 

        public InfocenterBackgroundworkerWrapper(IInfocenterManager infocenterManager)
        {
            _infocenterManager = infocenterManager;
            _worker = new BackgroundWorker
            {
                WorkerSupportsCancellation = true
            };
            _worker.DoWork += OnWorkerDoWork;
            _worker.RunWorkerCompleted += OnWorkerCompleted;
        }

        /// <summary>
        /// Bundles both query arguments, since RunWorkerAsync takes a single object.
        /// </summary>
        private class BgwArgs
        {
            public bool QueryAll { get; set; }
            public string TestFile { get; set; }
        } 

        public void QueryAsync(bool queryAll, string testFile)
        {
            // A request made during a running query is dropped, not queued; RunWorkerAsync would
            // throw on a busy worker.
            if (_worker.IsBusy)
                return;

            _worker.RunWorkerAsync(new BgwArgs
            {
                QueryAll = queryAll,
                TestFile = testFile
            });
        }

        private void OnWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            BgwArgs bgwArgs = e.Argument as BgwArgs;
            if (bgwArgs == null)
                return;

            BackgroundWorker worker = sender as BackgroundWorker;
            if (worker == null)
                return;

            // Raised on the worker thread, so handlers that touch UI must marshal.
            IsBusyChanged?.Invoke(this, new EventArgs());
            // Query calls this callback; once CancelAsync has been requested, it throws
            // OperationCanceledException to leave Query early.
            var result = _infocenterManager.Query(bgwArgs.QueryAll, bgwArgs.TestFile, true, null, () =>
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    throw new OperationCanceledException();
                }
            });
            e.Result = result.NewOne;
        }

        private void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Cancelled)
                    return;
                if (e.Error != null)
                {
                    DefaultLogging.Log(e.Error ?? (Exception)e.Result);
                    return;
                }
                // Result is read only after the Cancelled and Error checks, because reading it on
                // a failed or cancelled run throws. For example, a Result of 3 shows the message
                // and 0 shows nothing.
                if ((int)e.Result > 0)
                    StatusbarProvider.ShowMessage(HistoryMessageType.Information, null,
                        "Informationscenter: Es wurden neue Nachrichten abgerufen.");
            }
            catch (Exception ex)
            {
                DefaultLogging.Log(ex);
            }
            finally
            {
                // Runs on every path through this handler, so listeners see the busy state end.
                IsBusyChanged?.Invoke(this, new EventArgs());
            }
        }

        ~InfocenterBackgroundworkerWrapper()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the object
        /// </summary>
        /// <param name="disposing">
        /// true, if the object is being disposed
        /// false, if the object is being finalized
        /// </param>
        private void Dispose(bool disposing)
        {
            // The null check makes repeated calls harmless. Afterwards, IsBusy and QueryAsync must
            // not be used, since they read _worker.
            if (disposing && (_worker != null))
            {
                if (_worker.IsBusy)
                {
                    // This only requests cancellation and does not wait; the running query stops
                    // the next time it calls the callback.
                    _worker.CancelAsync();
                }
                _worker.Dispose();
                _worker = null;
            }
        }
    }
}
