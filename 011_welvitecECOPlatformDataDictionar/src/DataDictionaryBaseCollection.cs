using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace welvitec.ECOPlatform.DataDictionary
{
    /// <summary>
    /// A list behind the inherited reader/writer lock. Changes run under the write lock, reads and
    /// enumeration under the read lock.
    /// </summary>
    public class DataDictionaryBaseCollection<T> : JsonDeserializableCollection<T>, IEnumerable<T>
    {
        private readonly List<T> _list;

        public DataDictionaryBaseCollection() : this(null)
        {
        }

        /// <summary>
        /// A null collection gives an empty list; otherwise the items are copied.
        /// </summary>
        public DataDictionaryBaseCollection(IEnumerable<T> collection)
        {
            _list = collection == null ? new List<T>() : new List<T>(collection);
        }

        protected override void AddToCollection(T item)
        {
            ExecWrite(() => _list.Add(item));
        }

        internal virtual void AddRange(IEnumerable<T> collection)
        {
            ExecWrite(() => _list.AddRange(collection));
        }

        internal virtual bool Remove(T item)
        {
            return ExecWrite(() => _list.Remove(item));
        }

        /// <summary>
        /// The new items are read before the list is cleared, so a collection built from this one can be given.
        /// </summary>
        internal virtual void Replace(IEnumerable<T> newCollection)
        {
            ExecWrite(() =>
            {
                T[] items = newCollection.ToArray();
                _list.Clear();
                _list.AddRange(items);
            });
        }

        internal virtual void Clear()
        {
            ExecWrite(() => _list.Clear());
        }

        internal virtual void Sort()
        {
            ExecWrite(() => _list.Sort());
        }

        public int Count
        {
            get { return ExecRead(() => _list.Count); }
        }

        public T this[int index]
        {
            get { return ExecRead(() => _list[index]); }
        }

        /// <summary>
        /// The index of the first item that matches, or null when none does.
        /// </summary>
        internal int? FindIndex(Predicate<T> match)
        {
            int index = ExecRead(() => _list.FindIndex(match));
            return index < 0 ? (int?)null : index;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return new DataDictionaryBaseEnumerator<T>(_list.GetEnumerator(), this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Disposes the items that are disposable; an item shared with another collection ignores
        /// the second Dispose. The finalizer leaves them alone: another collection may hold them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (T item in _list)
                {
                    var disposable = item as IDisposable;
                    if (disposable != null)
                        disposable.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }
}
