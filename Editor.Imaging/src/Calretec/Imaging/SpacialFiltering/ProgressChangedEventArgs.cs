/*
 * Carries a progress percentage that only this assembly can create and that handlers read through
 * Progress.
 */
using System;

namespace Calretec.Imaging.SpacialFiltering
{
	public class ProgressChangedEventArgs : EventArgs
	{
		private int _progress;

		public int Progress => _progress;

		internal ProgressChangedEventArgs(int progress)
		{
			_progress = progress;
		}
	}
}
