/*
 * Shows the languages in ResourceStrings.LanguageNames and stores the chosen code in
 * MainWindow.Lang. Init splits the name pairs into two parallel lists in the same order, so a list
 * index maps straight to a code. An info message opens while the selection differs from the saved
 * language.
 */
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

using System.Collections.Generic;
using System.Linq;

using uPhoto;
using uCoreServices;

namespace Calretec.WinUI.SettingsUI;

public sealed partial class LanguageSettingsView : UserControl, ISettingsSection
{
	private ProjectSettings? Settings;
	private List<string>? LanguageCodes;

	public LanguageSettingsView()
	{
		InitializeComponent();

		Label_Lang.Text = ResourceStrings.Settings.Select_Calretec_Language;
		Label_LangList.Text = ResourceStrings.Settings.Languages;
		LangMessage.Message = ResourceStrings.Settings.Restart_Calretec_to_changes;
	}

	public void Init(SettingsContext context)
	{
		Settings = context.Settings;
		var langs = ResourceStrings.LanguageNames.ToList();
		LanguageCodes = langs.Select(l => l.Key).ToList();
		LangList.ItemsSource = langs.Select(l => l.Value).ToList();
		// IndexOf returns -1 for an unknown saved code, which leaves nothing selected. Apply then
		// keeps the old value.
		LangList.SelectedIndex = LanguageCodes.IndexOf(Settings.MainWindow.Lang);
	}

	public void Apply()
	{
		if (LangList.SelectedIndex >= 0)
			Settings!.MainWindow.Lang = LanguageCodes![LangList.SelectedIndex];
	}

	private void LangList_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		// This guards selection events raised before Init has filled the code list.
		if (LanguageCodes is null || LangList.SelectedIndex < 0)
			return;

		LangMessage.IsOpen = LanguageCodes[LangList.SelectedIndex] != Settings!.MainWindow.Lang;
	}
}
