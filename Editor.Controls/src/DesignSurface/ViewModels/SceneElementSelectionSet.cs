/*
 * Adapts the generic selection set to scene elements: it is tied to the view model's document,
 * labels undo entries with the element's Name through the nested naming helper, and keeps the
 * selection in storage ordered by the supplied comparer.
 */
using System.Collections.Generic;
using Calretec.Core;
using Calretec.Core.Undo;

namespace Calretec.DesignSurface.ViewModels
{
    public class SceneElementSelectionSet : SelectionSet<SceneElement, OrderedList<SceneElement>>
    {
        sealed class NamingHelper : ISelectionSetNamingHelper
        {
            public NamingHelper()
            {
            }

            public string GetUndoString(object element)
            {
                return ((SceneElement)element).Name;
            }
            public string Name
            {
                get
                {
                    return /*$>*/"c838dfed23a9ecb924402bcbac575eb1"/*<$*/;
                }
            }
        }

        public SceneElementSelectionSet(SceneViewModel viewModel, IComparer<SceneElement> comparer) : base(viewModel.Document, new SceneElementSelectionSet.NamingHelper(), new SelectionSetStorageProvider<SceneElement>(comparer))
        {
        }
    }
}
