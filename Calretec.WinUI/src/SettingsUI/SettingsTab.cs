/*
 * Holds one section's title, icon and view, loading the icon from the app package when the tab is
 * created.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;

using System;

namespace Calretec.WinUI.SettingsUI;

/// A settings section: its translated title, icon asset and content view.
public sealed class SettingsTab
{
	public SettingsTab(SettingsSection section, string title, string iconFile, FrameworkElement view)
	{
		Section = section;
		Title = title;
		// iconFile is a name relative to the package's Assets/Settings folder, appended to the
		// ms-appx URI as given.
		Icon = new BitmapImage(new Uri("ms-appx:///Assets/Settings/" + iconFile));
		View = view;
	}

	public SettingsSection Section { get; }

	public string Title { get; }

	public ImageSource Icon { get; }

	public FrameworkElement View { get; }
}
