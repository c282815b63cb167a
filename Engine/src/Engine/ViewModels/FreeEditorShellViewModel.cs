using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Calretec.Boost.Models;
using Calretec.Controls;
using Calretec.Core;
using Calretec.DesignSurface.ViewModels;
using Calretec.DesignSurface.Views;
using Calretec.Engine.Models;
using Calretec.Engine.ViewModels;
using Calretec.Engine.Views;
using StringTable = Engine.Properties.StringTable;

namespace Engine.ViewModels
{
    /// <summary>
    /// The editor's controller behind the main window: open and navigate the images of a folder,
    /// export and batch export, rotate, print, share, and hand an image back to the program that
    /// started the editor.
    /// </summary>
    public class FreeEditorShellViewModel : EngineShellViewModel
    {
        private readonly ObservableCollection<RecentFile> _recentFiles = new ObservableCollection<RecentFile>();
        private bool _areImageInfoVisible;

        public FreeEditorShellViewModel()
        {
            Samples = new ObservableCollection<string>(FindSamples());
            Tutorials = new ObservableCollection<string>();
            UpdateRecentFiles();

            var app = Application.Current as App;
            if (app != null && app.Helper != null)
                app.Helper.PropertyChanged += OnHelperPropertyChanged;
        }

        /// <summary>
        /// Raised when the licence changes what the user may use (Pro/Plus features).
        /// </summary>
        public event EventHandler FeaturesChanged;

        /// <summary>
        /// The active view model as the editor's own type; null when no image is open.
        /// </summary>
        public new EngineViewModel ActiveViewModel
        {
            get { return base.ActiveViewModel as EngineViewModel; }
        }

        public new EngineView ActiveView
        {
            get { return base.ActiveView as EngineView; }
        }

        /// <summary>
        /// The recent documents as entries for the hub.
        /// </summary>
        public new ReadOnlyObservableCollection<RecentFile> RecentItems
        {
            get { return new ReadOnlyObservableCollection<RecentFile>(_recentFiles); }
        }

        public ObservableCollection<string> Samples { get; private set; }

        public ObservableCollection<string> Tutorials { get; private set; }

        #region Licence
        private LicenseInformation LicenseInformation
        {
            get
            {
                var app = Application.Current as App;
                return app == null ? null : app.LicenseInformation;
            }
        }

        /// <summary>
        /// True only for an active Pro licence that is not a trial.
        /// </summary>
        public bool IsPro
        {
            get
            {
                var licence = LicenseInformation;
                return licence != null && licence.Error == null && licence.IsActive && licence.IsPro && !licence.IsTrial;
            }
        }

        /// <summary>
        /// The Plus tier, as the preset manager reads it from the licence flags.
        /// </summary>
        public bool IsPlus
        {
            get { return ActiveViewModel != null && ActiveViewModel.PresetManager.IsPlus; }
        }

        private LicenseFlags GetLicenseFlags()
        {
            var licence = LicenseInformation;
            if (licence == null || licence.Error != null || licence.IsTrial)
                return LicenseFlags.Trial;
            return IsPro ? LicenseFlags.Pro : LicenseFlags.Free;
        }

        private void OnHelperPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "LicenseInformation")
                return;
            if (ActiveViewModel != null)
                ActiveViewModel.PresetManager.LicenseFlags = GetLicenseFlags();
            FeaturesChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnActiveViewModelChanged(SceneViewModel oldValue, SceneViewModel newValue)
        {
            base.OnActiveViewModelChanged(oldValue, newValue);
            var engineViewModel = newValue as EngineViewModel;
            if (engineViewModel != null)
                engineViewModel.PresetManager.LicenseFlags = GetLicenseFlags();
            RaisePropertyChanged(new[] { "CurrentFile", "PreviousFile", "NextFile" });
        }
        #endregion

        #region Files
        public bool IsAcceptableImageFile(string fileName)
        {
            return !string.IsNullOrEmpty(fileName) && ImageExtensionRegex.IsMatch(fileName);
        }

        /// <summary>
        /// The open image; setting it opens another one (after the save prompt).
        /// </summary>
        public string CurrentFile
        {
            get { return ActiveDocument == null ? null : ActiveDocument.Path; }
            set
            {
                if (string.IsNullOrEmpty(value) || value == CurrentFile)
                    return;
                OpenProject(value);
                RaisePropertyChanged(new[] { "CurrentFile", "PreviousFile", "NextFile" });
            }
        }

        /// <summary>
        /// The image before the open one in its folder (by name), or null.
        /// </summary>
        public string PreviousFile
        {
            get { return GetSibling(-1); }
        }

        /// <summary>
        /// The image after the open one in its folder (by name), or null.
        /// </summary>
        public string NextFile
        {
            get { return GetSibling(1); }
        }

        private string GetSibling(int step)
        {
            var current = CurrentFile;
            if (string.IsNullOrEmpty(current))
                return null;
            string[] files;
            try
            {
                files = Directory.GetFiles(Path.GetDirectoryName(current))
                    .Where(IsAcceptableImageFile)
                    .OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                    .ToArray();
            }
            catch (Exception)
            {
                return null;
            }
            var index = Array.FindIndex(files, f => string.Equals(f, current, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                return null;
            index += step;
            return index >= 0 && index < files.Length ? files[index] : null;
        }

        private static string[] FindSamples()
        {
            try
            {
                var folder = Path.Combine(AppUtil.AppDirectory, "Samples");
                return Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
            }
            catch (Exception)
            {
                return new string[0];
            }
        }

        protected override void OnRecentItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.OnRecentItemsCollectionChanged(sender, e);
            UpdateRecentFiles();
        }

        private void UpdateRecentFiles()
        {
            _recentFiles.Clear();
            foreach (var path in base.RecentItems)
                _recentFiles.Add(new RecentFile(path));
        }
        #endregion

        #region Export
        public void Export(bool isFull)
        {
            if (ActiveViewModel == null)
                return;
            ActiveViewModel.ExportLightException = null;
            ActiveViewModel.Export(isFull);
            // A failed export is kept by the view model; it is shown as a failed open or save is.
            if (ActiveViewModel.ExportLightException != null)
                ShowMessageDialog(StringTable.CannotExportPhoto, null, Calretec.Boost.Properties.StringTable.OK, null, null, ActiveViewModel.ExportLightException.Message);
        }

        /// <summary>
        /// Set by the Stop button; the running batch ends before its next image.
        /// </summary>
        public bool BatchIsCancellationRequested { get; set; }

        /// <summary>
        /// Exports every image of the open image's folder into a folder the user picks, each
        /// rendered from its own pixels with the current settings (one after the other, so the Stop
        /// button can end the batch between two images).
        /// </summary>
        public async void BatchExport(bool isFull)
        {
            var viewModel = ActiveViewModel;
            if (viewModel == null || string.IsNullOrEmpty(CurrentFile))
                return;
            var picker = new FolderPicker { SelectedPath = Path.GetDirectoryName(CurrentFile) };
            bool picked;
            using (new PreventDragDrop(Application.Current?.MainWindow))
                picked = picker.ShowDialog();
            if (!picked || string.IsNullOrEmpty(picker.SelectedPath))
                return;

            BatchIsCancellationRequested = false;
            var failed = new List<string>();
            foreach (var file in GetBatchExportFiles(CurrentFile, picker.SelectedPath))
            {
                if (BatchIsCancellationRequested)
                    break;
                await viewModel.ExportFileAsync(file.Key, file.Value);
                if (viewModel.ExportLightException != null)
                    failed.Add(Path.GetFileName(file.Key) + ": " + viewModel.ExportLightException.Message);
            }
            // The files that failed are shown as a failed export of the open image is.
            if (failed.Count > 0)
                ShowMessageDialog(StringTable.CannotExportPhoto, null, Calretec.Boost.Properties.StringTable.OK, null, null, string.Join(Environment.NewLine, failed));
        }

        /// <summary>
        /// The images of currentFile's folder (by name), each with the file its copy is written to
        /// in targetFolder: its own name with the editor's suffix ("photo.jpg" gives
        /// "photo_edited.jpg"). An image whose copy would fall on one of the folder's images is
        /// left out, so no original is written over.
        /// </summary>
        public static List<KeyValuePair<string, string>> GetBatchExportFiles(string currentFile, string targetFolder)
        {
            var sources = Directory.GetFiles(Path.GetDirectoryName(currentFile))
                .Where(f => s_ImageExtensionRegex.IsMatch(f))
                .OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                .ToList();
            return sources
                .Select(f => new KeyValuePair<string, string>(f, Path.Combine(targetFolder,
                    Path.GetFileNameWithoutExtension(f) + StringTable.Suffix + Path.GetExtension(f))))
                .Where(pair => !sources.Contains(Path.GetFullPath(pair.Value), StringComparer.OrdinalIgnoreCase))
                .ToList();
        }
        #endregion

        #region Image
        public bool AreImageInfoVisible
        {
            get { return _areImageInfoVisible; }
            set { SetAndRaisePropertyChanged(ref _areImageInfoVisible, value); }
        }

        public void RotateLeft()
        {
            ExecuteOnActiveViewModel("RotateLeft");
        }

        public void RotateRight()
        {
            ExecuteOnActiveViewModel("RotateRight");
        }

        private void ExecuteOnActiveViewModel(string commandName)
        {
            if (ActiveViewModel == null || ActiveViewModel.CommandTarget == null)
                return;
            if (ActiveViewModel.CommandTarget.CanExecute(commandName, null))
                ActiveViewModel.CommandTarget.Execute(commandName, null);
        }

        /// <summary>
        /// Prints the image as shown, on the default printer.
        /// </summary>
        public void PrintNow()
        {
            if (ActiveView == null)
                return;
            new System.Windows.Controls.PrintDialog().PrintVisual(ActiveView.Artboard, ProjectFileName);
        }

        /// <summary>
        /// Asks for the printer and its settings first.
        /// </summary>
        public void PrintDialog()
        {
            if (ActiveView == null)
                return;
            var dialog = new System.Windows.Controls.PrintDialog();
            bool? result;
            using (new PreventDragDrop(Application.Current?.MainWindow))
                result = dialog.ShowDialog();
            if (result == true)
                dialog.PrintVisual(ActiveView.Artboard, ProjectFileName);
        }
        #endregion

        #region Share
        /// <summary>
        /// Opens the image in another program; the editor waits while that program runs.
        /// </summary>
        public void ShareExternalTool(string toolPath)
        {
            ShareExternalTool(toolPath, null);
        }

        /// <summary>
        /// As <see cref="ShareExternalTool(string)"/>, telling the tool which program called it
        /// ("-editandreturn"-style callers pass their own name).
        /// </summary>
        public void ShareExternalTool(string toolPath, string callerName)
        {
            if (string.IsNullOrEmpty(toolPath) || !File.Exists(toolPath) || string.IsNullOrEmpty(CurrentFile))
                return;
            var arguments = "\"" + CurrentFile + "\"";
            if (!string.IsNullOrEmpty(callerName))
                arguments = "-edit" + " " + arguments;
            IsWaitingExternalEditor = true;
            AppUtil.RunApp(toolPath, arguments, (s, e) => Application.Current?.Dispatcher.BeginInvoke(new Action(() => IsWaitingExternalEditor = false)), false);
        }

        public void ShareInstaCards()
        {
            ShareExternalTool(Calretec.Boost.AppEnvironment.InstaCardsPath);
        }

        // The social services need the application's keys from the settings; none ship, so these
        // commands stay disabled and post nothing.
        public void ShareFacebook()
        {
        }

        public void ShareTwitter()
        {
        }

        public void ShareFlickr()
        {
        }

        /// <summary>
        /// Opens a new message of the default mail program with the image attached.
        /// </summary>
        public Task SendMailAsync()
        {
            var file = CurrentFile;
            if (string.IsNullOrEmpty(file))
                return Task.CompletedTask;
            var subject = ProjectFileName;
            var done = new TaskCompletionSource<bool>();
            // Simple MAPI shows its dialog from a thread of its own, so the editor stays responsive.
            var thread = new System.Threading.Thread(() =>
            {
                var sent = SimpleMapi.SendMail(file, subject);
                if (!sent)
                {
                    Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                        ShowMessageDialog(StringTable.MAPI_Error, null, Calretec.Boost.Properties.StringTable.OK, null, null)));
                }
                done.SetResult(sent);
            });
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            return done.Task;
        }
        #endregion

        #region Edit and return
        /// <summary>
        /// The editor's document does not count the edits (EngineDocument); the active view model
        /// does, until the image is written (ModifiedSinceLastExport).
        /// </summary>
        public override bool IsProjectDirty
        {
            get { return base.IsProjectDirty || (ActiveViewModel != null && ActiveViewModel.ModifiedSinceLastExport); }
        }

        /// <summary>
        /// Saving the document writes the rendered image as an export does, so the edits are written.
        /// </summary>
        protected override void OnSaved(object sender, EventArgs e)
        {
            if (ActiveViewModel != null)
                ActiveViewModel.ModifiedSinceLastExport = false;
            base.OnSaved(sender, e);
        }

        /// <summary>
        /// Saves the image handed over by <paramref name="exitAndReturnTo"/> and ends the editor,
        /// bringing that program back if it is no longer running.
        /// </summary>
        public void SaveAndReturnTo(string exitAndReturnTo)
        {
            if (!SaveProject())
                return;
            if (!string.IsNullOrEmpty(exitAndReturnTo) && File.Exists(exitAndReturnTo)
                && Process.GetProcessesByName(Path.GetFileNameWithoutExtension(exitAndReturnTo)).Length == 0)
            {
                AppUtil.RunApp(exitAndReturnTo, null, null, false);
            }
            Application.Current?.Shutdown();
        }
        #endregion
    }
}
