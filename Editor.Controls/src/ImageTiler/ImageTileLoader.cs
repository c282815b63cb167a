/*
 * Non-generic IList over a manual-imaging tile source, holding the primary-constructor parameter
 * in a readonly field. Each IList and ICollection member is implemented explicitly and either does
 * nothing or returns a fixed value: Count is 0, IndexOf returns -1, and enumeration yields
 * nothing. The one piece of working logic turns the tiles the source reports for a rectangle, up
 * to a count, into their indices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using Calretec.Controls;

namespace ImageTiler
{
    /// <summary>
    /// Provides data to be bound to <see cref="VirtualizingTilesControl"/>.
    /// </summary>
    /// <param name="tileSource">The <see cref="ITileSourceManualImaging"/> that is associated with this loader.</param>
    internal sealed partial class ImageTileLoader(ITileSourceManualImaging tileSource) : IList
    {
        #region Private Fields

        private readonly ITileSourceManualImaging _tileSource = tileSource;

        #endregion

        /// <summary>
        /// Returns the indices of the visible tiles until the area is filled.
        /// </summary>
        private IEnumerable<int> GetVisibleTileIndicesUntilFill(Rect rectangle, int count)
        {
            // This is an iterator, so the source is not queried until the caller enumerates, and
            // each tile is mapped to its index only when it is reached. The count argument goes
            // straight to the source.
            foreach (Tile tile in _tileSource.VisibleTilesUntilFill(rectangle, count))
            {
                yield return _tileSource.GetTileIndex(tile);
            }
        }

        #region IList pseudo members

        int IList.Add(Object value)
        {
            // Returns 0 without storing the value.
            return default(int);
        }

        void IList.Clear()
        {
        }

        bool IList.Contains(Object value)
        {
            return default(bool);
        }

        int IList.IndexOf(Object value)
        {
            // Returns -1, the IList value for "not found", so every lookup reports the value as
            // absent.
            return -1;
        }

        void IList.Insert(int index, object? value)
        {
        }

        bool IList.IsFixedSize
        {
            get { return default(bool); }
        }

        bool IList.IsReadOnly
        {
            get { return default(bool); }
        }

        void IList.Remove(Object value)
        {
        }

        void IList.RemoveAt(int index)
        {
        }

        int ICollection.Count
        {
            get
            {
                return 0;
            }
        }

        bool ICollection.IsSynchronized
        {
            get { return default(bool); }
        }

        object ICollection.SyncRoot
        {
            get { return default(object); }
        }

        void ICollection.CopyTo(Array dest, int index)
        {
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // Yields nothing, as Count reports zero.
            yield break;
        }

        #endregion
    }
}
