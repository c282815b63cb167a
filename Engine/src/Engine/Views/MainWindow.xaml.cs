/*
 * Main window of the image editor shell. When it loads, it reads the process command line and may
 * open an image from it; an image can also come from a single-file drag and drop. Before the
 * window closes, it asks the view model to close the project. Every application command goes
 * through two static class handlers, which the static constructor registers on the MainWindow
 * type. Each handler gets the window from its sender, acts on that window's view model and usually
 * calls one view model method, logs a usage event and marks the event handled. Commands without a
 * branch of their own are passed by their RoutedUICommand name to the active view model's
 * CommandTarget; the command-line switches set App.ExitAndReturnTo and App.RunLoaderOnExit, which
 * the return-to-editor commands read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Calretec.Boost;
using Calretec.Boost.Models;
using Calretec.Controls;
using Calretec.Core;
using Calretec.Core.Undo;
using Calretec.DesignSurface.Models;
using Calretec.Documents.Commands;
using Calretec.Engine.Commands;
using Calretec.Engine.Tools;
using Engine.Converters;
using Engine.Properties;
using Engine.ViewModels;
using StringTable = Calretec.Boost.Properties.StringTable;
using Calretec.Engine.Tools.Behaviors;
using Window = System.Windows.Window;

namespace Engine.Views
{
    public partial class MainWindow : Window
    {
        private readonly ICommandService _commandService;
        /// <summary>
        /// The shell view model for this window. The static command handlers have no instance of
        /// their own, so they reach this field through the sender, which is the window the command
        /// was routed through.
        /// </summary>
        private readonly FreeEditorShellViewModel _vm;

        /// <summary>
        /// Builds the window around one shell view model. The view model becomes the data context
        /// for the XAML bindings and is also the object that both the instance handlers and the
        /// static command handlers work on.
        /// </summary>
        public MainWindow(FreeEditorShellViewModel vm, ICommandService commandService)
        {
            // The converter reads the tool service through a static property, so it is set before
            // InitializeComponent; bindings created while the XAML loads can then convert the
            // active tool at once. The value is shared by every use of the converter, so a second
            // window would replace it.
            ActiveToolToBooleanConverter.ToolManager = vm.ToolService;

            _vm = vm;
            _commandService = commandService;
            
            InitializeComponent();
            
            DataContext = vm;

            // Without AllowDrop the window raises no DragOver or Drop events, so the two drop
            // handlers below would never run. The modal dialog helpers switch it off while a
            // dialog is open.
            AllowDrop = true;

            // Command line handling waits for Loaded, so the window and its view model exist
            // before a document is opened. Closing gives the view model the chance to refuse the
            // close.
            Loaded += HandleWindowLoaded;
            DragOver += HandleWindowDragOver;
            Drop += HandleWindowDrop;
            Closing += HandleWindowClosing;
        }

        /// <summary>
        /// The class handlers are registered once for the type, not again for each new window.
        /// </summary>
        static MainWindow()
        {
            InitializeCommands();
        }
        
        /// <summary>
        /// Runs once the window has loaded. It sets the welcome logo from a pack URI in the view
        /// model's assembly and then handles the process arguments.
        /// </summary>
        private void HandleWindowLoaded(object sender, RoutedEventArgs e)
        {
            BeforeAfterView.Logo = new BitmapImage(UriHelper.MakePackUri("/Resources/Welcome.jpg", typeof(FreeEditorShellViewModel).Assembly));

            // GetCommandLineArgs returns the program path as its first element, so Skip(1) keeps
            // only the user arguments. They are copied into a List because HandleGlobalCommandLine
            // removes the switches it uses from the list in place.
            HandleGlobalCommandLine(new List<string>(Environment.GetCommandLineArgs().Skip(1) /* SKIP FIRST */));
        }

        /// <summary>
        /// Removes the known switches from args, sets App.RunLoaderOnExit, App.ExitAndReturnTo and
        /// the view model's external editor name from them, and then treats the first remaining
        /// argument as the image to open. The list is changed in place, so afterwards it holds only
        /// the arguments that were not recognised, in their original order. Switches match only as
        /// whole strings. Example: ["-runloader", "-dirty", "a.jpg"] sets RunLoaderOnExit, leaves
        /// ["a.jpg"], and opens that file marked as changed.
        /// </summary>
        internal void HandleGlobalCommandLine(IList<string> args)
        {
            // Window restore from minimized state!

            if (Application.Current != null && Application.Current.MainWindow.WindowState == WindowState.Minimized)
            {
                // This uses Application.Current.MainWindow rather than this instance, so the
                // restore applies to whichever window the application treats as its main window.
                Application.Current.MainWindow.WindowState = WindowState.Normal;
            }

            // Loader!
            
            const String runLoaderOnExitArgument = "-runloader";

            // Remove deletes only the first match. A repeated switch would stay in the list and
            // could then become the first remaining argument, which is taken as the file name.
            if (args.Contains(runLoaderOnExitArgument))
            {
                args.Remove(runLoaderOnExitArgument);

                App.RunLoaderOnExit = true;
            }

            // The long switch names the editor to return to by its path, given in the next
            // argument. Each short switch names one known editor, whose path comes from
            // AppEnvironment. When the long switch is present, the short switches are only removed
            // and have no effect.
            const String editAndReturnArgument = "-editandreturn";
            const String editAndReturnArgumentPhotoEditor = "-editpe";
            const String editAndReturnArgumentPhotoClip = "-editpc";
            const String editAndReturnArgumentPhotoEraser = "-editpr";
            const String editAndReturnArgumentPhotoFocus = "-editpf";
            const String editAndReturnArgumentPhotoPrint = "-editpp";
            const String editAndReturnArgumentPhotoMaximizer = "-editpm";

            if (args.Contains(editAndReturnArgument))
            {
                Int32 index = args.IndexOf(editAndReturnArgument);

                // The path is read only when another argument follows the switch. With the long
                // switch as the last argument, only the switch itself is removed and no return
                // editor is set.
                if (args.Count > index + 1)
                {
                    String exitAndReturnTo = args[index + 1];

                    // Builds the display name from the file name alone. Example: a path ending in
                    // "Clip.vshost.exe" gives "Clip.vshost" from GetFileNameWithoutExtension, then
                    // "Clip" once ".vshost" is removed. The ".exe" replacement matters only if
                    // that text is still inside the name.
                    _vm.ExternalEditorName = Path.GetFileNameWithoutExtension(exitAndReturnTo)
                            .Replace("PhotoEditor", "Photo Editor")
                            .Replace(".exe", String.Empty)
                            .Replace(".vshost", String.Empty);

                    // The display name is set even when the file is missing, but ExitAndReturnTo
                    // is set only when the file exists. For a path that does not exist, the return
                    // commands therefore stay disabled.
                    if (File.Exists(exitAndReturnTo)) App.ExitAndReturnTo = exitAndReturnTo;

                    // The path is removed before the switch. If index were removed first, the path
                    // would shift down to index, and RemoveAt(index + 1) would then delete the
                    // wrong item.
                    args.RemoveAt(index + 1);
                }

                args.RemoveAt(index);
                args.Remove(editAndReturnArgumentPhotoPrint);
                args.Remove(editAndReturnArgumentPhotoEditor);
                args.Remove(editAndReturnArgumentPhotoFocus);
                args.Remove(editAndReturnArgumentPhotoEraser);
                args.Remove(editAndReturnArgumentPhotoMaximizer);
                args.Remove(editAndReturnArgumentPhotoClip);
            }
            else
            {
                // These tests are separate ifs, not else-ifs. When several short switches are
                // given, each is removed, and the last match in the order of these tests decides
                // the name and the return path. Example: the editor switch followed by the
                // maximizer switch ends with the maximizer's values.
                if (args.Contains(editAndReturnArgumentPhotoEditor))
                {
                    args.Remove(editAndReturnArgumentPhotoEditor);

                    _vm.ExternalEditorName = "Photo Editor";
                    App.ExitAndReturnTo = AppEnvironment.PhotoEditorPath;
                }

                if (args.Contains(editAndReturnArgumentPhotoClip))
                {
                    args.Remove(editAndReturnArgumentPhotoClip);

                    _vm.ExternalEditorName = "Photo Clips";
                    App.ExitAndReturnTo = AppEnvironment.PhotoClipPath;
                }

                if (args.Contains(editAndReturnArgumentPhotoEraser))
                {
                    args.Remove(editAndReturnArgumentPhotoEraser);

                    _vm.ExternalEditorName = "Photo Eraser";
                    App.ExitAndReturnTo = AppEnvironment.PhotoEraserPath;
                }

                if (args.Contains(editAndReturnArgumentPhotoFocus))
                {
                    args.Remove(editAndReturnArgumentPhotoFocus);

                    _vm.ExternalEditorName = "Photo Focus";
                    App.ExitAndReturnTo = AppEnvironment.PhotoFocusPath;
                }

                if (args.Contains(editAndReturnArgumentPhotoPrint))
                {
                    args.Remove(editAndReturnArgumentPhotoPrint);

                    _vm.ExternalEditorName = "Print Editor";
                    App.ExitAndReturnTo = AppEnvironment.PhotoPrintPath;
                }

                if (args.Contains(editAndReturnArgumentPhotoMaximizer))
                {
                    args.Remove(editAndReturnArgumentPhotoMaximizer);

                    _vm.ExternalEditorName = "Photo Maximizer";
                    App.ExitAndReturnTo = AppEnvironment.PhotoMaximizerPath;
                }
            }
            
            // Load document!

            const String dirtyAfterOpenArgument = "-dirty";

            var dirtyAfterOpen = false;

            if (args.Contains(dirtyAfterOpenArgument))
            {
                args.Remove(dirtyAfterOpenArgument);

                dirtyAfterOpen = true;
            }

            // Only the first remaining argument is used, and any later ones are ignored. With no
            // arguments left, nothing is opened.
            if (args.Count() >= 1)
            {
                var projectFileName = args.First();

                // A file is opened only when the view model accepts its name as an image and it
                // exists on disk. Otherwise the argument is ignored and no message is shown.
                if (_vm.IsAcceptableImageFile(projectFileName))
                {
                    if (File.Exists(projectFileName))
                    {
                        // An image opened while a return target is set counts as an external edit.
                        // HandleCanExecute then disables Save, Save As, sharing, Open and others,
                        // and enables the return commands.
                        if (!String.IsNullOrEmpty(App.ExitAndReturnTo))
                        {
                            _vm.IsEditingExternalImage = true;
                        }

                        if (dirtyAfterOpen)
                        {
                            // With "-dirty", the file is passed to the temp file manager through
                            // AddFileToDelete before it is opened.
                            AppUtil.TempFileManager.AddFileToDelete(projectFileName);
                        }

                        // "-dirty" is not a forced reload: the image opens as usual and is then
                        // marked as changed.
                        if (_vm.OpenProject(projectFileName, false, false) && dirtyAfterOpen && _vm.ActiveDocument != null)
                        {
                            _vm.ActiveDocument.SourceChanged();
                        }

                        // The usage event is logged whenever the file exists and is accepted, even
                        // when OpenProject returned false.
                        _vm.TryTrackEvent("c", "Open", "Cmdl", -1);
                    }
                }
            }
        }

        /// <summary>
        /// Lets the view model refuse the close through CloseProject. When App reports that it is
        /// exiting for a live update or after a failed activation, that check is skipped and the
        /// window closes without asking.
        /// </summary>
        private void HandleWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // If Application.Current is not an App, app is null and the close goes ahead without
            // asking the view model.
            var app = (Application.Current as App);

            if (app != null && (app.Helper.IsExitingForLiveUpdate || app.Helper.IsExitingForActivationFailed) == false)
            { 
                // Example: CloseProject returns false, so Cancel becomes true and the method
                // returns before ExitGlobalCommandLine. The window stays open.
                e.Cancel = !_vm.CloseProject();

                if (e.Cancel) return;
            }

            ExitGlobalCommandLine();
        }

        internal void ExitGlobalCommandLine()
        {
            if (!Calretec.Controls.DesktopBridgeHelpers.IsRunningAsUwp)
            {
                return;
            }
        }

        /// <summary>
        /// Accepts a drag only when it carries exactly one file whose name the view model accepts
        /// as an image. In that case the method returns and leaves Effects as WPF set them. Any
        /// other drag, such as several files or data that are not files, ends with Effects set to
        /// None. Handled is set first, so handlers further along the route do not see the event.
        /// </summary>
        private void HandleWindowDragOver(object sender, DragEventArgs e)
        {
            e.Handled = true;

            // The true argument lets GetData convert the data to the file drop format. The as cast
            // gives null for anything that is not a string array.
            var fileNames = e.Data.GetData(DataFormats.FileDrop, true) as string[];

            if (fileNames != null)
            {
                foreach (var fileName in fileNames)
                {
                    if (_vm.IsAcceptableImageFile(fileName) && 
                        fileNames.Length == 1)
                    {
                        return;
                    }
                }
            }

            e.Effects = DragDropEffects.None;
        }

        private void HandleWindowDrop(object sender, DragEventArgs e)
        {
            // Drops without file data are ignored. The single-file test from HandleWindowDragOver
            // is not repeated here, so a drop of several files still reaches the loop below.
            if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;

            var fileNames = e.Data.GetData(DataFormats.FileDrop, true) as string[];

            // The current project has to close first. If CloseProject returns false, nothing is
            // opened and the drop ends.
            if (!_vm.CloseProject()) return;

            // Opens only the first file the view model accepts, then breaks out of the loop; the
            // remaining files are ignored.
            foreach (var fileName in fileNames)
            {
                if (_vm.IsAcceptableImageFile(fileName))
                {
                    _vm.OpenProject(fileName, false, false);

                    _vm.TryTrackEvent("c", "Open", "Drag", -1);
                    
                    break;
                }
            }
        }

        /// <summary>
        /// Registers every command as a class handler on MainWindow, each with the same pair
        /// HandleExecute and HandleCanExecute; those handlers then tell the commands apart by
        /// identity. Class handlers apply to every MainWindow instance, so a command has to be
        /// listed here for the window to act on it. Adding a command means registering it here and
        /// either giving it a branch in both handlers or relying on the forwarding by name at their
        /// end.
        /// </summary>
        private static void InitializeCommands()
        {
            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.Open,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.Close,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.Save,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.SaveAs,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.Exit,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.About,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.OpenRecent,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.ClearRecentItems,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof (MainWindow),
                    ApplicationCommandsEx.RemoveFromRecentItems,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.CheckForUpdates,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.Undo,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.Redo,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.Home,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.Options,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.OpenUrl,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.Upgrade,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.Purchase,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.ActivateFullVersion,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.RegisterProduct,
                    HandleExecute,
                    HandleCanExecute);
            
            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.TechnicalSupport,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.CommunityHelp,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.Homepage,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.ToggleImageInfo,
                    HandleExecute,
                    HandleCanExecute);
            
            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.UserFeedback,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof (MainWindow),
                    ApplicationCommandsEx.Help,
                    HandleExecute,
                    HandleCanExecute);

            // Review and OurOtherProducts are registered only when the process runs under the
            // desktop bridge. Otherwise they never reach this window's handlers.
            if (Calretec.Controls.DesktopBridgeHelpers.IsRunningAsUwp)
            {
                CommandHelpers.RegisterCommandHandler(
                        typeof(MainWindow),
                        ApplicationCommandsEx.Review,
                        HandleExecute,
                        HandleCanExecute);

                CommandHelpers.RegisterCommandHandler(
                        typeof(MainWindow),
                        ApplicationCommandsEx.OurOtherProducts,
                        HandleExecute,
                        HandleCanExecute);
            }
            
            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.Explore,
                    HandleExecute,
                    HandleCanExecute);

            // external editor command

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.SaveAndReturnTo,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.CancelAndReturnTo,
                    HandleExecute,
                    HandleCanExecute);

            // share commands

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.Share,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.ShareWithInstaCards,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.ShareOnFacebook,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.ShareOnTwitter,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.ShareOnFlickr,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.ShareOnGooglePlus,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.SendMail,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.NextImage,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.PreviousImage,
                    HandleExecute,
                    HandleCanExecute);

            // Behavior!

            Calretec.Engine.Commands.BehaviorCommands.AllCommands.ForEach(
                    theCommand =>
                            {
                                // Each list item is cast to RoutedCommand. An item of another type
                                // would make the cast throw inside the static constructor, and the
                                // MainWindow type would then fail to initialise.
                                CommandHelpers.RegisterCommandHandler(
                                        typeof (MainWindow),
                                        (RoutedCommand) theCommand,
                                        HandleExecute,
                                        HandleCanExecute);
                            });

            // View menu!

            Calretec.Engine.Commands.ViewCommands.AllCommands.ForEach(
                    theCommand =>
                    {
                        // Unless a command from these lists matches one of the explicit branches,
                        // it reaches the forwarding at the end of HandleExecute. There, its
                        // RoutedUICommand name is the key passed to CommandTarget.
                        CommandHelpers.RegisterCommandHandler(
                                typeof(MainWindow),
                                (RoutedCommand) theCommand,
                                HandleExecute,
                                HandleCanExecute);
                    });

            // One resource!

            CommandHelpers.RegisterCommandHandler(
                    typeof (MainWindow),
                    ApplicationCommandsEx.OneSafeBackup,
                    HandleExecute,
                    HandleCanExecute);

            // Image commands

            CommandHelpers.RegisterCommandHandler(
                    typeof (MainWindow),
                    ApplicationCommandsEx.CreatePreset,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof (MainWindow),
                    ApplicationCommandsEx.BatchExport,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof (MainWindow),
                    ApplicationCommandsEx.RotateLeft,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof (MainWindow),
                    ApplicationCommandsEx.RotateRight,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.Print,
                    HandleExecute,
                    HandleCanExecute);

            CommandHelpers.RegisterCommandHandler(
                    typeof(MainWindow),
                    ApplicationCommandsEx.PrintEx,
                    HandleExecute,
                    HandleCanExecute);
            
            // image commands

            Calretec.Engine.Commands.ImageCommands.AllCommands.ForEach(
                    theCommand =>
                    {
                        CommandHelpers.RegisterCommandHandler(
                                typeof(MainWindow),
                                (RoutedCommand) theCommand,
                                HandleExecute,
                                HandleCanExecute);
                    });

            Calretec.Engine.Commands.ToolCommands.AllCommands.ForEach(
                    theCommand =>
                    {
                        // Commands added by these loops must also be RoutedUICommand instances.
                        // The forwarding at the end of both handlers casts e.Command to
                        // RoutedUICommand to read its Name.
                        CommandHelpers.RegisterCommandHandler(
                                typeof(MainWindow),
                                (RoutedCommand) theCommand,
                                HandleExecute,
                                HandleCanExecute);
                    });
        }

        /// <summary>
        /// Shows a dialog modally with this window as its owner and returns the ShowDialog result.
        /// AllowDrop on this window is off while the dialog is open and is set back on when the
        /// using block ends, even if ShowDialog throws.
        /// </summary>
        Boolean? ShowWindowAsModalWithOwner(Window window)
        {
            using (new AllowDropOnWindowPlace(this))
            {
                window.Owner = this;
                return window.ShowDialog();
            }
        }

        MessageDialogResult ShowMessageDialogAsModalWithOwner(
                String content,
                String title = null,
                String noticeText = null,
                String replyPrimaryText = null,
                String replySecondaryText = null,
                String replyOptionalText = null,
                String replyText = null,
                Object userState = null)
        {
            // For this dialog, the element whose drop is switched off and the owner are both
            // Application.Current.MainWindow, not this instance. With no current application both
            // are null, so AllowDrop is left unchanged.
            using (new AllowDropOnWindowPlace(Application.Current == null ? null : Application.Current.MainWindow))
            {
                // A null or empty title falls back to the view model's AppName. The dialog's
                // result goes back to the caller as the reply that was chosen.
                return SimpleMessageDialog.Show(
                        Application.Current == null ? null : Application.Current.MainWindow,
                        content,
                        String.IsNullOrEmpty(title) ? _vm.AppName : title,
                        noticeText,
                        replyPrimaryText,
                        replySecondaryText, replyOptionalText, replyText, userState);
            }
        }

        /// <summary>
        /// Carries out every registered command. The sender is the MainWindow the class handler
        /// fired on, and its _vm field supplies the view model. Branches are tested in turn by
        /// command identity and each ends with return; most call one view model method, log a usage
        /// event with TryTrackEvent and set Handled. Commands with no branch are passed by name to
        /// the active view model at the end.
        /// </summary>
        private static void HandleExecute(Object sender, ExecutedRoutedEventArgs e)
        {
            // Nothing runs once the application object is gone.
            if (Application.Current == null) return;

            var mainWindow = sender as MainWindow;
            var vm = mainWindow._vm;

            if (e.Command == ApplicationCommandsEx.Open || e.Command == ApplicationCommandsEx.OpenRecent)
            {
                // Open and OpenRecent both pass the parameter on as a file name; a plain Open
                // passes null. The event label is "Recent" only when the command came with a
                // parameter.
                vm.OpenProject(e.Parameter as String, false, false);

                vm.TryTrackEvent("c", "Open", e.Parameter == null ? null : "Recent", -1);

                e.Handled = true;

                return;
            }

            // About, ActivateFullVersion, OurOtherProducts and Review are marked handled with no
            // other action, which stops them from routing further.
            if (e.Command == ApplicationCommandsEx.About)
            {
                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.ClearRecentItems)
            {
                vm.ClearRecentItems();

                vm.TryTrackEvent("c", "ClearRecent", null, -1);
                
                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.RemoveFromRecentItems)
            {
                vm.RemoveRecentItem(e.Parameter as String);

                vm.TryTrackEvent("c", "RemoveRecent", null, -1);

                e.Handled = true;

                return;
            }

            // Starts the external backup app with "-oneclick" when its path is set and the file
            // exists. Otherwise it logs NotInstalled and opens the URL from Settings.
            if (e.Command == ApplicationCommandsEx.OneSafeBackup)
            {
                if (!String.IsNullOrEmpty(AppEnvironment.OneSafeBackupPath) &&
                    File.Exists(AppEnvironment.OneSafeBackupPath))
                {
                    vm.TryTrackEvent("c", "OneSafeBackup", "Run", -1);

                    AppUtil.BeginRunApp(AppEnvironment.OneSafeBackupPath, "-oneclick");
                }
                else
                {
                    vm.TryTrackEvent("c", "OneSafeBackup", "NotInstalled", -1);

                    AppUtil.OpenUrl(Settings.Default.OneSafeBackupUrl);
                }

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.Undo)
            {
                // While the watermark tool is active and one of its text items is being edited,
                // undo belongs to that item's RichTextBox. Handled is set even when the box has
                // nothing to undo, so the document undo below is skipped in that state.
                // HandleCanExecute reports the box's CanUndo for the same case.
                var externalWatermarkTool = vm.ActiveTool as WatermarkTool;

                if (externalWatermarkTool != null)
                {
                    var watermarkBehavior = externalWatermarkTool.DataContext as WatermarkBehavior;

                    if (watermarkBehavior != null && watermarkBehavior.EditingItem != null)
                    {
                        if (watermarkBehavior.EditingItem.RichTextBox.CanUndo)
                        {
                            watermarkBehavior.EditingItem.RichTextBox.Undo();
                        }

                        e.Handled = true;
                    }
                }

                // Handled is still false here unless the watermark branch took over. The document
                // undo then needs a non-null ActiveViewModel, which HandleCanExecute checks before
                // it enables Undo.
                if (e.Handled) return;

                vm.ActiveViewModel.Document.Undo();

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.Redo)
            {
                // Same split as Undo: a watermark text item being edited gets the redo; otherwise
                // the document does.
                var externalWatermarkTool = vm.ActiveTool as WatermarkTool;

                if (externalWatermarkTool != null)
                {
                    var watermarkBehavior = externalWatermarkTool.DataContext as WatermarkBehavior;

                    if (watermarkBehavior != null && watermarkBehavior.EditingItem != null)
                    {
                        if (watermarkBehavior.EditingItem.RichTextBox.CanRedo)
                        {
                            watermarkBehavior.EditingItem.RichTextBox.Redo();
                        }

                        e.Handled = true;
                    }
                }

                if (e.Handled) return;

                vm.ActiveViewModel.Document.Redo();

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.OpenUrl)
            {
                AppUtil.OpenUrl(e.Parameter as String);

                e.Handled = true;

                return;
            }

            // Close and Home both call CloseProject and ignore its result. HandleCanExecute
            // enables them only when there is a project file name and no external edit.
            if (e.Command == ApplicationCommandsEx.Close)
            {
                vm.CloseProject();

                vm.TryTrackEvent("c", "Close", null, -1);

                e.Handled = true;

                return;
            }
            
            if (e.Command == ApplicationCommandsEx.Help)
            {
                AppUtil.OpenUrl(LocalizedSettingsHelper.GetSetting("HelpPageUrl"));

                vm.TryTrackEvent("c", "Help", null, -1);

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.Home)
            {
                vm.CloseProject();

                vm.TryTrackEvent("c", "Home", null, -1);

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.Save)
            {
                // Save uses Export(false) and Save As uses Export(true). Both are disabled during
                // an external edit, where SaveAndReturnTo takes their place.
                vm.Export(false);

                vm.TryTrackEvent("c", "Save", null, -1);

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.SaveAs)
            {
                // Save As exports to a file the user picks; Save writes over the open image.
                vm.Export(true);

                vm.TryTrackEvent("c", "SaveAs", null, -1);

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.BatchExport)
            {
                // Handled is set before the licence test, so both the non-pro prompt and the batch
                // run count as handled.
                e.Handled = true;

                if (vm.IsPro == false)
                {
                    var buyStoreUriSetting = String.Empty;

                    var result = mainWindow.ShowMessageDialogAsModalWithOwner(
                            StringTable.FeatureAvailableInPremium,
                            null,
                            Engine.Properties.StringTable.PremiumRibbon_Purchase + buyStoreUriSetting,
                            StringTable.SaveAnyChanges_Cancel,
                            String.Empty);

                    // Only the Yes (purchase) reply opens the buy page. Any other reply, including
                    // the cancel reply, ends without further action.
                    if (result == MessageDialogResult.Yes)
                    {
                        AppUtil.OpenUrl(LocalizedSettingsHelper.GetSetting("BuyPageUrl"));

                        vm.TryTrackEvent("c", "BatchNonPro", null, -1);
                    }

                    return;
                }
                else
                {
                    vm.BatchExport(false);

                    vm.TryTrackEvent("c", "Batch", null, -1);

                    return;
                }
            }

            // The parameter names the share target. Six known names map to paths from
            // AppEnvironment and are shared with a fixed tool name string as the second argument.
            // Any other string is taken as an executable path and shared on its own. Every
            // comparison casts e.Parameter to String, so the parameter must be a string or null;
            // null matches nothing, shares nothing and is still marked handled.
            if (e.Command == ApplicationCommandsEx.Share)
            {
                string executable = null;

                if ((String) e.Parameter == "PhotoClip")
                {
                    executable = AppEnvironment.PhotoClipPath;
                }
                else if ((String) e.Parameter == "PhotoEraser")
                {
                    executable = AppEnvironment.PhotoEraserPath;
                }
                else if ((String) e.Parameter == "PhotoFocus")
                {
                    executable = AppEnvironment.PhotoFocusPath;
                }
                else if ((String) e.Parameter == "PhotoEditor")
                {
                    executable = AppEnvironment.PhotoEditorPath;
                }
                else if ((String) e.Parameter == "PhotoMaximizer")
                {
                    executable = AppEnvironment.PhotoMaximizerPath;
                }
                else if ((String) e.Parameter == "PhotoDenoise")
                {
                    executable = AppEnvironment.PhotoDenoisePath;
                }
                else if (e.Parameter is String)
                {
                    var toolName = (String) e.Parameter;

                    vm.ShareExternalTool(toolName);

                    // The event label is only the file name part of the tool path.
                    vm.TryTrackEvent("c", "Share", System.IO.Path.GetFileName(toolName), -1);

                    e.Handled = true;

                    return;
                }

                // A known name whose AppEnvironment path is null shares nothing. HandleCanExecute
                // disables the command when the resolved path is empty or the file is missing.
                if (executable != null)
                {
                    vm.ShareExternalTool(executable, "PhotoEditor");

                    vm.TryTrackEvent("c", "Share", (String) e.Parameter, -1);
                }

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.SaveAndReturnTo)
            {
                // Passes the return target read from the command line to the view model.
                // HandleCanExecute allows this only during an external edit with unsaved changes.
                vm.SaveAndReturnTo(App.ExitAndReturnTo);

                vm.TryTrackEvent("c", "EditImage", null, -1);
                
                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.CancelAndReturnTo)
            {
                // Closes the project through ReallyCloseProject, then shuts the application down
                // with exit code -1.
                vm.ReallyCloseProject();

                vm.TryTrackEvent("c", "EditImageCancel", null, -1);

                if (Application.Current != null) Application.Current.Shutdown(-1);

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.ShareWithInstaCards)
            {
                vm.ShareInstaCards();

                vm.TryTrackEvent("c", "Share", "InstaCards", -1);

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.ShareOnFacebook)
            {
                vm.ShareFacebook();

                vm.TryTrackEvent("c", "Share", "Facebook", -1);

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.ShareOnTwitter)
            {
                vm.ShareTwitter();

                vm.TryTrackEvent("c", "Share", "Twitter", -1);

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.ShareOnFlickr)
            {
                vm.ShareFlickr();

                vm.TryTrackEvent("c", "Share", "Flickr", -1);

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.SendMail)
            {
                vm.SendMailAsync();

                vm.TryTrackEvent("c", "Share", "Email", -1);

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.ActivateFullVersion)
            {
                e.Handled = true;

                return;
            }

            // The premium overlay's Activate button (003 PremiumAdorner): the licence check's
            // activation window, which offers to buy (the buy page) or to close. It changes no
            // licence state; a key would need the licence server.
            if (e.Command == ImageCommands.Activate)
            {
                var app = (Application.Current as App);

                mainWindow.ShowWindowAsModalWithOwner(new SerializationDialog(app.Helper.ProductName, app.LicenseInformation,
                        LocalizedSettingsHelper.GetSetting("BuyPageUrl"), StringTable.FeatureAvailableInPremium));

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.Upgrade)
            {
                // Each page command from here to Homepage opens one URL setting from
                // LocalizedSettingsHelper and logs one event. TechnicalSupport, CommunityHelp,
                // UserFeedback and Homepage are enabled only when their URL setting is non-empty;
                // Upgrade and Purchase are disabled in HandleCanExecute.
                AppUtil.OpenUrl(LocalizedSettingsHelper.GetSetting("UpgradePageUrl"));

                vm.TryTrackEvent("c", "Upgrade", null, -1);

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.Purchase)
            {
                AppUtil.OpenUrl(LocalizedSettingsHelper.GetSetting("BuyPageUrl"));

                vm.TryTrackEvent("c", "Buy", null, -1);

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.TechnicalSupport)
            {
                AppUtil.OpenUrl(LocalizedSettingsHelper.GetSetting("TechnicalSupportPageUrl"));

                vm.TryTrackEvent("c", "Support", null, -1);

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.CommunityHelp)
            {
                AppUtil.OpenUrl(LocalizedSettingsHelper.GetSetting("CommunityHelpPageUrl"));

                vm.TryTrackEvent("c", "Community", null, -1);

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.UserFeedback)
            {
                AppUtil.OpenUrl(LocalizedSettingsHelper.GetSetting("UserFeedbackPageUrl"));

                vm.TryTrackEvent("c", "Feedback", null, -1);

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.RegisterProduct)
            {
                var app = (Application.Current as App);

                // Uses online registration when the helper reports it available, and otherwise
                // opens the register page. HandleCanExecute follows the same split: it always
                // enables the command in the first case, and in the second only when a register
                // URL is set.
                if (app.Helper.IsOLRAvailable)
                {
                    app.Helper.OnLineRegister(true);
                }
                else
                {
                    AppUtil.OpenUrl(LocalizedSettingsHelper.GetSetting("RegisterPageUrl"));
                }

                vm.TryTrackEvent("c", "Register", null, -1);

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.Homepage)
            {
                AppUtil.OpenUrl(LocalizedSettingsHelper.GetSetting("HomepageUrl"));

                vm.TryTrackEvent("c", "HomepageUrl", null, -1);

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.CheckForUpdates)
            {
                var app = Application.Current as App;

                // Only an App instance can run the check. Without one, the command is still marked
                // handled and nothing is logged.
                if (app != null)
                {
                    app.Helper.CheckForUpdates(false);

                    vm.TryTrackEvent("c", "CheckUpdate", null, -1);
                }

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.Exit)
            {
                var confirmToClose = false;

                // Exit goes through CloseProject first. Only when it returns true is the event
                // marked handled and the application shut down. When it returns false, Handled
                // stays false and only the Cancel event is logged.
                if (vm.CloseProject())
                {
                    confirmToClose = true;

                    e.Handled = true;

                    if (Application.Current != null) Application.Current.Shutdown();
                }
                
                vm.TryTrackEvent("c", "Exit", confirmToClose ? "OK" : "Cancel", -1);
                
                // specifically return!

                return;
            }

            if (e.Command == ApplicationCommandsEx.Options)
            {
                // The options dialog gets the view model and is shown modally over this window,
                // with drop switched off meanwhile.
                mainWindow.ShowWindowAsModalWithOwner(new OptionsDialog(vm));

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.RotateLeft)
            {
                vm.RotateLeft();

                vm.TryTrackEvent("c", "Image", "RotateLeft", -1);

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.RotateRight)
            {
                vm.RotateRight();

                vm.TryTrackEvent("c", "Image", "RotateRight", -1);

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.OurOtherProducts)
            {
                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.Review)
            {
                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.PreviousImage)
            {
                // With no previous file, the method returns without setting Handled, so the
                // command keeps routing. HandleCanExecute tests the same property before it
                // enables the command.
                if (vm.PreviousFile == null) return;

                // Assigning CurrentFile moves the view model to the previous file. GC.Collect then
                // forces a full blocking collection, and WaitForPendingFinalizers blocks until the
                // finalizers it queued have run.
                vm.CurrentFile = vm.PreviousFile;

                GC.Collect();
                GC.WaitForFullGCComplete();
                GC.WaitForPendingFinalizers();

                e.Handled = true;

                vm.TryTrackEvent("c", "App", "Previous", -1);

                return;
            }

            if (e.Command == ApplicationCommandsEx.NextImage)
            {
                if (vm.NextFile == null) return;

                // Mirrors PreviousImage, using NextFile and the same forced collection.
                vm.CurrentFile = vm.NextFile;

                GC.Collect();
                GC.WaitForFullGCComplete();
                GC.WaitForPendingFinalizers();

                e.Handled = true;

                vm.TryTrackEvent("c", "App", "Next", -1);

                return;
            }

            if (e.Command == ApplicationCommandsEx.ToggleImageInfo)
            {
                // Flips the image info flag. The command is always enabled, except while an
                // external editor is being waited for.
                vm.AreImageInfoVisible = !vm.AreImageInfoVisible;

                vm.TryTrackEvent("c", "ImageInfo", null, -1);

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.CreatePreset)
            {
                // Delegates to the active view model's CreatePresetCommand. HandleCanExecute asks
                // that same command's CanExecute and requires an ActiveViewModel.
                vm.ActiveViewModel.CreatePresetCommand.Execute(null);

                return;
            }

            if (e.Command == ApplicationCommandsEx.Explore)
            {
                // The parameter is opened as a URL and also logged as the event action under
                // category "w". The label tells whether a document was open.
                AppUtil.OpenUrl((String) e.Parameter);

                vm.TryTrackEvent(
                        "w",
                        (String) e.Parameter,
                        vm.DocumentService.ActiveDocument == null ? "Home" : "OpenedProject",
                        -1);

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.Print)
            {
                // Print calls PrintNow and PrintEx calls PrintDialog. PrintEx is enabled only when
                // a print tool path is set.
                vm.PrintNow();

                vm.TryTrackEvent("c", "File", "Print", -1);

                e.Handled = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.PrintEx)
            {
                vm.PrintDialog();

                vm.TryTrackEvent("c", "File", "PrintAdv", -1);

                e.Handled = true;

                return;
            }

            // Every command not matched above is passed on by name. The RoutedUICommand Name is
            // the key handed to CommandTarget.Execute, so renaming a command changes which target
            // action receives it.
            var commandText = ((RoutedUICommand) e.Command).Name;
            // redirect commands to FreeEditorViewModel!

            if (vm.ActiveViewModel == null) return;

            // This chain only logs usage events for some names; the forwarding below runs for
            // every name, whether listed or not. Example: a command named "FlipVerticalCommand"
            // logs Edit/FlipVertical and is then passed to CommandTarget.
            if (commandText == "RotateRightCommand")
            {
                vm.TryTrackEvent("c", "Edit", "RotateRight", -1);
            }
            else if (commandText == "ZoomInCommand")
            {
                vm.TryTrackEvent("c", "Edit", "ZoomInCommand", -1);
            }
            else if (commandText == "RotateLeftCommand")
            {
                vm.TryTrackEvent("c", "Edit", "RotateLeft", -1);
            }
            else if (commandText == "FlipHorizontalCommand")
            {
                vm.TryTrackEvent("c", "Edit", "FlipHorizontal", -1);
            }
            else if (commandText == "FlipVerticalCommand")
            {
                vm.TryTrackEvent("c", "Edit", "FlipVertical", -1);
            }
            else if (commandText == "ZoomOutCommand")
            {
                vm.TryTrackEvent("c", "Edit", "ZoomOut", -1);
            }
            else if (commandText == "ModeOne")
            {
                vm.TryTrackEvent("c", "Mode", "One", -1);
            }
            else if (commandText == "ModeTwo")
            {
                vm.TryTrackEvent("c", "Mode", "Two", -1);
            }
            else if (commandText == "ModeThree")
            {
                vm.TryTrackEvent("c", "Mode", "Three", -1);
            }
            else if (commandText == "UiModeDefault")
            {
                vm.TryTrackEvent("c", "Mode", "Default", -1);
            }
            else if (commandText == "UiModeLite")
            {
                vm.TryTrackEvent("c", "UiModeLite", null, -1);
            }
            else if (commandText == "UiModePro")
            {
                vm.TryTrackEvent("c", "ModePro", null, -1);
            }

            // When there is no active view model, the method has already returned above with
            // Handled false, so the command keeps routing.
            vm.ActiveViewModel.CommandTarget.Execute(commandText, e.Parameter);

            e.Handled = true;
        }

        /// <summary>
        /// Decides availability for every registered command. CanExecute starts true, and each
        /// branch narrows it and returns; a pending external editor disables everything first.
        /// Order matters only for that first test, since each later branch matches distinct
        /// commands. Commands without a branch take the active view model's
        /// CommandTarget.CanExecute by name, or false when there is no active view model.
        /// </summary>
        private static void HandleCanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            // With no application object, CanExecute keeps its WPF default of false.
            if (Application.Current == null) return;

            var vm = (sender as MainWindow)._vm;

            e.CanExecute = true;

            // While the view model waits for an external editor, every command here is disabled,
            // including Exit and Options.
            if (vm.IsWaitingExternalEditor)
            {
                e.CanExecute = false;
                
                return;
            }

            if (e.Command == ApplicationCommandsEx.ClearRecentItems)
            {
                // Only the setting's presence is tested, so a recent list that exists but is empty
                // still enables the command.
                e.CanExecute = Settings.Default.RecentDocuments != null;

                return;
            }

            if (e.Command == ApplicationCommandsEx.RemoveFromRecentItems)
            {
                e.CanExecute = e.Parameter != null;

                return;
            }

            if (e.Command == ApplicationCommandsEx.Undo)
            {
                // Document undo is allowed when a view model exists, its document can undo and the
                // crop tool is not active. Two tool lookups are used: vm.ToolService.ActiveTool
                // for the crop test and vm.ActiveTool for the watermark test.
                e.CanExecute =
                        vm.ActiveViewModel != null &&
                        vm.ActiveViewModel.Document.CanUndo && 
                        vm.ToolService.ActiveTool is CropTool == false;

                var watermarkTool = vm.ActiveTool as WatermarkTool;

                if (watermarkTool == null) return;
                
                var watermarkBehavior = watermarkTool.DataContext as WatermarkBehavior;

                if (watermarkBehavior == null || watermarkBehavior.EditingItem == null) return;

                // While a watermark text item is being edited, its RichTextBox alone decides,
                // overriding the crop and document tests above. This matches where HandleExecute
                // sends the undo.
                e.CanExecute = watermarkBehavior.EditingItem.RichTextBox.CanUndo;

                return;
            }

            if (e.Command == ApplicationCommandsEx.Redo)
            {
                e.CanExecute =
                        vm.ActiveViewModel != null && vm.ActiveViewModel.Document.CanRedo &&
                        vm.ToolService.ActiveTool is CropTool == false;

                var watermarkTool = vm.ActiveTool as WatermarkTool;

                if (watermarkTool == null) return;

                var watermarkBehavior = watermarkTool.DataContext as WatermarkBehavior;

                if (watermarkBehavior == null || watermarkBehavior.EditingItem == null) return;

                e.CanExecute = watermarkBehavior.EditingItem.RichTextBox.CanRedo;

                return;
            }

            if (e.Command == ApplicationCommandsEx.Save || e.Command == ApplicationCommandsEx.SaveAs)
            {
                // Save and Save As need an open document and are off during an external edit,
                // where the return commands apply instead.
                e.CanExecute = !vm.IsEditingExternalImage && vm.ActiveDocument != null;

                return;
            }

            if (e.Command == ApplicationCommandsEx.SaveAndReturnTo)
            {
                // Saving back needs an external edit, a document, a return target and unsaved
                // changes. Cancelling back needs the same without the unsaved test, so it stays
                // available for an unchanged image.
                e.CanExecute =
                        vm.IsEditingExternalImage && vm.ActiveDocument != null && !String.IsNullOrEmpty(App.ExitAndReturnTo) && vm.IsProjectDirty;

                return;
            }

            if (e.Command == ApplicationCommandsEx.CancelAndReturnTo)
            {
                e.CanExecute = vm.IsEditingExternalImage && vm.ActiveDocument != null && !String.IsNullOrEmpty(App.ExitAndReturnTo);

                return;
            }

            if (e.Command == ApplicationCommandsEx.BatchExport)
            {
                e.CanExecute = !vm.IsEditingExternalImage && vm.ActiveDocument != null;

                return;
            }

            if (e.Command == ApplicationCommandsEx.RotateRight)
            {
                e.CanExecute = vm.ActiveDocument != null;

                return;
            }

            if (e.Command == ApplicationCommandsEx.RotateLeft)
            {
                e.CanExecute = vm.ActiveDocument != null;

                return;
            }

            if (e.Command == ApplicationCommandsEx.Print)
            {
                e.CanExecute = !vm.IsEditingExternalImage && vm.ActiveDocument != null;

                // Print is off while the crop tool is active. That test runs only when an active
                // view model exists.
                if (vm.ActiveViewModel != null && vm.ToolService.ActiveTool is CropTool)
                {
                    e.CanExecute = false;
                }

                return;
            }

            if (e.Command == ApplicationCommandsEx.CreatePreset)
            {
                e.CanExecute = vm.ActiveViewModel != null && vm.ActiveViewModel.CreatePresetCommand.CanExecute(null);

                return;
            }

            if (e.Command == ApplicationCommandsEx.Help)
            {
                e.CanExecute = !String.IsNullOrEmpty(LocalizedSettingsHelper.GetSetting("HelpPageUrl")); 

                return;
            }

            if (e.Command == ApplicationCommandsEx.PrintEx)
            {
                e.CanExecute = !vm.IsEditingExternalImage && vm.ActiveDocument != null && !String.IsNullOrEmpty(AppEnvironment.PhotoPrintPath);

                return;
            }

            if (e.Command == ApplicationCommandsEx.Exit)
            {
                e.CanExecute = true;

                return;
            }
            
            if (e.Command == ApplicationCommandsEx.ToggleImageInfo)
            {
                e.CanExecute = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.OneSafeBackup)
            {
                e.CanExecute = !vm.IsEditingExternalImage;

                return;
            }

            if (e.Command == ApplicationCommandsEx.OpenUrl)
            {
                e.CanExecute = e.Parameter != null;

                return;
            }
            
            if (e.Command == ApplicationCommandsEx.Explore)
            {
                e.CanExecute = e.Parameter != null;

                return;
            }

            if (e.Command == ApplicationCommandsEx.Share)
            {
                string executable = null;

                // Each known name is checked through CheckPathAndVersion with its own Version
                // value, and its path is kept only when that call returns true. The first known
                // name maps straight to null, so the final test leaves it disabled.
                if ((String) e.Parameter == "PhotoClip")
                {
                    executable = null;
                }
                else if ((String) e.Parameter == "PhotoEraser")
                {
                    executable = AppEnvironment.CheckPathAndVersion(AppEnvironment.PhotoEraserPath, new Version("7.0")) ? AppEnvironment.PhotoEraserPath : null;
                }
                else if ((String) e.Parameter == "PhotoFocus")
                {
                    executable = AppEnvironment.CheckPathAndVersion(AppEnvironment.PhotoFocusPath, new Version("3.5")) ? AppEnvironment.PhotoFocusPath : null;
                }
                else if ((String) e.Parameter == "PhotoEditor")
                {
                    executable = AppEnvironment.CheckPathAndVersion(AppEnvironment.PhotoEditorPath, new Version("1.5")) ? AppEnvironment.PhotoEditorPath : null;
                }
                else if ((String) e.Parameter == "PhotoMaximizer")
                {
                    executable = AppEnvironment.CheckPathAndVersion(AppEnvironment.PhotoMaximizerPath, new Version("4.0")) ? AppEnvironment.PhotoMaximizerPath : null;
                }
                else if ((String) e.Parameter == "PhotoDenoise")
                {
                    executable = AppEnvironment.CheckPathAndVersion(AppEnvironment.PhotoDenoisePath, new Version("1.0")) ? AppEnvironment.PhotoDenoisePath : null;
                }
                else if (e.Parameter is String)
                {
                    // Any other string is taken as the path itself, and the final test needs it to
                    // exist as a file.
                    executable = (String) e.Parameter;
                }

                // Example: the parameter names a known tool whose path passes CheckPathAndVersion
                // and exists, a document is open and there is no external edit, so the command is
                // enabled. If CheckPathAndVersion fails, executable is null and the command is
                // disabled.
                e.CanExecute = !vm.IsEditingExternalImage && vm.ActiveDocument != null && !String.IsNullOrEmpty(executable) && File.Exists(executable);

                return;
            }

            if (e.Command == ApplicationCommandsEx.ShareWithInstaCards)
            {
                e.CanExecute = !vm.IsEditingExternalImage && vm.ActiveDocument != null && !String.IsNullOrEmpty(AppEnvironment.InstaCardsPath);

                return;
            }

            if (e.Command == ApplicationCommandsEx.ShareOnFacebook)
            {
                e.CanExecute = !vm.IsEditingExternalImage && vm.ActiveDocument != null && !String.IsNullOrEmpty(Settings.Default.FacebookAppId);

                return;
            }

            if (e.Command == ApplicationCommandsEx.ShareOnGooglePlus)
            {
                // This share target is always disabled.
                e.CanExecute = false;

                return;
            }

            if (e.Command == ApplicationCommandsEx.ShareOnTwitter)
            {
                // Each service share needs its matching Settings keys to be non-empty, as well as
                // an open document and no external edit.
                e.CanExecute = !vm.IsEditingExternalImage && vm.ActiveDocument != null &&
                               !String.IsNullOrEmpty(Settings.Default.TwitterConsumerKey) &&
                               !String.IsNullOrEmpty(Settings.Default.TwitterConsumerSecret);

                return;
            }

            if (e.Command == ApplicationCommandsEx.ShareOnFlickr)
            {
                e.CanExecute = !vm.IsEditingExternalImage && vm.ActiveDocument != null && !String.IsNullOrEmpty(Settings.Default.FlickrAppKey) &&
                               !String.IsNullOrEmpty(Settings.Default.FlickrAppSecret);
                
                return;
            }

            if (e.Command == ApplicationCommandsEx.SendMail)
            {
                e.CanExecute = !vm.IsEditingExternalImage && vm.ActiveDocument != null;

                return;
            }

            if (e.Command == ApplicationCommandsEx.NewProject)
            {
                e.CanExecute = !vm.IsEditingExternalImage;

                return;
            }

            if (e.Command == ApplicationCommandsEx.Open || e.Command == ApplicationCommandsEx.OpenRecent)
            {
                var fileName = e.Parameter as String;

                // A null or empty file name enables plain Open. A given name must exist as a file,
                // so a recent item whose file is gone shows as disabled.
                e.CanExecute = !vm.IsEditingExternalImage && (String.IsNullOrEmpty(fileName) || File.Exists(fileName));

                return;
            }

            if (e.Command == ApplicationCommandsEx.Close || e.Command == ApplicationCommandsEx.Home)
            {
                // Close and Home need a project file name, not only an active document.
                e.CanExecute = !vm.IsEditingExternalImage && !String.IsNullOrEmpty(vm.ProjectFileName);

                return;
            }

            if (e.Command == ApplicationCommandsEx.About)
            {
                e.CanExecute = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.CheckForUpdates)
            {
                var app = (Application.Current as App);

                // Update checks need the live update helper and a 32-bit process; a 64-bit process
                // always disables the command.
                e.CanExecute = app.Helper.IsLiveUpdateAvailable && !Environment.Is64BitProcess;

                return;
            }

            if (e.Command == ApplicationCommandsEx.Options)
            {
                e.CanExecute = true;

                return;
            }

            if (e.Command == ApplicationCommandsEx.Upgrade)
            {
                e.CanExecute = false;

                return;
            }

            if (e.Command == ApplicationCommandsEx.Purchase ||
                e.Command == ApplicationCommandsEx.ActivateFullVersion)
            {
                var app = (Application.Current as App);

                // True only for ActivateFullVersion with licence information that is a trial or
                // has no data. For Purchase the first term is false, so Purchase is disabled.
                e.CanExecute = e.Command == ApplicationCommandsEx.ActivateFullVersion
                               && app.LicenseInformation != null
                               && (app.LicenseInformation.IsTrial || app.LicenseInformation.HasNoData);

                return;
            }

            if (e.Command == ApplicationCommandsEx.Homepage)
            {
                e.CanExecute = !String.IsNullOrEmpty(LocalizedSettingsHelper.GetSetting("HomepageUrl"));

                return;
            }

            if (e.Command == ApplicationCommandsEx.RegisterProduct)
            {
                var app = (Application.Current as App);

                if (app.Helper.IsOLRAvailable)
                {
                    e.CanExecute = true;

                    return;
                }

                e.CanExecute = !String.IsNullOrEmpty(LocalizedSettingsHelper.GetSetting("RegisterPageUrl"));

                return;
            }

            if (e.Command == ApplicationCommandsEx.TechnicalSupport)
            {
                e.CanExecute = !String.IsNullOrEmpty(LocalizedSettingsHelper.GetSetting("TechnicalSupportPageUrl"));

                return;
            }

            if (e.Command == ApplicationCommandsEx.CommunityHelp)
            {
                e.CanExecute = !String.IsNullOrEmpty(LocalizedSettingsHelper.GetSetting("CommunityHelpPageUrl"));

                return;
            }

            if (e.Command == ApplicationCommandsEx.UserFeedback)
            {
                e.CanExecute = !String.IsNullOrEmpty(LocalizedSettingsHelper.GetSetting("UserFeedbackPageUrl"));

                return;
            }

            if (e.Command == ApplicationCommandsEx.PreviousImage)
            {
                // Previous and Next are off during an external edit and whenever the matching
                // neighbour property is null.
                e.CanExecute = !vm.IsEditingExternalImage && vm.PreviousFile != null;

                return;
            }

            if (e.Command == ApplicationCommandsEx.NextImage)
            {
                e.CanExecute = !vm.IsEditingExternalImage && vm.NextFile != null;

                return;
            }

            if (e.Command == ApplicationCommandsEx.OurOtherProducts)
            {
                // These two follow the same desktop bridge check that decided whether they were
                // registered. Review also needs a ProductId setting.
                e.CanExecute = DesktopBridgeHelpers.IsRunningAsUwp;

                return;
            }

            if (e.Command == ApplicationCommandsEx.Review)
            {
                e.CanExecute = DesktopBridgeHelpers.IsRunningAsUwp && !String.IsNullOrEmpty(Settings.Default.ProductId);

                return;
            }

            // redirect commands to FreeEditorViewModel!

            var commandText = ((RoutedUICommand) e.Command).Name;

            if (vm.ActiveViewModel != null)
            {
                // Forwarded commands ask CommandTarget.CanExecute with the same name and parameter
                // that HandleExecute passes to Execute, so both sides use one key.
                e.CanExecute = vm.ActiveViewModel.CommandTarget.CanExecute(commandText, e.Parameter);
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void HandleMainWindowActivated(Object sender, RoutedEventArgs e)
        {
            // Forces a garbage collection each time this handler runs.
            GC.Collect();
        }

        /// <summary>
        /// Goes through the Homepage routed command instead of opening the URL directly, so the
        /// same CanExecute test (a non-empty homepage URL) and the usage logging apply. With a null
        /// target, WPF routes the command from the element that has keyboard focus, so it reaches
        /// this window's class handler when focus is inside the window.
        /// </summary>
        private void HandleHelpClick(Object sender, RoutedEventArgs e)
        {
            if (!ApplicationCommandsEx.Homepage.CanExecute(null, null)) return;

            ApplicationCommandsEx.Homepage.Execute(null, null);
        }

        void btnStop_Click(object sender, RoutedEventArgs e)
        {
            // Reads the view model from DataContext, the same object stored in _vm, and sets its
            // BatchIsCancellationRequested flag. This handler does not wait for the batch to stop.
            var vm = (DataContext as FreeEditorShellViewModel);
            
            vm.BatchIsCancellationRequested = true;
        }

        private void Header_MouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            // A double click toggles between normal and maximized and is marked handled. A single
            // press starts a window drag with DragMove, which needs the left button to be down, as
            // it is in this handler.
            if (e.ClickCount == 2)
            {
                e.Handled = true;
                
                // Any state other than Normal goes back to Normal, including Minimized.
                if (WindowState == WindowState.Normal)
                {
                    WindowState = WindowState.Maximized;
                }
                else
                {
                    WindowState = WindowState.Normal;
                }
            }
            else
            {
                DragMove();
            }
        }

        private void BtnCloseClick(Object sender, RoutedEventArgs e)
        {
            // Close raises Closing, so HandleWindowClosing can still cancel it through
            // CloseProject.
            Close();
        }

        private void BtnMaximizeRestoreClick(Object sender, RoutedEventArgs e)
        {
            // Same toggle as the header double click: Normal becomes Maximized, and any other
            // state becomes Normal.
            if (WindowState == WindowState.Normal)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                WindowState = WindowState.Normal;
            }
        }

        private void BtnMinimizeClick(Object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Turns AllowDrop off on an element for the length of a using block and back on in
        /// Dispose. A null element makes both steps do nothing. Dispose always sets true rather
        /// than the earlier value, so the element accepts drops afterwards whatever it allowed
        /// before.
        /// </summary>
        private sealed class AllowDropOnWindowPlace : IDisposable
        {
            private readonly UIElement _element;

            public AllowDropOnWindowPlace(UIElement element)
            {
                if (element == null) return;

                _element = element;
                _element.AllowDrop = false;
            }

            public void Dispose()
            {
                if (_element == null) return;

                _element.AllowDrop = true;
            }
        }
    }
}
