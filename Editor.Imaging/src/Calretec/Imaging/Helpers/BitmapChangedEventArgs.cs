/*
 * Routed event data for a bitmap change: the dirty rectangles and their combined rectangle, set
 * once by the internal constructor and exposed read-only, with the list stored as passed.
 */
using System.Collections.Generic;
using System.Windows;

namespace Calretec.Imaging.Helpers {
	public class BitmapChangedEventArgs : RoutedEventArgs
	{
		private Int32Rect _combinedDirtyRect;
		private IList<Int32Rect> _dirtyRects;
		internal BitmapChangedEventArgs(IList<Int32Rect> dirtyRects, Int32Rect combinedDirtyRect)
		{
			this.CombinedDirtyRect = combinedDirtyRect;
			this.DirtyRects = dirtyRects;
		}

		public Int32Rect CombinedDirtyRect { get => this._combinedDirtyRect; private set => this._combinedDirtyRect = value; }
		public IList<Int32Rect> DirtyRects { get => this._dirtyRects; private set => this._dirtyRects = value; }
	}
}
