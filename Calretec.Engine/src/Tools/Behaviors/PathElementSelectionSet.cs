/*
 * Selection set for path elements, stored in an ordered list sorted by the supplied comparer and
 * created with the given transaction factory.
 */
using System.Collections.Generic;
using Calretec.Core;

namespace Calretec.Engine.Tools.Behaviors;

public class PathElementSelectionSet : SelectionSet<IPathElement, OrderedList<IPathElement>>
{
    public PathElementSelectionSet(ISceneEditTransactionFactory factory, IComparer<IPathElement> comparer)
        : base(factory, new PathElementNamingHelper(), new SelectionSetStorageProvider<IPathElement>(comparer))
    {
    }

    /// <summary>
    /// Supplies an empty name and an empty undo string for every item.
    /// </summary>
    private sealed class PathElementNamingHelper : SelectionSet<IPathElement, OrderedList<IPathElement>>.ISelectionSetNamingHelper
    {
        public PathElementNamingHelper()
        {
        }

        public string GetUndoString(object item)
        {
            return "";
        }

        public string Name
        {
            get { return ""; }
        }
    }
}
