/*
 * Maps the RAW-preview choice and the mouse-wheel choice onto ProjectSettings.ImageProcessing.
 * Each choice has two boxes. Init checks one box of each pair from a single stored value. Apply
 * reads only the full-decode and zoom boxes.
 */
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

using uPhoto;
using uCoreServices;

namespace Calretec.WinUI.SettingsUI;

public sealed partial class RawSettingsView : UserControl, ISettingsSection
{
	private ProjectSettings? Settings;

	public RawSettingsView()
	{
		InitializeComponent();

		Label_RawPreview.Text = ResourceStrings.Settings.When_displaying_a_RAW;
		Box_UseJPG.Content = ResourceStrings.Settings.Use_embedded_preview_if;
		Box_DoFullDecode.Content = ResourceStrings.Settings.Do_full_decode;

		Label_mouseWheel.Text = ResourceStrings.Settings.Mouse_wheel_in_single_photo_view;
		Box_mouseNavigate.Content = ResourceStrings.Settings.Mouse_wheel_navigates_photos;
		Box_mouseZoom.Content = ResourceStrings.Settings.Mouse_wheel_zooms_photo;
	}

	public void Init(SettingsContext context)
	{
		Settings = context.Settings;

		// Embedded-preview is shown checked exactly when full decode is off.
		Box_UseJPG.IsChecked = !Settings.ImageProcessing.RAWFullDecode;
		Box_DoFullDecode.IsChecked = Settings.ImageProcessing.RAWFullDecode;

		Box_mouseZoom.IsChecked = Settings.ImageProcessing.ViewerMouseWheel == MouseWheel_Action.Zooms;
		// Navigate is checked whenever zoom isn't, so any stored value other than Zooms appears as
		// navigating.
		Box_mouseNavigate.IsChecked = Box_mouseZoom.IsChecked == false;
	}

	public void Apply()
	{
		Settings!.ImageProcessing.RAWFullDecode = Box_DoFullDecode.IsChecked == true;

		// Only the zoom box decides the value; unchecked or null stores Navigates.
		Settings!.ImageProcessing.ViewerMouseWheel = Box_mouseZoom.IsChecked == true ? MouseWheel_Action.Zooms : MouseWheel_Action.Navigates;
	}
}
