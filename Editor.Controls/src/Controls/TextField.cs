/*
 * Declares a class whose virtual Update receives a Hyperlink and, unless overridden, does nothing.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Calretec.Controls
{
    public class TextField
    {
        public TextField()
        {
        }
        public virtual void Update(Hyperlink link)
        {

        }
    }
}
