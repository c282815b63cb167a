using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;


using System.Windows.Controls.Primitives;


using Calretec.Core;
namespace Calretec.Controls.IO
{
    /// <summary>
    /// Represents a set of <see cref="IListerEntry"/> objects that can be in used or utilized by list boxes or similar controls.
    /// </summary>
    public class ListerEntrySelectionSet : SelectionSet<IListerEntry, OrderedList<IListerEntry>>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ListerEntrySelectionSet"/> class with specific comparer to manage list-based comparison of the <see cref="IListerEntry"/> type.
        /// </summary>
        /// <param name="comparer">Interface provider to manage the technique of list-based comparison of the <see cref="IListerEntry"/> type.</param>
        public ListerEntrySelectionSet ( IComparer<IListerEntry> comparer )
            : base ( new UndoNamingHelper ( ), new SelectionSetStorageProvider<IListerEntry> ( comparer ) )
        {
        }

        private sealed class UndoNamingHelper : SelectionSet<IListerEntry, OrderedList<IListerEntry>>.ISelectionSetNamingHelper
        {
            public UndoNamingHelper ( )
            {
            }

            /// <summary>
            /// The item must be an IListerEntry, or the cast throws.
            /// </summary>
            public string GetUndoString ( object item )
            {
                return ( ( IListerEntry ) item ).Name;
            }

            public string Name
            {
                // The display name is taken from the resource table.
                get { return ResourceStrings.mb ( 411679685 ); }
            }
        }
    }
}
