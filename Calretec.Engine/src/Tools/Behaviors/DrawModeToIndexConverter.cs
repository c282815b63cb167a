/*
 * Maps GrabCutDrawMode to a list index for WPF binding: ForegroundBrush is 1, ClearBrush 2,
 * anything else 0; ConvertBack reverses this, and any other index gives BackgroundBrush.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Calretec.Engine.Tools.Behaviors
{
	public class DrawModeToIndexConverter : IValueConverter
	{
		public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			// A null or non-enum value makes the cast throw.
			var mode = (GrabCutDrawMode)value!;
			return mode switch
			{
				GrabCutDrawMode.ForegroundBrush => 1,
				GrabCutDrawMode.ClearBrush => 2,
				_ => 0,
			};
		}

		public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			var index = (int)value!;
			return index switch
			{
				1 => GrabCutDrawMode.ForegroundBrush,
				2 => GrabCutDrawMode.ClearBrush,
				_ => GrabCutDrawMode.BackgroundBrush,
			};
		}
	}
}
