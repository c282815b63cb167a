/*
 * Lists the photo files found on a removable drive or portable device and lets the user import
 * every shown file or only a selection. Init resets the view and starts GetFilesFromDrive, which
 * scans the drive on a worker thread, sorts the result by date and hands it to UpdateItems.
 * UpdateItems matches the files against records of earlier imports, hides or marks those files,
 * fills FileViewer and refreshes the headers through UpdateRange. Both import buttons share one
 * click handler, which builds and publishes an ImportRequest, or raises stop or cancel while Mode
 * is Importing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.WinUI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Calretec.BusinessLogic;
using Calretec.BusinessLogic.Import;
using uCoreServices.FAL;
using uCoreServices.IO;
using uCoreServices.Logger;
using uCoreServices.Text;
using uStorage.Data;

namespace Calretec.WinUI.MemoryCardBrowser
{
    public sealed partial class McBrowserView
    {
        /// <summary>
        /// Full sorted result of the last scan; it is never filtered in place, so toggling the
        /// checkbox can rebuild the shown list from it.
        /// </summary>
        private List<FileInfoExt> _items = new();
        /// <summary>
        /// The list actually shown, either a copy of _items or that copy minus already imported
        /// files.
        /// </summary>
        private List<FileInfoExt> _itemsFiltered = new();
        /// <summary>
        /// Files on this drive that match an earlier import record, recomputed on every
        /// UpdateItems.
        /// </summary>
        private List<FileInfoExt> _itemsAlreadyImported = new();
        /// <summary>
        /// Records of earlier imports that scanned files are compared against.
        /// </summary>
        private List<RemovableFile> _photosFromMemorycards = new();

        private bool _showAll;
        /// <summary>
        /// Stays false while Init resets the controls, so the checkbox change raised by that reset
        /// does not run UpdateItems early.
        /// </summary>
        private bool _isLoaded;
        private DriveInfoExt? _currentDrive;
        private string? _eventName;
        private ImportRequest? _importArguments;
        private ControlMode _controlMode;
        private object? _driveNode;

        public McBrowserView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lets the host veto an import: only a handler returning false stops it, and with no
        /// handler the import goes ahead.
        /// </summary>
        public event Func<bool>? ImportStart;

        public event EventHandler? ImportStop;

        public event EventHandler? ImportCancel;


        private string GetOptionHideAlreadyImportedText() => ResourceStrings.MCBrowser.Hide_already_imported;

        private string GetOptionEventNameText() => ResourceStrings.MCBrowser.Add_event_name;

        private string GetImportButtonText() => ResourceStrings.MCBrowser.Import_Selected;


        public ImportRequest? ImportArguments => _importArguments;

        private void SetImportArguments(ImportRequest? value) => _importArguments = value;

        public ControlMode Mode
        {
            get => _controlMode;
            set => _controlMode = value;
        }

        public object? DriveNode
        {
            get => _driveNode;
            set => _driveNode = value;
        }

        /// <summary>
        /// Ignored unless Mode is None, so a running scan or import is never restarted by a second
        /// call.
        /// </summary>
        public void Init(DriveInfoExt drive, IEnumerable<RemovableFile> photosFromMemorycards)
        {
            if (Mode != ControlMode.None)
            {
                return;
            }

            _isLoaded = false;
            Logger.Append("Calretec.WinUI.MemoryCardBrowser.McBrowserView::Init(" + drive);

            _currentDrive = drive;
            _photosFromMemorycards = photosFromMemorycards.ToList();

            _showAll = false;
            _eventName = null;

            FileViewer.PortableDevice = drive.StorageType == FALStorage.Device;

            FileViewer.ClearItems();

            VolumeNameHeader.Text = drive.VolumeLabel;
            ImportedDatesHeader.Text = string.Empty;
            AllPhotosHeader.Text = string.Empty;
            TotalPhotosCount.Text = string.Empty;

            // The checkbox hides already imported files, so checking it matches the _showAll =
            // false set above.
            ShowAllCheck.IsChecked = true;
            EventName.Text = string.Empty;

            ImportCloseButton.Content = string.Format(ResourceStrings.MCBrowser.Import_0_Photos, string.Empty);

            ImportCloseButton.IsEnabled = false;
            ImportButton.IsEnabled = false;

            SearchProgressRing.IsActive = true;
            SearchProgressText.Text = ResourceStrings.MCBrowser.Searching_photos;

            // Runs synchronously up to its first await, so Mode is already Searching when Init
            // returns and the rest of the scan finishes later.
            GetFilesFromDrive();

            _isLoaded = true;
        }

        /// <summary>
        /// Does nothing while an import runs, leaving the viewer and state intact until the import
        /// ends.
        /// </summary>
        public void Finit()
        {
            if (Mode == ControlMode.None || Mode == ControlMode.Searching)
            {
                FileViewer.ClearItems();
                Mode = ControlMode.None;
                _isLoaded = false;
            }
        }

        public void SetProgress(string text)
        {
            SearchProgressText.Text = text;
        }

        public void ImportCompleted()
        {
            Mode = ControlMode.None;
            FileViewer.DontReadPortableThumbnails = false;

            UpdateUi();
        }

        /// <summary>
        /// A failed scan is logged and treated as an empty drive, so the view still leaves the
        /// searching state.
        /// </summary>
        private async Task GetFilesFromDrive()
        {
            Mode = ControlMode.Searching;

            var progress = new Progress<int>(i => { });
            var drive = _currentDrive!;

            List<FileInfoExt> items;

            try
            {
                items = await Task.Run(() => Scan(drive, progress));
            }
            catch (Exception ex)
            {
                Logger.Append("MemoryCardBrowser.McBrowserView.GetDriveContent::CreateList [exception] " + ex);
                items = new List<FileInfoExt>();
            }

            // If Finit and Init switched to another drive while this scan ran, the stale result is
            // dropped rather than shown over the new drive's view.
            if (!ReferenceEquals(drive, _currentDrive))
            {
                return;
            }

            items.Sort(new FileSystem.FileInfoExtDateComparer());

            _items = items;
            Mode = ControlMode.None;

            UpdateItems();

            ImportCloseButton.IsEnabled = true;
            SearchProgressRing.IsActive = false;
            SearchProgressText.Text = string.Empty;
        }

        private static List<FileInfoExt> Scan(DriveInfoExt drive, IProgress<int> progress)
        {
            if (drive.StorageType == FALStorage.Device)
            {
                // Only portable devices get a progress callback; it reports 0 each time, so it
                // signals activity rather than a percentage.
                var progressTimer = new FilesEnumerationProgress { ProgressCallback = (_, _) => progress.Report(0) };
                return FileSystem.EnumerateFilesFlat(new DirectoryInfoExt(drive), true, progressTimer);
            }
            else
            {
                return FileSystem.EnumerateFilesFlat(new DirectoryInfoExt(drive), true, null);
            }
        }

        private void UpdateItems()
        {
            _itemsFiltered = _items.ToList();
            // Must run before the RemoveAll below, because it walks _itemsFiltered while that
            // still holds every scanned file.
            _itemsAlreadyImported = GetImportedPhotosIfNeeded();

            if (!_showAll)
            {
                _itemsFiltered.RemoveAll(IsItemImported);
            }

            UpdateRange();
            FileViewer.ClearItems();
            FileViewer.Populate(_itemsFiltered);

            // When nothing is hidden, imported files stay in the list but are flagged in the
            // viewer instead.
            if (_showAll)
            {
                foreach (var item in FileViewer.Items)
                {
                    if (_itemsAlreadyImported.Contains(item.Info))
                    {
                        item.IsImported = true;
                    }
                }
            }

            ImportButton.IsEnabled = FileViewer.Selection.Count > 0;
        }

        /// <summary>
        /// A file counts as imported when a record's Unid, rebuilt from the record's date and the
        /// file's extension and length, equals the file's Unid. The record must also carry no
        /// volume serial, "0", or the drive's serial in any letter case, so records without a
        /// serial match on any drive. Each file scans all records, so the cost grows with files
        /// times records.
        /// </summary>
        private List<FileInfoExt> GetImportedPhotosIfNeeded()
        {
            string? driveSerial = _currentDrive!.VolumeSerial;
            var itemsAlreadyImported = new List<FileInfoExt>();

            foreach (var info in _itemsFiltered)
            {
                var item = _photosFromMemorycards
                    .FirstOrDefault(i => RemovableFile.GetUnid(i.Date, info.Extension!, info.Length) == info.Unid);

                if (item == null)
                {
                    continue;
                }

                if (string.IsNullOrEmpty(item.VolumeSerialString) || item.VolumeSerialString == "0" ||
                    item.VolumeSerialString.Equals(driveSerial, StringComparison.OrdinalIgnoreCase))
                {
                    itemsAlreadyImported.Add(info);
                }
            }

            return itemsAlreadyImported;
        }

        private void UpdateRange()
        {
            var minTimestamp = DateTime.MaxValue;
            var maxTimestamp = DateTime.MinValue;

            foreach (var item in _itemsFiltered)
            {
                // Each file is dated by the earlier of its creation and last write times.
                var timestamp = item.CreationTime < item.LastWriteTime ? item.CreationTime : item.LastWriteTime;
                minTimestamp = timestamp < minTimestamp ? timestamp : minTimestamp;
                maxTimestamp = timestamp > maxTimestamp ? timestamp : maxTimestamp;
            }

            // MaxValue left untouched means the list is empty, so the header is cleared; files
            // from one day show one timestamp, files from, say, 3 and 5 March show a dd.MM.yyyy
            // range.
            ImportedDatesHeader.Text = minTimestamp == DateTime.MaxValue
                ? string.Empty
                : minTimestamp.Date == maxTimestamp.Date
                    ? string.Format("Снимки {0}", minTimestamp)
                    : string.Format("Снимки с {0:dd.MM.yyyy} по {1:dd.MM.yyyy}", minTimestamp, maxTimestamp);

            if (_showAll)
            {
                AllPhotosHeader.Text = ResourceStrings.MCBrowser.All_Photos;
            }
            else
            {
                // The suffix tells how many files were hidden as already imported and is empty
                // when none were.
                string alreadyImportedString = _itemsAlreadyImported.Count switch
                {
                    0 => string.Empty,
                    1 => string.Format(", из них ({0}) уже загружены", _itemsAlreadyImported.Count, ResourceStrings.MCBrowser.is_imported_already),
                    _ => string.Format(", из них ({0}) уже загружены", _itemsAlreadyImported.Count, ResourceStrings.MCBrowser.are_imported_already)
                };

                string newPhotoText = _itemsFiltered.Count > 0 ? ResourceStrings.MCBrowser.New_Photos : ResourceStrings.MCBrowser.There_are_no_new_photos;
                AllPhotosHeader.Text = newPhotoText + alreadyImportedString;
            }

            TotalPhotosCount.Text = TextFormatter.FormatPhotos(_itemsFiltered.Count);
            // The count is of the shown list, because this button imports every item in the
            // viewer.
            ImportCloseButton.Content = string.Format(ResourceStrings.MCBrowser.Import_0_Photos, _itemsFiltered.Count);
        }

        private void OnShowAllCheckChanged(object sender, RoutedEventArgs e)
        {
            if (!_isLoaded)
            {
                return;
            }

            // Checked means hide, so _showAll is the inverse of the checkbox.
            _showAll = !ShowAllCheck.IsChecked.GetValueOrDefault();
            UpdateItems();
        }

        private void OnEventNameTextChanged(object sender, TextChangedEventArgs e)
        {
            // Blank text is stored as null so a portable device can fall back to its own name as
            // the event name.
            _eventName = string.IsNullOrWhiteSpace(EventName.Text) ? null : EventName.Text;
        }

        private bool IsItemImported(FileInfoExt item)
        {
            return _itemsAlreadyImported.Contains(item);
        }

        private void OnSelectionChanged(object? sender, EventArgs e)
        {
            // While importing, this button acts as Cancel and must stay enabled even with nothing
            // selected.
            ImportButton.IsEnabled = FileViewer.Selection.Count > 0 || Mode == ControlMode.Importing;
        }

        private void OnCloseAndImportClick(object sender, RoutedEventArgs e)
        {
            // Both buttons use this handler; the close button imports every item in the viewer,
            // the other only the selection.
            bool isClosing = sender == ImportCloseButton;

            if (Mode == ControlMode.None)
            {
                string? importEventName = _eventName;

                // With no event name typed, imports from a portable device are named after the
                // device.
                if (importEventName == null && _currentDrive!.StorageType == FALStorage.Device)
                {
                    importEventName = _currentDrive.DiskName;
                }

                SetImportArguments(new ImportRequest
                {
                    StoreEventInDB = true,
                    EventName = importEventName,
                    RemovableDrive = _currentDrive,
                    HasNoUI = true,
                    ElementsInDirectory = (isClosing ? FileViewer.Items.Select(i => i.Info) : FileViewer.Selection.Select(i => i.Info)).Cast<FileSystemInfoExt>().ToList()
                });

                Logger.Append("MemoryCardBrowser.McBrowserView.OnCloseAndImportClick [count element]: " + ImportArguments!.ElementsInDirectory.Count);

                // A null result (no subscriber) counts as approval, so only an explicit false
                // leaves the import unstarted.
                if (ImportStart?.Invoke() is not false)
                {
                    Logger.Append("MemoryCardBrowser.McBrowserView.OnCloseAndImportClick [IxtaLin.Model.Messages.ImportRequest]");
                    // Thumbnail reading from portable devices is paused for the import and resumed
                    // on stop, cancel or ImportCompleted.
                    FileViewer.DontReadPortableThumbnails = true;
                    UpdateUi();

                    Messages.Instance.Publish(new ImportRequestRegular(ImportArguments));
                }
                else
                {
                    Logger.Append("MemoryCardBrowser.McBrowserView.OnCloseAndImportClick [status is busy]");
                }

                return;
            }

            if (Mode == ControlMode.Importing)
            {
                // During an import the close button stops it and the other button cancels it.
                if (isClosing)
                {
                    ImportStop?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    ImportCancel?.Invoke(this, EventArgs.Empty);
                }

                FileViewer.DontReadPortableThumbnails = false;
                Mode = ControlMode.None;

                UpdateUi();
            }
        }

        /// <summary>
        /// Searching has no branch here, so the controls keep whatever state Init set.
        /// </summary>
        private void UpdateUi()
        {
            if (Mode == ControlMode.None)
            {
                SearchProgressRing.IsActive = false;
                ImportButton.Content = ResourceStrings.MCBrowser.Import_Selected;
                ImportButton.IsEnabled = FileViewer.Selection.Count > 0;
                ImportCloseButton.Content = string.Format(ResourceStrings.MCBrowser.Import_0_Photos, _itemsFiltered.Count);
                return;
            }

            if (Mode == ControlMode.Importing)
            {
                ImportButton.IsEnabled = true;
                ImportButton.Content = ResourceStrings.Buttons.Cancel;
                ImportCloseButton.Content = ResourceStrings.Import.Stop_Import;
                SearchProgressRing.IsActive = true;
                SearchProgressText.Text = string.Empty;
            }
        }

        public enum ControlMode
        {
            None = 0,
            Importing = 1,
            Searching = 2
        }
    }
}
