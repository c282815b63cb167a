/*
 * Adds QueryResult, where null means no answer, so the manager falls back to CanDrag or CanDrop.
 */
namespace Calretec.Controls
{
    public class DragDropQueryEventArgs : DragDropEventArgs
    {
        bool? _QueryResult = null;

        public DragDropQueryEventArgs(DragDropOptions options) : base(options) { }

        public bool? QueryResult
        {
            get { return _QueryResult; }
            set { _QueryResult = value; }
        }
    }
}
