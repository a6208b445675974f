// Stand-in for the maker's application framework Rendazo.ApplicationModel (DispatcherManager of the view service),
// which cannot be had: posts actions on the dispatcher of the creating thread and aborts the pending ones on Clear.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace Rendazo.ApplicationModel.Contracts.WPF.ViewService
{
    public class DispatcherManager
    {
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
        private readonly List<DispatcherOperation> _operations = new List<DispatcherOperation>();

        /// <summary>Posts the action; a kept operation is aborted by <see cref="Clear"/> while still pending.</summary>
        public void BeginExecute(Action action, DispatcherPriority priority, bool keep)
        {
            Merken(_dispatcher.BeginInvoke(priority, action), keep);
        }

        public void BeginExecute(Action<object> action, object args, DispatcherPriority priority, bool keep)
        {
            Merken(_dispatcher.BeginInvoke(priority, action, args), keep);
        }

        public void Clear()
        {
            lock (_operations)
            {
                foreach (var operation in _operations.Where(o => o.Status == DispatcherOperationStatus.Pending))
                {
                    operation.Abort();
                }
                _operations.Clear();
            }
        }

        private void Merken(DispatcherOperation operation, bool keep)
        {
            if (!keep)
            {
                return;
            }
            lock (_operations)
            {
                _operations.RemoveAll(o => o.Status != DispatcherOperationStatus.Pending);
                _operations.Add(operation);
            }
        }
    }
}
