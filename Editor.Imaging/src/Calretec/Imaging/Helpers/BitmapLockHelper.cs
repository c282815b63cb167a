/*
 * Batches change notifications for a bitmap. Callers bracket edits with Lock and Unlock and report
 * each touched area through AddDirtyRect. When the outermost Unlock brings the nesting count back
 * to zero, Changed fires once with every recorded rectangle and their union, and then both are
 * reset. Locks nest, so inner Lock/Unlock pairs only move the counter.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using Calretec.Imaging.BitmapSources;

namespace Calretec.Imaging.Helpers
{
	public class BitmapLockHelper
	{
		/// <summary>
		/// Nesting depth. Each Unlock must follow a matching Lock, because an unsigned decrement
		/// below zero wraps to a large value instead of reaching zero.
		/// </summary>
		private uint m_lockCount;
		private List<Int32Rect> m_dirtyRects = new List<Int32Rect>();
		private Int32Rect m_combinedDirtyRect = Int32Rect.Empty;
		private BitmapChangedEventHandler m_changed;
		
		public event BitmapChangedEventHandler Changed
		{
			// Adds the handler without a lock. Combine builds a new delegate, and CompareExchange
			// installs it only if the field still holds the value that was read; otherwise the
			// loop retries with the newer value. The remove accessor works the same way with
			// Remove.
			add {
				BitmapChangedEventHandler originalHandler, currentHandler;
				currentHandler = this.m_changed;
				do {
					originalHandler = currentHandler;
					BitmapChangedEventHandler newHandler = (BitmapChangedEventHandler)Delegate.Combine(originalHandler, value);
					currentHandler = System.Threading.Interlocked.CompareExchange(ref this.m_changed, newHandler, originalHandler);
				} while (originalHandler != currentHandler);
			}
			remove {
				BitmapChangedEventHandler originalHandler, currentHandler;
				currentHandler = this.m_changed;
				do {
					originalHandler = currentHandler;
					BitmapChangedEventHandler newHandler = (BitmapChangedEventHandler)Delegate.Remove(originalHandler, value);
					currentHandler = System.Threading.Interlocked.CompareExchange(ref this.m_changed, newHandler, originalHandler);
				} while (originalHandler != currentHandler);
			}
		}
		
		public void Lock()
		{
			this.m_lockCount++;
		}
		
		public void Unlock()
		{
			this.m_lockCount--;
			// Notification happens only at the outermost Unlock and only if something was marked;
			// the sender is passed as null.
			if (this.m_lockCount == 0 && this.m_dirtyRects.Count > 0) {
				if (this.m_changed != null) {
					this.m_changed(null, new BitmapChangedEventArgs(this.m_dirtyRects, this.m_combinedDirtyRect));
				}
				this.m_dirtyRects.Clear();
				this.m_combinedDirtyRect = Int32Rect.Empty;
			}
		}
		
		public void AddDirtyRect(Int32Rect dirtyRect)
		{
			this.m_dirtyRects.Add(dirtyRect);
			
			// The count is checked after Add, so the first rectangle becomes the combined
			// rectangle directly and Union is never applied to Int32Rect.Empty.
			if (this.m_dirtyRects.Count == 1) 
				this.m_combinedDirtyRect = dirtyRect;
			else 
				this.m_combinedDirtyRect = this.m_combinedDirtyRect.Union(dirtyRect);
		}
		
		public IList<Int32Rect> DirtyRects {
			get { return this.m_dirtyRects; }
		}

		public Int32Rect CombinedDirtyRect {
			get { return this.m_combinedDirtyRect; }
		}
	}
}
