/*
 * Returns FontItemTemplate for FontFamily items and leaves every other item to the base
 * DataTemplateSelector.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calretec.Controls;

public class FontItemTemplateSelector : DataTemplateSelector
{
	private DataTemplate fontTemplate;

	public FontItemTemplateSelector()
	{
	}

	public DataTemplate FontItemTemplate
	{
		get
		{
			return fontTemplate;
		}
		set
		{
			fontTemplate = value;
		}
	}

	public override DataTemplate SelectTemplate(object item, DependencyObject container)
	{
		if (!(item is FontFamily))
		{
			return base.SelectTemplate(item, container);
		}
		return FontItemTemplate;
	}
}
