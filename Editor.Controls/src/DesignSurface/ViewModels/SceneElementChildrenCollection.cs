/*
 * Presents a parent element's children as a live list without storing any elements: counts,
 * indexes and membership come from the parent's document node children, and entries are resolved
 * to elements through the view model on each read. Each mutation calls the parent's removing or
 * adding hook, changes the document node list, calls the matching removed or added hook, then
 * raises a Count property change (not for a replace) and a collection change event. While either
 * event is being raised a flag is set and any mutation throws, so handlers can read the collection
 * but not change it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Calretec.Collections.Specialized;
using Calretec.DesignSurface.Models;

namespace Calretec.DesignSurface.ViewModels
{
    public class SceneElementChildrenCollection : ISceneElementChildrenCollection
    {
        /// <summary>
        /// True only while PropertyChanged or CollectionChanged handlers run; CheckReentrancy
        /// throws while it is set.
        /// </summary>
        bool reentrant;
        SceneElement parent;
        public SceneElementChildrenCollection(SceneElement parent)
        {
            this.parent = parent;
        }
        void CheckReentrancy()
        {
            if (this.reentrant)
                throw new InvalidOperationException(/*$>*/"2aa9b07e211bb749b34ace728b2048aa"/*<$*/);
        }
        public SceneElement ParentSceneNode
        {
            get
            {
                return this.parent;
            }
        }
        public DocumentNode ParentDocumentNode
        {
            get
            {
                return this.ParentSceneNode.DocumentNode;
            }
        }

        #region IList<SceneElementNode>
        /// <summary>
        /// Matches by document node, giving -1 when the item's node is not a child of this parent.
        /// </summary>
        public int IndexOf(SceneElement item)
        {
            return this.ParentDocumentNode.Children.IndexOf(item.DocumentNode);
        }
        public void Insert(int index, SceneElement item)
        {
            this.InsertItem(index, item);
        }
        public void RemoveAt(int index)
        {
            this.RemoveItem(index);
        }
        /// <summary>
        /// Each read resolves the node through GetSceneElement, which may create and initialize an
        /// element for a node that has none for this view model.
        /// </summary>
        public SceneElement this[int index]
        {
            get
            {
                return this.ParentSceneNode.ViewModel.GetSceneElement(this.ParentDocumentNode.Children[index]);
            }
            set
            {
                this.SetItem(index, value);
            }
        }

        #endregion

        #region ICollection<SceneElementNode>
        /// <summary>
        /// Appends by inserting at the current Count, so the usual insert hooks and Add event fire.
        /// </summary>
        public void Add(SceneElement item)
        {
            this.InsertItem(this.Count, item);
        }
        public void Clear()
        {
            this.ClearItems();
        }
        public bool Contains(SceneElement item)
        {
            return this.ParentDocumentNode.Children.Contains(item.DocumentNode);
        }
        /// <summary>
        /// Writes Count entries starting at arrayIndex, e.g. with 3 children and arrayIndex 2 it
        /// fills array slots 2, 3 and 4, so the array needs that room.
        /// </summary>
        public void CopyTo(SceneElement[] array, int arrayIndex)
        {
            for (int i = 0; i < this.Count; i++)
            {
                array[arrayIndex + i] = this[i];
            }
        }
        public int Count
        {
            get
            {
                return this.ParentDocumentNode.Children.Count;
            }
        }
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// An item that is not a child returns false with no hooks or events.
        /// </summary>
        public bool Remove(SceneElement item)
        {
            int index = this.IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            this.RemoveItem(index);
            return true;
        }
        #endregion

        #region IEnumerable
        public IEnumerator<SceneElement> GetEnumerator()
        {
            return new NonNullItemEnumerator<SceneElement>(this);
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion
        #region IEnumerator

        /// <summary>
        /// Reads the list by index on every step and takes no snapshot, so changes made during
        /// enumeration change what it yields.
        /// </summary>
        private sealed class NonNullItemEnumerator<T> : IEnumerator<T>, IEnumerator, IDisposable
        {
            IList<T> list;
            int index;
            public NonNullItemEnumerator(IList<T> list)
            {
                this.index = -1;
                this.list = list;
            }
            public void Dispose()
            {
            }
            /// <summary>
            /// Example: for entries [A, null, B], the first call stops at index 0 and yields A, the
            /// second skips the null at 1 and stops at B at 2, and the third reaches 3 and returns
            /// false.
            /// </summary>
            public bool MoveNext()
            {
                this.index++;
                while ((this.index < this.list.Count) && (this.list[this.index] == null))
                {
                    this.index++;
                }
                return this.index < this.list.Count;
            }
            public void Reset()
            {
                this.index = -1;
            }
            public T Current
            {
                get
                {
                    return this.list[this.index];
                }
            }
            object IEnumerator.Current
            {
                get
                {
                    return this.Current;
                }
            }
        }

        #endregion


        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region INotifyCollectionChanged
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        #endregion

        #region List<> methods
        /// <summary>
        /// Children are copied first because clearing the document list would leave nothing to
        /// enumerate. All removing hooks run before the single Clear and all removed hooks after
        /// it, and one Reset event replaces per-item Remove events.
        /// </summary>
        protected void ClearItems()
        {
            this.CheckReentrancy();
            List<SceneElement> removed = new List<SceneElement>();
            foreach (SceneElement child in this)
            {
                removed.Add(child);
            }
            foreach (SceneElement child in removed)
            {
                this.ParentSceneNode.OnChildRemoving(child);
            }
            this.ParentDocumentNode.Children.Clear();
            foreach (SceneElement child in removed)
            {
                this.ParentSceneNode.OnChildRemoved(child);
            }
            this.OnPropertyChanged("Count");
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        /// <summary>
        /// The adding hook runs before the node is inserted, so the view model sees the list as it
        /// was. The Add event carries the item and its index.
        /// </summary>
        protected void InsertItem(int index, SceneElement item)
        {
            this.CheckReentrancy();
            this.ParentSceneNode.OnChildAdding(item);
            this.ParentDocumentNode.Children.Insert(index, item.DocumentNode);
            this.ParentSceneNode.OnChildAdded(item);
            this.OnPropertyChanged("Count");
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }
        /// <summary>
        /// The item is resolved before its node is removed, because afterwards the index no longer
        /// leads to it and the Remove event needs both.
        /// </summary>
        protected void RemoveItem(int index)
        {
            this.CheckReentrancy();
            SceneElement item = this[index];

            this.ParentSceneNode.OnChildRemoving(item);
            this.ParentDocumentNode.Children.Remove(item.DocumentNode);
            this.ParentSceneNode.OnChildRemoved(item);

            this.OnPropertyChanged("Count");
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }
        /// <summary>
        /// Count is unchanged by a replace, so only the Replace event is raised, carrying the new
        /// item, the old item and the shared index.
        /// </summary>
        protected void SetItem(int index, SceneElement item)
        {
            this.CheckReentrancy();

            //RemoveItem and InsertItem are not called here so that
            //only one collection event is raised for this operation

            SceneElement oldElement = this[index];
            this.ParentSceneNode.OnChildRemoving(oldElement);
            this.ParentDocumentNode.Children.Remove(oldElement.DocumentNode);
            this.ParentSceneNode.OnChildRemoved(oldElement); 

            this.ParentSceneNode.OnChildAdding(item);
            this.ParentDocumentNode.Children.Insert(index, item.DocumentNode);
            this.ParentSceneNode.OnChildAdded(item);


            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldElement, index));
        }
        #endregion

        #region Event decls
        /// <summary>
        /// The finally block clears the flag even when a handler throws; otherwise every later
        /// mutation would throw.
        /// </summary>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (this.CollectionChanged != null)
            {
                this.reentrant = true;
                try
                {
                    this.CollectionChanged(this, e);
                }
                finally
                {
                    this.reentrant = false;
                }
            }
        }
        /// <summary>
        /// Guarded the same way as collection events, so property change handlers also cannot
        /// mutate the collection.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
            {
                this.reentrant = true;
                try
                {
                    this.PropertyChanged(this, e);
                }
                finally
                {
                    this.reentrant = false;
                }
            }
        }
        private void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
