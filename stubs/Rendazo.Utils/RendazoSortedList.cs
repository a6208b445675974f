// Stand-in for the maker's general library Rendazo.Utils (sorted list part), which cannot be had: a list kept
// sorted by a comparer; every lookup goes through the comparer.
using System.Collections;
using System.Collections.Generic;
using Rendazo.Utils.Interfaces;

namespace Rendazo.Utils.Interfaces
{
    public interface IRendazoSortedList<T> : IEnumerable<T>
    {
        int Count { get; }

        T this[int index] { get; }

        /// <summary>The index of the item, or the bitwise complement of its insertion point.</summary>
        int IndexOf(T item);

        int Add(T item);

        bool Remove(T item);

        bool Contains(T item);

        void Clear();
    }
}

namespace Rendazo.Utils.Classes
{
    public enum Duplicates
    {
        None
    }

    public class RendazoSortedList<T> : IRendazoSortedList<T>
    {
        private readonly List<T> _items = new List<T>();
        private readonly IComparer<T> _comparer;

        public RendazoSortedList(Duplicates duplicates, IComparer<T> comparer)
        {
            _comparer = comparer ?? Comparer<T>.Default;
        }

        public int Count => _items.Count;

        public T this[int index] => _items[index];

        public int IndexOf(T item)
        {
            return _items.BinarySearch(item, _comparer);
        }

        /// <summary>Inserts the item at its sorted place and returns that index; an equal item (Duplicates.None)
        /// is not inserted again and its index is returned.</summary>
        public int Add(T item)
        {
            var idx = IndexOf(item);
            if (idx >= 0)
            {
                return idx;
            }
            idx = ~idx;
            _items.Insert(idx, item);
            return idx;
        }

        public bool Remove(T item)
        {
            var idx = IndexOf(item);
            if (idx < 0)
            {
                return false;
            }
            _items.RemoveAt(idx);
            return true;
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        public void Clear()
        {
            _items.Clear();
        }

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
