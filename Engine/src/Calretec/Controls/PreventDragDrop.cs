using System;
using System.Windows;

namespace Calretec.Controls
{
	/// <summary>
	/// Turns off dropping on a window while a modal dialog is up and turns it back on when
	/// disposed (used in a using block). A null window is allowed and changes nothing.
	/// </summary>
	public sealed class PreventDragDrop : IDisposable
	{
		private readonly Window _window;
		private readonly bool _allowDrop;

		public PreventDragDrop(Window window)
		{
			_window = window;
			if (_window == null)
				return;
			_allowDrop = _window.AllowDrop;
			_window.AllowDrop = false;
		}

		public void Dispose()
		{
			if (_window != null)
				_window.AllowDrop = _allowDrop;
		}
	}
}
