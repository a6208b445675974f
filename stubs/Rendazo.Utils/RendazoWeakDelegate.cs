// Stand-in for the maker's general library Rendazo.Utils (event delegate part), which cannot be had: keeps the
// subscribers of an event and gives their combined delegate. It holds them strongly; subscribers unsubscribe.
using System;

namespace Rendazo.Utils.Classes
{
    public class RendazoWeakDelegate<T> where T : class
    {
        private readonly object _sync = new object();
        private Delegate _target;

        public void Add(T handler)
        {
            lock (_sync)
            {
                _target = Delegate.Combine(_target, handler as Delegate);
            }
        }

        public void Remove(T handler)
        {
            lock (_sync)
            {
                _target = Delegate.Remove(_target, handler as Delegate);
            }
        }

        /// <summary>The combined delegate of the subscribers, or null.</summary>
        public T Target
        {
            get
            {
                lock (_sync)
                {
                    return _target as T;
                }
            }
        }
    }
}
