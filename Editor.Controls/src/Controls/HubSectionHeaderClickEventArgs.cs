/*
 * Carries the OldPivotItem whose header was clicked. Because it derives from CancelEventArgs,
 * handlers get a Cancel flag. The section is set once in the constructor and is read-only after
 * that.
 */
using System.Security.Cryptography;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;


using System.Windows.Controls.Primitives;



namespace Calretec.Controls
{
    public class HubSectionHeaderClickEventArgs : CancelEventArgs
    {
        private OldPivotItem section;

        public HubSectionHeaderClickEventArgs ( OldPivotItem section )
        {
            SetSection ( section );
        }

        public OldPivotItem Section
        {
            get { return section; }
        }

        private void SetSection ( OldPivotItem value )
        {
            section = value;
        }
    }
}
