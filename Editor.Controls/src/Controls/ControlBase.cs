/*
 * A plain Control that redirects its default style key to its own type. Its OnApplyTemplate only
 * calls the base, leaving an override point for subclasses.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
	public class ControlBase : Control
	{
		static ControlBase()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ControlBase), new FrameworkPropertyMetadata(typeof(ControlBase)));
		}
		public ControlBase()
		{
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
		}
	}
}
