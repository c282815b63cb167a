/*
 * Event data for GrabCut progress: the operation, the pass count and an optional fraction, plus
 * Cancel, which a handler sets and the engine reads after the call.
 */
using System;

namespace Calretec.Imaging {
	public class GrabCutProgressNotificationEventArgs : EventArgs {
		GrabCutProgressOperation _operation;
		int _totalPasses;
		bool _cancel;
		double? _progress;
		public GrabCutProgressNotificationEventArgs(GrabCutProgressOperation operation, int totalPasses, double? progress=null) {
			this.Operation=operation;
			this.TotalPasses=totalPasses;
			this.Progress=progress;
		}
		public GrabCutProgressOperation Operation { get=>_operation; set=>_operation=value; }
		/// <summary>
		/// One-based pass number taken from the operation's underlying enum value.
		/// </summary>
		public int CurrentPass=> (int)this.Operation+1;
		public int TotalPasses { get=>_totalPasses; private set=>_totalPasses=value; }
		public bool Cancel { get=>_cancel; set=>_cancel=value; }
		public double? Progress { get=>_progress; private set=>_progress=value; }
	}
}
