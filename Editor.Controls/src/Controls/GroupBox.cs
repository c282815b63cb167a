/*
 * A header-and-content control whose look comes from the default style keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls;

public class GroupBox : HeaderedContentControl
{
	static GroupBox()
	{
		FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GroupBox), new FrameworkPropertyMetadata(typeof(GroupBox)));
	}

	public GroupBox()
	{
	}
}
