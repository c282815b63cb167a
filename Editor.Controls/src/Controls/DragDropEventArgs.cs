/*
 * Event data for DragInfo and DropInfo, holding a reference to the current operation's shared
 * DragDropOptions.
 */
using System;

namespace Calretec.Controls
{
    public class DragDropEventArgs : EventArgs
    {
        DragDropOptions _Options;
        public DragDropEventArgs(DragDropOptions options)
        { initialize(options); }

        public DragDropOptions Options
        {
            get { return _Options; }
        }

        void initialize(DragDropOptions o)
        {
            _Options = o;
        }
    }
}
