/*
 * Turns an item count into text via TextFormatter and parses text back to a count.
 */
using Microsoft.UI.Xaml.Data;
using uCoreServices.Text;

namespace Calretec.WinUI;

public class ItemsToTextConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, string language)
	{
		return TextFormatter.FormatItems((int?)value ?? 0) ?? string.Empty;
	}

	public object ConvertBack(object value, Type targetType, object parameter, string language)
	{
		// Non-numeric or non-string input gives 0.
		return int.TryParse(value as string, out var val) ? val : 0;
	}
}
