using System;
using System.Collections.Generic;

namespace Calretec.DesignSurface.Models
{
    /// <summary>
    /// Represents a collection of child nodes of one <see cref="DocumentNode"/>.
    /// </summary>
    public class DocumentNodeChildrenCollection : IList<DocumentNode>, System.Collections.ICollection, System.Collections.IList
    {
        /// <summary>
        /// The parent node.
        /// </summary>
        private DocumentNode parentNode;

        /// <summary>
        /// The list of children nodes.
        /// </summary>
        private IList<DocumentNode> childNodes;

        /// <summary>
        /// Creates a new instance of <see cref="DocumentNodeChildrenCollection"/>.
        /// </summary>
        /// <param name="parentNode">The parent node that will host this collection.</param>
        public DocumentNodeChildrenCollection(DocumentNode parentNode)
        {
            this.parentNode = parentNode;
            childNodes = new List<DocumentNode>();
        }

        #region list interface

        #region IList Members

        /// <summary>
        /// Gets the index of the given node.
        /// </summary>
        /// <param name="item">The node to find.</param>
        /// <returns>The index of the node.</returns>
        public int IndexOf(DocumentNode item)
        {
            return childNodes.IndexOf(item);
        }

        /// <summary>
        /// Inserts a node in the collection.
        /// </summary>
        /// <param name="index">The index of the node to insert.</param>
        /// <param name="item">The node to insert.</param>
        public void Insert(int index, DocumentNode item)
        {
            // The adding hook runs before the list changes, so a hook that throws leaves the list
            // as it was.
            parentNode.OnAddingChild(item);
            // The index may equal Count, which appends. Any index below zero or above Count makes
            // List throw.
            childNodes.Insert(index, item);
            parentNode.OnAddedChild(item);
        }

        /// <summary>
        /// Removes a node from the collection.
        /// </summary>
        /// <param name="index">The index of the node to remove.</param>
        public void RemoveAt(int index)
        {
            // Reading the node first makes an out-of-range index throw before any hook runs.
            DocumentNode removedNode = this[index];
            parentNode.OnRemovingChild(removedNode);
            childNodes.RemoveAt(index);
            parentNode.OnRemovedChild(removedNode);
        }

        /// <summary>
        /// Gets the node at the specified index.
        /// </summary>
        /// <param name="index">The index of the node.</param>
        /// <returns>The node at the specified index.</returns>
        public DocumentNode this[int index]
        {
            get { return childNodes[index]; }
            set {
                // Both "before" hooks run, then the slot is swapped, then both "after" hooks run.
                // If value is the node already at index, its link is cleared and then set back, so
                // it ends up linked to this parent.
                DocumentNode oldNode = this[index];
                parentNode.OnRemovingChild(oldNode);
                parentNode.OnAddingChild(value);
                childNodes[index] = value;
                parentNode.OnRemovedChild(oldNode);
                parentNode.OnAddedChild(value);
            }
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// Adds a node to the collection.
        /// </summary>
        /// <param name="item">The node to add.</param>
        public void Add(DocumentNode item)
        {
            parentNode.OnAddingChild(item);
            childNodes.Add(item);
            parentNode.OnAddedChild(item);
        }

        /// <summary>
        /// Clears the collection.
        /// </summary>
        public void Clear()
        {
            // We have to get a copy of the list, since we iterate through it,
            // and the following operations will cause errors.
            List<DocumentNode> nodes = new List<DocumentNode>(childNodes);

            // We use our own functions to remove individual nodes,
            // so that appropriate call and events chain is involved whereever nodes are removed.
            foreach (DocumentNode node in nodes) {
                parentNode.OnRemovingChild(node);
            }

            // Between the two loops every node still in the copy already has a null ParentNode.
            // OnRemovedChild overrides then see an empty list. On an empty collection no hooks
            // run.
            childNodes.Clear();

            foreach (DocumentNode node in nodes) {
                parentNode.OnRemovedChild(node);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the specified node
        /// is contained in the collectiomn.
        /// </summary>
        /// <param name="item">The node to find.</param>
        /// <returns>True if it was found, otherwise false.</returns>
        public bool Contains(DocumentNode item)
        {
            return childNodes.Contains(item);
        }

        /// <summary>
        /// Copies the list of nodes into the specified array.
        /// </summary>
        /// <param name="array">The target array.</param>
        /// <param name="arrayIndex">The offset at which to starts copying the list to the array.</param>
        public void CopyTo(DocumentNode[] array, int arrayIndex)
        {
            childNodes.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets the amount of nodes in the collection.
        /// </summary>
        public int Count
        {
            get { return childNodes.Count; }
        }

        /// <summary>
        /// Gets a value indicating that this implementation
        /// does not support readonly access.
        /// </summary>
        public virtual bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Removes a node from the collection.
        /// </summary>
        /// <param name="item">The node to remove.</param>
        /// <returns>True if it was removed, otherwise false.</returns>
        public bool Remove(DocumentNode item)
        {
            // A node that is not a child returns false without any hook running, so its ParentNode
            // is left as it was.
            if (!childNodes.Contains(item)) {
                return false;
            }

            parentNode.OnRemovingChild(item);
            // If the same node is in the list twice, only its first occurrence is removed, and
            // each hook still runs once.
            bool removeSucceeded = childNodes.Remove(item) ? true : false;
            parentNode.OnRemovedChild(item);
            return removeSucceeded ? true : false;
        }

        /// <summary>
        /// Gets an enumerator on the list of nodes.
        /// </summary>
        /// <returns>An enumerator.</returns>
        public IEnumerator<DocumentNode> GetEnumerator()
        {
            return childNodes.GetEnumerator();
        }

        /// <summary>
        /// Gets an enumerator on the list of nodes.
        /// </summary>
        /// <returns>An enumerator.</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return childNodes.GetEnumerator();
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// Copies the list of nodes into the specified array.
        /// </summary>
        /// <param name="array">The target array.</param>
        /// <param name="index">The offset at which to starts copying the list to the array.</param>
        public void CopyTo(Array array, int index)
        {
            for (int i = 0; i < Count; i++) {
                // SetValue copies element by element, so an array of any element type that accepts
                // DocumentNode works, for example object[].
                array.SetValue(this[i], index + i);
            }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            // The collection itself serves as the lock object. IsSynchronized is false because no
            // locking is done here.
            get { return this; }
        }

        #endregion

        #region IList Members

        public int Add(object value)
        {
            int countBefore = Count;
            Add((DocumentNode)value);
            // The count before the add is the new item's index. For example, with three children
            // this returns 3.
            return countBefore;
        }

        public bool Contains(object value)
        {
            // A value that is not a DocumentNode is not contained.
            return value is DocumentNode node && Contains(node);
        }

        public int IndexOf(object value)
        {
            return IndexOf((DocumentNode)value);
        }

        public void Insert(int index, object value)
        {
            Insert(index, (DocumentNode)value);
        }

        public bool IsFixedSize
        {
            get { return false; }
        }

        public void Remove(object value)
        {
            Remove((DocumentNode)value);
        }

        object System.Collections.IList.this[int index]
        {
            get { return this[index]; }
            // Goes through the typed indexer, so replacing a child by position runs the same hook
            // sequence.
            set { this[index] = (DocumentNode)value; }
        }

        #endregion


        #endregion
    }
}
