/*
 * A named, identified entry pairing an editor kind with an editor control; unlike the inherited
 * Name and UniqueId, neither EditorType nor Editor raises change notification.
 */
using System.Windows.Controls;

namespace Calretec.Controls
{
    public class PropertyItem : PropertyCommon
    {
        private EditorType _editorType;
        private Control _editor;

        public PropertyItem()
        {
        }

        public EditorType EditorType
        {
            get { return _editorType; }
            set
            {
                _editorType = value;
            }
        }

        public Control Editor
        {
            get { return _editor; }
            // Only code in this assembly can assign the editor.
            internal set
            {
                _editor = value;
            }
        }
    }
}
