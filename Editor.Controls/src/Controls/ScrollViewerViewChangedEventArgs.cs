/*
 * Immutable event data carrying one flag, IsIntermediate, fixed at construction through init and
 * exposed read-only.
 */
using System;

namespace Calretec.Controls
{
    public sealed class ScrollViewerViewChangedEventArgs : EventArgs
  {
        private Boolean isIntermediate;

        public ScrollViewerViewChangedEventArgs(Boolean isIntermediate)
        {
            init(isIntermediate);
        }

        public Boolean IsIntermediate { get { return isIntermediate; } }

        private void init(Boolean isIntermediate)
        {
            this.isIntermediate = isIntermediate;
        }
    }
}
