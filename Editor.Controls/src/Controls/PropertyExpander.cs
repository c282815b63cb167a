/*
 * Subclasses Expander without adding any members of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
    public class PropertyExpander : Expander
    {
        public PropertyExpander()
        {
        }
    }
}
