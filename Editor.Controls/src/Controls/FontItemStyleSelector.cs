/*
 * Picks a container style for font list items: FontStyle for FontFamily items, SeparatorStyle for
 * Separator items, and the base selector's result for anything else.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calretec.Controls;

public class FontItemStyleSelector : StyleSelector
{
	private Style fontStyle;

	private Style fontSeparator;

	public FontItemStyleSelector()
	{
	}

	public Style FontStyle
	{
		get
		{
			return fontStyle;
		}
		set
		{
			fontStyle = value;
		}
	}

	public Style SeparatorStyle
	{
		get
		{
			return fontSeparator;
		}
		set
		{
			fontSeparator = value;
		}
	}

	public override Style SelectStyle(object item, DependencyObject container)
	{
		if (item is FontFamily)
		{
			return FontStyle;
		}
		if (!(item is Separator))
		{
			return base.SelectStyle(item, container);
		}
		return SeparatorStyle;
	}
}
