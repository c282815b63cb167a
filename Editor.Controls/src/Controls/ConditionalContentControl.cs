/*
 * A ContentControl whose only behavior is pointing its default style key at its own type, so its
 * look comes from a matching theme style.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
	public class ConditionalContentControl : ContentControl
	{
		static ConditionalContentControl()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ConditionalContentControl), new FrameworkPropertyMetadata(typeof(ConditionalContentControl)));
		}
		public ConditionalContentControl()
		{
		}
	}
}
