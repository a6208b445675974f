// Stand-in for the maker's general library Rendazo.Utils (notification buffer part), which cannot be had:
// collects notifications and hands them on together once no new one came for a short quiet time.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Rendazo.Utils.Classes
{
    public class NotificationBuffer<T> : IDisposable
    {
        private readonly EventHandler<IEnumerable<T>> _handler;
        private readonly List<T> _notifications = new List<T>();
        private readonly Timer _timer;
        private bool _disposed;

        public NotificationBuffer(EventHandler<IEnumerable<T>> handler)
        {
            _handler = handler;
            _timer = new Timer(OnTimer, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>The quiet time after the last notification before the handler is called.</summary>
        public TimeSpan Delay { get; set; } = TimeSpan.FromMilliseconds(200);

        public void AddNotification(T notification)
        {
            lock (_notifications)
            {
                if (_disposed)
                {
                    return;
                }
                _notifications.Add(notification);
                _timer.Change(Delay, Timeout.InfiniteTimeSpan);
            }
        }

        private void OnTimer(object state)
        {
            List<T> collected;
            lock (_notifications)
            {
                if (_disposed || _notifications.Count == 0)
                {
                    return;
                }
                collected = new List<T>(_notifications);
                _notifications.Clear();
            }
            _handler?.Invoke(this, collected);
        }

        public void Dispose()
        {
            lock (_notifications)
            {
                _disposed = true;
                _notifications.Clear();
                _timer.Dispose();
            }
        }
    }
}
