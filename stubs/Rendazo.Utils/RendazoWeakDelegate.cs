// Stand-in for the maker's general library Rendazo.Utils (weak event delegate part), which cannot be had: keeps the
// subscribers of an event by a weak reference to their targets (static ones strongly) and gives the combined
// delegate of those still alive.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Rendazo.Utils.Classes
{
    public class RendazoWeakDelegate<T> where T : class
    {
        private class Eintrag
        {
            public WeakReference Ziel;
            public MethodInfo Methode;
        }

        private readonly List<Eintrag> _eintraege = new List<Eintrag>();

        public void Add(T handler)
        {
            if (!(handler is Delegate d))
            {
                return;
            }
            lock (_eintraege)
            {
                foreach (var einzeln in d.GetInvocationList())
                {
                    _eintraege.Add(new Eintrag { Ziel = einzeln.Target == null ? null : new WeakReference(einzeln.Target), Methode = einzeln.Method });
                }
            }
        }

        public void Remove(T handler)
        {
            if (!(handler is Delegate d))
            {
                return;
            }
            lock (_eintraege)
            {
                foreach (var einzeln in d.GetInvocationList())
                {
                    var idx = _eintraege.FindLastIndex(e => e.Methode == einzeln.Method && ReferenceEquals(e.Ziel?.Target, einzeln.Target));
                    if (idx >= 0)
                    {
                        _eintraege.RemoveAt(idx);
                    }
                }
            }
        }

        /// <summary>The combined delegate of the subscribers still alive, or null when there are none.</summary>
        public T Target
        {
            get
            {
                var delegates = new List<Delegate>();
                lock (_eintraege)
                {
                    for (var i = _eintraege.Count - 1; i >= 0; i--)
                    {
                        var eintrag = _eintraege[i];
                        if (eintrag.Ziel == null)
                        {
                            delegates.Insert(0, Delegate.CreateDelegate(typeof(T), eintrag.Methode));
                            continue;
                        }
                        var ziel = eintrag.Ziel.Target;
                        if (ziel == null)
                        {
                            _eintraege.RemoveAt(i);
                            continue;
                        }
                        delegates.Insert(0, Delegate.CreateDelegate(typeof(T), ziel, eintrag.Methode));
                    }
                }
                return (T)(object)Delegate.Combine(delegates.ToArray());
            }
        }
    }
}
