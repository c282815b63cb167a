/*
 * Carries the state of one drag operation between the manager, event handlers and IDragSource or
 * IDropTarget implementers. Every party reads and writes this same instance, so values a handler
 * sets, such as DragCue or DataObject, are seen by later steps.
 */
using System.Windows ;

namespace Calretec.Controls
{
    public class DragDropOptions
    {
        Point _CurrentPoint;
        FrameworkElement _Source;
        FrameworkElement _Destination;
        DragStatus _Status;
        FrameworkElement _Cue;
        FrameworkElement _ToolTip;
        Point _ClickPoint;
        object _DataObject;

        public DragDropOptions() { }

        /// <summary>
        /// Pointer position relative to the manager's root visual, updated on each move during a
        /// drag.
        /// </summary>
        public Point CurrentDragPoint
        {
            get { return _CurrentPoint; }
            set { _CurrentPoint = value; }
        }

        public FrameworkElement Source
        {
            get { return _Source; }
            set { _Source = value; }
        }

        public FrameworkElement Destination
        {
            get { return _Destination; }
            set { _Destination = value; }
        }

        public DragStatus Status
        {
            get { return _Status; }
            set { _Status = value; }
        }

        public FrameworkElement DragCue
        {
            get { return _Cue; }
            set { _Cue = value; }
        }

        /// <summary>
        /// Position of the press that began the operation, relative to the root visual.
        /// </summary>
        public Point MouseClickPoint
        {
            get { return _ClickPoint; }
            set { _ClickPoint = value; }
        }

        public object DataObject
        {
            get { return _DataObject; }
            set { _DataObject = value; }
        }

        public FrameworkElement ToolTip { get => _ToolTip; set => _ToolTip = value; }
    }
}
