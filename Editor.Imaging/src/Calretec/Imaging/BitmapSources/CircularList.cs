/*
 * Wraps a List<T> and exposes it through both the generic and non-generic list interfaces, each
 * member forwarding to the inner list. Reading through the indexer wraps the index by one length,
 * so index -1 reads the last item and index Count reads the first. The non-generic members cast
 * their object argument to T, so an object of the wrong type throws InvalidCastException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Calretec.Imaging.BitmapSources
{
    public class CircularList<T> : IList<T>, IList
    {
        private List<T> _list;

        public CircularList()
        {
            _list = new List<T>();
        }
        public CircularList(IEnumerable<T> items)
        {
            _list = new List<T>(items);
        }
        public CircularList(int capacity)
        {
            _list = new List<T>(capacity);
        }

        public int IndexOf(T item)
        {
            return _list.IndexOf(item);
        }
        public void Insert(int index, T item)
        {
            _list.Insert(index, item);
        }
        public void RemoveAt(int index)
        {
            _list.RemoveAt(index);
        }

        /// <summary>
        /// Example with Count 5: index -2 reads item 3 and index 6 reads item 1. Index -6 becomes
        /// -1 and index 10 becomes 5, so the inner list still throws for them.
        /// </summary>
        public T this[int index]
        {
            get
            {
                if (index < 0)
                {
                    index += Count;
                }
                if (index >= Count)
                {
                    index -= Count;
                }
                return _list[index];
            }
            // Writes use the index as given and rely on the inner list's range checks.
            set
            {
                _list[index] = value;
            }
        }
        public void Add(T item)
        {
            _list.Add(item);
        }
        public void Clear()
        {
            _list.Clear();
        }
        public bool Contains(T item)
        {
            return _list.Contains(item);
        }
        public void CopyTo(T[] array, int arrayIndex)
        {
            _list.CopyTo(array, arrayIndex);
        }
        public int Count
        {
            get { return _list.Count; }
        }
        public bool IsReadOnly
        {
            get { return false; }
        }
        public bool Remove(T item)
        {
            return _list.Remove(item);
        }
        public IEnumerator<T> GetEnumerator()
        {
            return _list.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        /// <summary>
        /// Returns the position of the appended item, which is the last index after the add.
        /// </summary>
        int IList.Add(object obj)
        {
            Add((T)obj);
            return Count - 1;
        }
        bool IList.Contains(object obj)
        {
            return Contains((T)obj);
        }
        int IList.IndexOf(object obj)
        {
            return IndexOf((T)obj);
        }
        void IList.Insert(int index, object obj)
        {
            Insert(index, (T)obj);
        }
        bool IList.IsFixedSize
        {
            get { return false; }
        }
        void IList.Remove(object obj)
        {
            Remove((T)obj);
        }
        object IList.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this[index] = (T)value;
            }
        }
        /// <summary>
        /// Copies element by element with SetValue, so any array whose element type accepts T can
        /// receive the items, starting at arrayIndex.
        /// </summary>
        void ICollection.CopyTo(Array dest, int arrayIndex)
        {
            for (int i = 0; i < Count; i++)
            {
                dest.SetValue(this[i], arrayIndex++);
            }
        }
        bool ICollection.IsSynchronized
        {
            get { return false; }
        }
        /// <summary>
        /// Returns the list itself as the lock object; IsSynchronized is false, so callers must
        /// lock on it themselves.
        /// </summary>
        object ICollection.SyncRoot
        {
            get { return this; }
        }
    }
}
