/*
 * Scope guard for a WriteableBitmap: construction locks its back buffer, and Dispose marks the
 * given bounds dirty and unlocks it, so pixel writes made inside a using block get displayed.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Plus.Helpers;

internal sealed class UIElementCollectionVisualCollection : IDisposable
{
	private WriteableBitmap bitmap;

	private Int32Rect bounds;

	internal UIElementCollectionVisualCollection(WriteableBitmap wBitmap, Int32Rect bounds)
	{
		bitmap = wBitmap;
		this.bounds = bounds;
		wBitmap.Lock();
	}

	public void Dispose()
	{
		// AddDirtyRect must come before Unlock, because WPF throws if it is called on an unlocked
		// bitmap.
		bitmap.AddDirtyRect(bounds);
		bitmap.Unlock();
	}
}
