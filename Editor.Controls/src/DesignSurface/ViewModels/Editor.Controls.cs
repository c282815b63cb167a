/*
 * Provides two ways to walk a SceneElement tree and a string dictionary that tells listeners when
 * it changes. Each iterator class acts as both the sequence and its own enumerator, and uses an
 * integer state field to resume MoveNext where it last stopped. The first iterator yields the node
 * and then its direct Children by index. The second yields the node and all descendants
 * breadth-first, using a queue. ObservableDictionary wraps a Dictionary and raises PropertyChanged
 * with a null property name after any change made through its public members.
 */
using Microsoft.Xaml.Behaviors;
using Newtonsoft.Json;
using Calretec.Core.MVVM;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security;
using System.Collections;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace Calretec.DesignSurface.ViewModels
{
    public abstract partial class SceneElement : DisposableNotificationObject, IComparable
    {
        /// <summary>
        /// Yields the start node first, then each element of its Children list in index order. It
        /// is not recursive, so grandchildren are not visited.
        /// </summary>
        public sealed class ChildrenAndSelfIterator : IEnumerable, IEnumerable<SceneElement>, IEnumerator, IEnumerator<SceneElement>, IDisposable
        {
            private SceneElement _node;
            private SceneElement _current;
            /// <summary>
            /// State 0 means the node itself is next, 1 means the child phase is about to start,
            /// and 2 means a child was just returned. During a step the state is -1, and it stays
            /// -1 once the sequence ends.
            /// </summary>
            private Int32 _state;
            /// <summary>
            /// Children.Count is read once, when the child phase starts, and that value bounds the
            /// whole walk.
            /// </summary>
            private Int32 _count;
            private Int32 _index;

            SceneElement IEnumerator<SceneElement>.Current { get {return this._current; } }

            Object IEnumerator.Current { get {
                return this._current;
            } }

            public ChildrenAndSelfIterator(SceneElement node, Int32 state)
            {
                this._node = node;
                this._state = state;
            }

            /// <summary>
            /// Resets the state to 0 and returns this same instance, so two enumerations of one
            /// iterator object share and overwrite the same position.
            /// </summary>
            public IEnumerator<SceneElement> GetEnumerator()
            {
                this._state = 0;
                return this;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }

            void IDisposable.Dispose()
            {
            }

            /// <summary>
            /// With children X and Y, calls return the node (state 1), X (index 0, state 2), Y
            /// (index 1), and then false once index 2 equals count 2. Later calls fall through the
            /// switch with index still equal to count, so they keep returning false.
            /// </summary>
            Boolean IEnumerator.MoveNext()
            {
                switch (this._state) {
                case 0:
                    this._state = -1;
                    this._current = this._node;
                    this._state = 1;
                    return true;
                case 1:
                    this._state = -1;
                    this._count = this._node.Children.Count;
                    this._index = 0;
                    break;
                case 2:
                    this._state = -1;
                    this._index++;
                    break;
                }

                if (this._index < this._count) {
                    this._current = this._node.Children[this._index];
                    this._state = 2;
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Reset is not supported; calling GetEnumerator again restarts the walk from state 0.
            /// </summary>
            void IEnumerator.Reset()
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Visits the start node and every descendant level by level. An element's children are
        /// looked up through GetChildren only after that element has been returned.
        /// </summary>
        public sealed class DescendantsAndSelfIterator : IEnumerable, IEnumerable<SceneElement>, IEnumerator, IEnumerator<SceneElement>, IDisposable
        {
            private SceneElement _node;
            private SceneElement _current;
            private Int32 _state;
            /// <summary>
            /// The queue holds elements that have been found but not yet returned. It is created on
            /// the first MoveNext.
            /// </summary>
            private Queue<SceneElement> _queue;

            SceneElement IEnumerator<SceneElement>.Current { get {
                return this._current;
            } }

            Object IEnumerator.Current { get {
                return this._current;
            } }

            public DescendantsAndSelfIterator(SceneElement node, Int32 state)
            {
                this._node = node;
                this._state = state;
            }

            public IEnumerator<SceneElement> GetEnumerator()
            {
                this._state = 0;
                return this;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }

            void IDisposable.Dispose()
            {
            }

            /// <summary>
            /// For root A with children B and C, where B has child D: A is returned; the next call
            /// queues B and C and returns B; then D is queued and C is returned; C adds nothing, so
            /// D is returned; D adds nothing, the queue is empty, and the call returns false.
            /// </summary>
            Boolean IEnumerator.MoveNext()
            {
                switch (this._state) {
                case 0:
                    this._state = -1;
                    this._queue = new Queue<SceneElement>();
                    this._queue.Enqueue(this._node);
                    break;
                case 1:
                    this._state = -1;
                    // Expands the element returned by the previous call, appending its children
                    // behind any elements already waiting.
                    using (IEnumerator<SceneElement> enumerator = this._current.GetChildren().GetEnumerator()) {
                        while (enumerator.MoveNext()) {
                            var child = enumerator.Current;

                            this._queue.Enqueue(child);
                        }
                    }

                    break;
                }

                // When the queue is empty the state is left at -1, so every later call skips the
                // switch and returns false.
                var result = this._queue.Count > 0;
                if (result) {
                    this._current = this._queue.Dequeue();
                    this._state = 1;
                }

                return result;
            }

            void IEnumerator.Reset()
            {
                throw new NotSupportedException();
            }
        }
    }
}

namespace Calretec
{
    /// <summary>
    /// Keys and values may not be null on the indexer setter, Add or TryGetValue. Keys and Values
    /// return the inner dictionary's own collections rather than snapshots.
    /// </summary>
    public class ObservableDictionary : IEnumerable, IEnumerable<KeyValuePair<string, string>>, IDictionary<string, string>, ICollection<KeyValuePair<string, string>>, INotifyPropertyChanged
    {
        private Dictionary<string, string> _dictionary;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Count {
            get {
                return this._dictionary.Count;
            }
        }

        public string this[string key]
        {
            // Returns null for a missing key instead of throwing, so callers cannot tell a missing
            // key from a stored value unless they use ContainsKey.
            get {
                if (key == null)
                    throw new ArgumentNullException("key");
                string storedValue = null;
                this._dictionary.TryGetValue(key, out storedValue);
                return storedValue;
            }
            set {
                if (key == null)
                    throw new ArgumentNullException("key");
                if (value == null)
                    throw new ArgumentNullException("value");
                string storedValue = null;
                this._dictionary.TryGetValue(key, out storedValue);
                // Skips the write and the event only when the key exists and its value is an equal
                // string. A missing key leaves storedValue null, so the new entry is added and the
                // event is raised.
                if (storedValue != null && !(storedValue != value))
                    return;
                this._dictionary[key] = value;
                this.OnPropertyChanged();
            }
        }

        public bool IsReadOnly
        {
            get {
                return false;
            }
        }

        public ICollection<string> Keys
        {
            get {
                return this._dictionary.Keys;
            }
        }

        public ICollection<string> Values
        {
            get {
                return this._dictionary.Values;
            }
        }

        public ObservableDictionary()
        {

            this._dictionary = new Dictionary<string, string>();
        }

        /// <summary>
        /// The inner Dictionary.Add throws if the key already exists; in that case no event is
        /// raised.
        /// </summary>
        public void Add(string key, string val)
        {
            if (key == null || val == null)
                throw new ArgumentNullException(key == null ? "key" : "val");
            this._dictionary.Add(key, val);
            this.OnPropertyChanged();
        }

        public void Clear()
        {
            // Clearing an empty dictionary raises no event.
            if (this._dictionary.Count <= 0)
                return;
            this._dictionary.Clear();
            this.OnPropertyChanged();
        }

        public bool ContainsKey(string key)
        {

            return this._dictionary.ContainsKey(key);
        }

        /// <summary>
        /// The event is raised only when an entry was actually removed.
        /// </summary>
        public bool Remove(string key)
        {
            bool removed = this._dictionary.Remove(key);
            if (removed)
                this.OnPropertyChanged();

            return removed;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IDictionary<string, string>)this._dictionary).GetEnumerator();
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<string, string>>)this._dictionary).GetEnumerator();
        }

        public bool TryGetValue(string key, out string value)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            return this._dictionary.TryGetValue(key, out value);
        }

        /// <summary>
        /// The explicit ICollection Add and Remove below change the inner dictionary directly and
        /// raise no PropertyChanged.
        /// </summary>
        void ICollection<KeyValuePair<string, string>>.Add(KeyValuePair<string, string> item)
        {

            ((ICollection<KeyValuePair<string, string>>)this._dictionary).Add(item);
        }

        bool ICollection<KeyValuePair<string, string>>.Contains(KeyValuePair<string, string> item)
        {

            return ((ICollection<KeyValuePair<string, string>>)this._dictionary).Contains(item);
        }

        bool ICollection<KeyValuePair<string, string>>.Remove(KeyValuePair<string, string> item)
        {

            return ((ICollection<KeyValuePair<string, string>>)this._dictionary).Remove(item);
        }

        void ICollection<KeyValuePair<string, string>>.CopyTo(
          KeyValuePair<string, string>[] array,
          int arrayIndex)
        {
            if (array == null)
                throw new ArgumentNullException("array");
            // An arrayIndex equal to array.Length passes this check. The inner CopyTo then decides
            // whether there is room for all entries.
            if (arrayIndex < 0 || arrayIndex > array.Length)
                throw new ArgumentOutOfRangeException("Array out range.");
            ((ICollection<KeyValuePair<string, string>>)this._dictionary).CopyTo(array, arrayIndex);
        }

        private void OnPropertyChanged()
        {
            if (this.PropertyChanged == null)
                return;
            // A null property name tells WPF bindings that every property of the object may have
            // changed, which makes bound indexer paths read their values again.
            this.PropertyChanged(this, new PropertyChangedEventArgs(null));
        }
    }
}
