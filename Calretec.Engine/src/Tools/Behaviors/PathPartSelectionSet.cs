using System.Collections.Generic;
using System.Linq;
using Calretec.Core;

namespace Calretec.Engine.Tools.Behaviors
{
    /// <summary>
    /// The selected points of the path elements being edited.
    /// </summary>
    public class PathPartSelectionSet
    {
        private readonly List<PathPart> _selection = new List<PathPart>();

        public PathPartSelectionSet(ISceneEditTransactionFactory owner, PathElementSelectionSet elementSelection)
        {
            Owner = owner;
            ElementSelection = elementSelection;
        }

        public ISceneEditTransactionFactory Owner { get; }

        public PathElementSelectionSet ElementSelection { get; }

        /// <summary>The selected points of one element.</summary>
        public ICollection<PathPart> GetSelectionByElement(IPathElement element)
        {
            return _selection.Where(p => ReferenceEquals(p.Element, element)).ToList();
        }

        /// <summary>Makes the given point the only selected one.</summary>
        public void SetSelection(PathPart part)
        {
            _selection.Clear();
            if (part != null)
                _selection.Add(part);
        }

        public void Clear() => _selection.Clear();
    }
}
