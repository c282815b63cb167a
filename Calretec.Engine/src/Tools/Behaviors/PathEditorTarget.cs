using System.Windows.Media;

namespace Calretec.Engine.Tools.Behaviors
{
    /// <summary>
    /// A working copy of one path element's geometry that the pen edits: BeginEditing starts an
    /// edit, EndEditing writes it back (the subclass decides how).
    /// </summary>
    public abstract class PathEditorTarget
    {
        /// <summary>The geometry being edited.</summary>
        public PathGeometry PathGeometry { get; set; }

        /// <summary>The element whose path this target edits.</summary>
        public abstract IPathElement EditingElement { get; }

        public bool IsEditing { get; private set; }

        public void BeginEditing()
        {
            if (IsEditing)
                return;
            IsEditing = true;
            BeginEditingInternal();
        }

        /// <summary>
        /// Ends the edit and writes the geometry back; pathJustCreated tells that the edit made a
        /// new path from its first point.
        /// </summary>
        public void EndEditing(bool pathJustCreated)
        {
            if (!IsEditing)
                return;
            IsEditing = false;
            EndEditingInternal(pathJustCreated);
        }

        protected virtual void BeginEditingInternal()
        {
        }

        protected virtual void EndEditingInternal(bool pathJustCreated)
        {
        }

        /// <summary>Removes the edited path altogether.</summary>
        public abstract void RemovePath();

        /// <summary>Reloads the working copy from the element.</summary>
        public abstract void UpdateCachedPath();
    }
}
