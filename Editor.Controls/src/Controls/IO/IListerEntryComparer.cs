/*
 * Orders lister entries by FullName using string.CompareTo, which is culture-sensitive.
 */
using System;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;


using System.Windows.Controls.Primitives;



namespace Calretec.Controls.IO
{
    public class IListerEntryComparer : IComparer<IListerEntry>
    {
        public IListerEntryComparer ( )
        {
        }

        public int Compare ( IListerEntry x, IListerEntry y )
        {
            // A null x, or a null x.FullName, throws here.
            return x.FullName.CompareTo ( y.FullName );
        }
    }
}
