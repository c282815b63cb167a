using System;
using System.Globalization;
using System.Windows.Data;
using Engine.ViewModels;

namespace Engine.Converters
{
	/// <summary>
	/// Whether a palette is expanded: true when the shell's active tool is of the tool type given
	/// as parameter. Back: expanding a palette activates its tool.
	/// </summary>
	public class PaletteExpansionConverter : IValueConverter
	{
		/// <summary>
		/// Set by the edit pane when its data context becomes the shell.
		/// </summary>
		public FreeEditorShellViewModel ViewModel { get; set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var toolType = parameter as Type;
			var activeTool = ViewModel == null ? null : ViewModel.ActiveTool;
			return toolType != null && activeTool != null && toolType.IsInstanceOfType(activeTool);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var toolType = parameter as Type;
			if (ViewModel == null || ViewModel.ToolService == null || toolType == null || !(value is bool) || !(bool)value)
				return Binding.DoNothing;
			return ViewModel.ToolService.FindTool(toolType) ?? Binding.DoNothing;
		}
	}
}
