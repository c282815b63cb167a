/*
 * Lets the user browse local folders and files, then hands the selection off as an import request.
 * Navigation changes refresh the path, the file count and the OK button, while selection changes
 * refresh only the button. On OK, the selection becomes an ImportRequest stored in
 * ImportArguments, ImportStart subscribers may veto the default path, and otherwise the request is
 * published through Messages.
 */
using System;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Calretec.BusinessLogic;
using Calretec.BusinessLogic.Import;
using Calretec.WinUI.MemoryCardBrowser;
using uCoreServices.FAL;
using uCoreServices.Logger;
using uPhoto;

namespace Calretec.WinUI.ImportBrowser;

public sealed partial class ImportBrowserView : UserControl
{
    #region IMPORT START EVENT

    /// <summary>
    /// Вызывается перед импортом выбранных файлов.
    /// </summary>
    /// <returns>
    /// True, если предполагается дальнейшее выполнение импорта, 
    /// и false если выполнение импорта следует прервать.
    /// </returns>
    public event System.Func<bool>? ImportStart;

    #endregion

    #region PROPERTIES

    /// <summary>
    /// Аргументы импорта выбранных файлов.
    /// </summary>
    public ImportRequest? ImportArguments { get; private set; }

    #endregion

    #region LOCALIZE STRINGS

    private string This_PC_Text() => ResourceStrings.Import.This_PC;
    private string Desktop_Text() => ResourceStrings.Import.Desktop;
    private string GoUp_Text() => ResourceStrings.Import.GoUp;
    private string Cancel_Text() => ResourceStrings.Buttons.Cancel;
    private string Import_Text() => ResourceStrings.Import.Import_Selected;

    #endregion

    /// <inheritdoc />
    public ImportBrowserView()
    {
        this.InitializeComponent();

        // Handlers are attached before the first GoComputer call so that later navigation keeps
        // the status line current.
        Browser.NavigationChanged += OnBrowserNavigation;
        Browser.SelectionChanged += OnSelectionChanged;

        Browser.GoComputer();
        RefreshStatus();
    }

    #region PRIVATE METHODS

    private void RefreshStatus()
    {
        // A null CurrentDirectory is shown as the This PC label.
        CurrentPath.Text = Browser.CurrentDirectory?.FullName
            ?? This_PC_Text();

        // Only file entries are counted, so a folder holding just subfolders shows the no-images
        // text.
        var items = Browser.Items.Count(x => !x.IsFolder);
        ItemCount.Text = items > 0
            ? uCoreServices.Text.TextFormatter.FormatItems(items)
            : ResourceStrings.Import.no_images;

        UpdateOkButton();
    }

    private void UpdateOkButton()
    {
        BtnOk.IsEnabled = Browser.Selection.Count > 0;
    }

    /// <summary>
    /// A selected folder is passed as the folder (its files are imported), a file as the file.
    /// </summary>
    private ImportRequest BuildArgs()
    {
        return new ImportRequest
        {
            StoreEventInDB = true,
            HasNoUI = true,
            ElementsInDirectory = Browser.Selection
                .Select<LocalBrowserItem, FileSystemInfoExt>(x => x.IsFolder ? x.Directory : x.Info)
                .ToList(),
        };
    }

    #endregion

    #region CALL PROCESSORS

    private void OnClickEnter(object sender, RoutedEventArgs e)
    {
        ImportArguments = BuildArgs();
        // No subscriber gives null, so processed is false and the request is published; a handler
        // returning true also gives false and publishes; only a false return skips publishing.
        // With several subscribers, only the last one's return value counts.
        var processed = !ImportStart?.Invoke() ?? false;
        if (!processed)
        {
            // ElementsInDirectory is always set by BuildArgs, so the count is the number of
            // selected entries.
            Logger.Append($"Importing of {ImportArguments.ElementsInDirectory?.Count} elements starting" +
                " and will be processed by last processor");
            Messages.Instance.Publish(new BusinessLogic.ImportRequestRegular(ImportArguments));
        }
    }

    private void OnClickCancel(object sender, RoutedEventArgs e)
    {
        // Cancel leaves ImportArguments untouched and only asks for backward navigation.
        Messages.Instance.Publish(new BusinessLogic.NavigationGoBack());
    }

    #endregion

    private void OnClickThisPC(object sender, RoutedEventArgs e)
    {
        Browser.GoComputer();
    }

    private void OnClickDesktop(object sender, RoutedEventArgs e)
    {
        Browser.GoDesktop();
    }

    private void OnClickGoUp(object sender, RoutedEventArgs e)
    {
        Browser.GoUp();
    }

    private void OnBrowserNavigation(object? sender, EventArgs e) => RefreshStatus();

    private void OnSelectionChanged(object? sender, EventArgs e) => UpdateOkButton();
}
