// Stand-in for the maker's general library Rendazo.Utils (RendazoWeakDelegate), which cannot be had: an event
// store that holds its subscribers weakly.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Rendazo.Utils.Classes
{
    /// <summary>
    /// Holds delegates of type <typeparamref name="T"/> by a weak reference to their targets (static handlers
    /// strongly), so a subscriber can be collected without unsubscribing.
    /// </summary>
    public class RendazoWeakDelegate<T> where T : class
    {
        private readonly List<Tuple<WeakReference, MethodInfo>> _handlers = new List<Tuple<WeakReference, MethodInfo>>();

        public void Add(T handler)
        {
            if (!(handler is Delegate d))
            {
                return;
            }
            lock (_handlers)
            {
                foreach (var single in d.GetInvocationList())
                {
                    _handlers.Add(Tuple.Create(single.Target == null ? null : new WeakReference(single.Target), single.Method));
                }
            }
        }

        public void Remove(T handler)
        {
            if (!(handler is Delegate d))
            {
                return;
            }
            lock (_handlers)
            {
                foreach (var single in d.GetInvocationList())
                {
                    var index = _handlers.FindLastIndex(h => h.Item2 == single.Method && ReferenceEquals(h.Item1?.Target, single.Target));
                    if (index >= 0)
                    {
                        _handlers.RemoveAt(index);
                    }
                }
            }
        }

        /// <summary>The combined delegate of the handlers still alive, or null when there is none.</summary>
        public T Target
        {
            get
            {
                lock (_handlers)
                {
                    _handlers.RemoveAll(h => h.Item1 != null && !h.Item1.IsAlive);
                    var delegates = _handlers
                        .Select(h => h.Item1 == null
                            ? Delegate.CreateDelegate(typeof(T), h.Item2)
                            : h.Item1.Target is object target ? Delegate.CreateDelegate(typeof(T), target, h.Item2) : null)
                        .Where(x => x != null)
                        .ToArray();
                    return Delegate.Combine(delegates) as T;
                }
            }
        }
    }
}
