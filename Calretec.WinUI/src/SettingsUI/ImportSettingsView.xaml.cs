/*
 * Binds the import and tracking options of the settings dialog to a ProjectSettings object. Init
 * copies the stored values into the checkboxes and the store-path box, and Apply writes the
 * checkbox states back. Init must run first, because Apply and the button handlers dereference the
 * Settings and Context fields it sets. Apply never writes the store path; it changes only through
 * the context callback.
 */
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

using System.Collections.Generic;

using uPhoto;
using uCoreServices;
using uCoreServices.SelectionItems;

namespace Calretec.WinUI.SettingsUI;

public sealed partial class ImportSettingsView : UserControl, ISettingsSection
{
	/// <summary>
	/// Set by Init; read with the null-forgiving operator everywhere else.
	/// </summary>
	private ProjectSettings? Settings;
	private SettingsContext? Context;
	private List<EventSplit_Base>? SplitOptions;

	public ImportSettingsView()
	{
		InitializeComponent();

		Label_LocalStore.Text = ResourceStrings.frmLibraryManage.Local_photos_store;
		Btn_ChangeLocalStore.Content = ResourceStrings.Buttons.Change___;

		Label_Import.Text = ResourceStrings.Settings.Import__;
		Box_ImportSkipSmall.Content = ResourceStrings.Settings.Skip_small_images_during_import;
		Label_ImportSkipSmallDesc.Text = ResourceStrings.Settings.Height_or_width_is_less_than_100px;

		Box_ImportSkipDuplicates.Content = ResourceStrings.Settings.Copy_already_copied_files;
		Box_ImportNetworkShares.Content = ResourceStrings.Settings.Copy_photos_from_network_shares;

		Label_Tracking.Text = ResourceStrings.Settings.Tracking__;
		Box_TrackingCheckNew.Content = ResourceStrings.Settings.Check_for_new_photos_in_known_folders;
		Btn_TrackingFolders.Content = ResourceStrings.Buttons.Folders___;
	}

	public void Init(SettingsContext context)
	{
		Context = context;
		Settings = context.Settings;

		// Skip-small is stored as a Yes/No enum, and checked means Yes.
		Box_ImportSkipSmall.IsChecked = Settings.DB.Import_SkipSmallImages == Import_SkipSmallImages.Yes;
		// The box is worded as "copy", while the setting is worded as "skip". So it is checked
		// when skipping is No, and Apply maps checked back to No.
		Box_ImportSkipDuplicates.IsChecked = Settings.DB.Import_SkipDuplicatesFromMemoryCard == Import_SkipDuplicatesFromMemoryCard.No;
		// This box is inverted the same way: checked means copy, which is stored as DoNotCopy =
		// No.
		Box_ImportNetworkShares.IsChecked = Settings.DB.Import_DoNotCopyFromNetworkShares == Import_DoNotCopyFromNetworkShares.No;

		Box_TrackingCheckNew.IsChecked = Settings.TrackingFolders.DoTracking;

		Box_LocalStore.Text = Settings.DB.LocalPhotoStorePath;

		SplitOptions = [new EventSplit_Day(), new EventSplit_Week(), new EventSplit_Gap_2(), new EventSplit_Gap_8(),
						new EventSplit_Folder(), new EventSplit_NoEvents()];
	}

	public void Apply()
	{
		// A null (indeterminate) state counts as unchecked, because only an explicit true matches.
		Settings!.DB.Import_SkipSmallImages = Box_ImportSkipSmall.IsChecked == true ? Import_SkipSmallImages.Yes : Import_SkipSmallImages.No;
		Settings!.DB.Import_SkipDuplicatesFromMemoryCard = Box_ImportSkipDuplicates.IsChecked == true ? Import_SkipDuplicatesFromMemoryCard.No : Import_SkipDuplicatesFromMemoryCard.Yes;
		Settings!.DB.Import_DoNotCopyFromNetworkShares = Box_ImportNetworkShares.IsChecked == true ? Import_DoNotCopyFromNetworkShares.No : Import_DoNotCopyFromNetworkShares.Yes;

		Settings!.TrackingFolders.DoTracking = Box_TrackingCheckNew.IsChecked == true;
	}

	private void Btn_ChangeLocalStore_Click(object sender, RoutedEventArgs e)
	{
		// The callback is optional; if it is absent, the box below is just refreshed with the
		// unchanged path.
		Context!.ChangeStorePath?.Invoke();
		// The box is re-read from Settings so it shows whatever path the callback stored.
		Box_LocalStore.Text = Settings!.DB.LocalPhotoStorePath;
	}

	private void Btn_TrackingFolders_Click(object sender, RoutedEventArgs e)
	{
		Context!.ShowKnownFolders?.Invoke();
	}
}
