using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Editor.DesignSurface.Tools;

namespace Engine.Converters
{
	/// <summary>
	/// True when the active tool of <see cref="ToolManager"/> is of the tool type given as
	/// parameter (a <see cref="Type"/>). Back: true activates that tool; false leaves the active
	/// tool as it is.
	/// </summary>
	public class ActiveToolToBooleanConverter : IValueConverter
	{
		/// <summary>
		/// Set once by the main window before its bindings are built.
		/// </summary>
		public static ToolManager ToolManager { get; set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var toolType = parameter as Type;
			var activeTool = ToolManager == null ? null : ToolManager.ActiveTool;
			return toolType != null && activeTool != null && toolType.IsInstanceOfType(activeTool);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var toolType = parameter as Type;
			if (ToolManager == null || toolType == null || !(value is bool) || !(bool)value)
				return Binding.DoNothing;
			return ToolManager.FindTool(toolType) ?? Binding.DoNothing;
		}
	}
}
