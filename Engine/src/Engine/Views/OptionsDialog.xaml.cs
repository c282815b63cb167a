/*
 * Options window over the shell view model that shows the telemetry and problem-report choices
 * from the saved user settings and writes them back only when OK is clicked; Cancel closes without
 * saving.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Engine.ViewModels;
using StringTable = Calretec.Boost.Properties.StringTable;
using Engine.Properties;

namespace Engine.Views
{
	public partial class OptionsDialog: Window
	{
		public OptionsDialog(EngineShellViewModel vm)
		{
			InitializeComponent();
			DataContext = vm;

			// The product token in each message text is replaced with fixed wording before
			// display.
			_telemetryMessageBlock.Text = StringTable.DataChoices_TelemetryMessage.Replace("CALRETEC", "Solid software");
			_problemReportMessageBlock.Text = StringTable.DataChoices_ProblemReportsMessage.Replace("CALRETEC", "Solid software");

			_telemetryCheckBox.IsChecked = Settings.Default.IsTelemetryEnabled;
			_problemReportsCheckBox.IsChecked = Settings.Default.IsProblemReportsEnabled;

			// Underscores mark access keys in command text, so they are stripped for the title,
			// e.g. _Options becomes Options.
			Title = StringTable.Command_OptionsText.Replace("_", string.Empty);
		}

		private void HandleOKClick(object sender, RoutedEventArgs e)
		{
			// An indeterminate (null) check box is saved as false.
			Settings.Default.IsTelemetryEnabled = _telemetryCheckBox.IsChecked == null ? false : (bool)_telemetryCheckBox.IsChecked;
			Settings.Default.IsProblemReportsEnabled = _problemReportsCheckBox.IsChecked == null ? false : (bool)_problemReportsCheckBox.IsChecked;

			Settings.Default.Save();

			Close();
		}

		private void HandleCancelClick(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
