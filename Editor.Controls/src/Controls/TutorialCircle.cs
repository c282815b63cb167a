/*
 * Lookless control that registers its own type as the default style key, so a theme style supplies
 * its entire appearance.
 */
using Newtonsoft.Json.Linq;
using System.Reflection.Metadata;
using System.Windows.Controls;
using System.Windows;

namespace Calretec.Controls
{
    public class TutorialCircle : Control
    {
        static TutorialCircle()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TutorialCircle), new FrameworkPropertyMetadata(typeof(TutorialCircle)));
        }
        public TutorialCircle() : base()
        {
        }
    }
}
