using Editor.DesignSurface.Tools;
using Microsoft.Win32;
using Calretec.Boost.Properties;
using Calretec.Controls;
using Calretec.Core.MVVM;
using Calretec.Core.Undo;
using Calretec.DesignSurface;
using Calretec.Documents;
using Calretec.Engine.Models;
using Calretec.DesignSurface.Models;
using Calretec.DesignSurface.ViewModels;
using Calretec.DesignSurface.Views;
using Calretec.ServiceLocation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shell;
using System.Windows.Threading;
using uCoreServices.Logger;

namespace Calretec.Boost.ViewModels
{
    public class ShellViewModel : NotificationObject
    {
        private readonly ObservableCollection<MenuItem> _undoStack = new ObservableCollection<MenuItem>();
        public ObservableCollection<MenuItem> UndoStack { get { return _undoStack; } }
        private readonly ObservableCollection<MenuItem> _redoStack = new ObservableCollection<MenuItem>();
        public ObservableCollection<MenuItem> RedoStack { get { return _redoStack; } }
        private bool _isSaving;
        private ITool _activeTool;
        private bool _isProcessingActiveTool;
        private bool _isWaitingExternalEditorSave;
        private bool _isEditingExternalImage;
        private string _externalEditorName;
        public ShellViewModel()
        {
            DesignerService = ServiceLocator.Current.GetInstance<IDesignerService>();
            DocumentService = ServiceLocator.Current.GetInstance<IDocumentService>();
            ViewService = ServiceLocator.Current.GetInstance<IViewService>();
            _lastDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            // A document that is already active when the shell is created gets a default view
            // opened and made active before any handlers are attached.
            if (DocumentService.ActiveDocument != null)
            {
                var documentView = DocumentService.ActiveDocument.CreateDefaultView();
                ViewService.OpenView(documentView);
                ViewService.ActiveView = documentView;
            }
            DocumentService.DocumentOpened += OnDocumentOpened;
            DocumentService.DocumentClosed += OnDocumentClosed;
            DocumentService.ActiveDocumentChanged += OnActiveDocumentChanged;
            DocumentService.ActiveDocumentChanging += OnActiveDocumentChanging;
            ViewService.ActiveViewChanging += OnActiveViewChanging;
            ViewService.ActiveViewChanged += OnActiveViewChanged;
            ViewService.ViewOpened += OnViewOpened;
            ViewService.ViewClosed += OnViewClosed;
            // The tool sync is only set up when a ToolManager exists. Without one, ActiveTool
            // stays null.
            if (DesignerService.ToolManager != null)
            {
                ActiveTool = DesignerService.ToolManager.ActiveTool;
                ToolService.ActiveToolChanged += OnActiveToolChanged;
            }
            // The handlers are called by hand here because the document and view became active
            // before this shell subscribed, so it never got those events.
            if (DocumentService.ActiveDocument != null)
            {
                OnActiveDocumentChanged(DocumentService, new DocumentChangedEventArgs(null, DocumentService.ActiveDocument));
            }
            if(ViewService.ActiveView != null)
            {
                OnActiveViewChanged(ViewService, new ViewChangedEventArgs(null, ViewService.ActiveView));
            }
        }


        private void OnViewClosed(object sender, ViewEventArgs e)
        {
        }

        private void OnViewOpened(object sender, ViewEventArgs e)
        {
        }

        private void OnActiveDocumentChanging(object sender, DocumentChangedEventArgs e)
        {
        }

        private void OnActiveViewChanging(object sender, ViewChangedEventArgs e)
        {
        }

        private void OnDocumentClosed(object sender, DocumentEventArgs e)
        {
        }

        private void OnDocumentOpened(object sender, DocumentEventArgs e)
        {
        }

        private void OnActiveViewChanged(object sender, ViewChangedEventArgs e)
        {
            OnActiveViewChanged(e.OldView as SceneView, e.NewView as SceneView);
            // Both views are assumed to be SceneView instances. A non-null view of another type
            // makes the cast null and throws here.
            OnActiveViewModelChanged(e.OldView != null ? (e.OldView as SceneView).ViewModel : null, e.NewView != null ? (e.NewView as SceneView).ViewModel : null);
            RaisePropertyChanged(new string[] { PropertySupport.ExtractPropertyName(() => ActiveViewModel), PropertySupport.ExtractPropertyName(() => ActiveView), PropertySupport.ExtractPropertyName(() => ActiveDocument) });
        }

        protected virtual void OnActiveDocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            // Handlers are taken off the old document before being attached to the new one, so
            // events from a document that is no longer active never update this shell. Both
            // documents must derive from UndoDocumentBase, or the cast yields null and the next
            // line throws.
            if (e.OldDocument != null)
            {
                e.OldDocument.IsDirtyChanged -= OnIsDirtyChanged;
                e.OldDocument.Renamed -= OnRenamed;
                e.OldDocument.Saving -= OnSaving;
                e.OldDocument.Saved -= OnSaved;
                var oldUndoService = (e.OldDocument as UndoDocumentBase).UndoService;
                oldUndoService.UndoStackChanged -= OnUndoStackChanged;
                oldUndoService.RedoStackChanged -= OnRedoStackChanged;
            }
            if (e.NewDocument != null)
            {
                e.NewDocument.IsDirtyChanged += OnIsDirtyChanged;
                e.NewDocument.Renamed += OnRenamed;
                e.NewDocument.Saving += OnSaving;
                e.NewDocument.Saved += OnSaved;
                var newUndoService = (e.NewDocument as UndoDocumentBase).UndoService;
                newUndoService.UndoStackChanged += OnUndoStackChanged;
                newUndoService.RedoStackChanged += OnRedoStackChanged;
            }
            // Both menus are rebuilt from the new document's stacks. When no document is active
            // they are just cleared.
            UpdateRedoStack();
            UpdateUndoStack();

            OnActiveDocumentChanged(e.OldDocument as SceneDocument, e.NewDocument as SceneDocument);
            RaisePropertyChanged(new string[] { PropertySupport.ExtractPropertyName(() => ActiveDocument), PropertySupport.ExtractPropertyName(() => IsProjectOpen), PropertySupport.ExtractPropertyName(() => IsProjectDirty), PropertySupport.ExtractPropertyName(() => ProjectFileName) });
        }

        private void UpdateRedoStack()
        {
            RedoStack.Clear();
            if (ActiveDocument != null)
            {
                var list = new List<IUndoUnitContainer>();
                // The active document's UndoService must be an UndoService, or the cast yields
                // null and the loop throws.
                foreach (var undo in (ActiveDocument.UndoService as UndoService).RedoStack)
                {
                    if (!undo.IsHidden)
                    {
                        list.Add(undo);
                    }
                }
                // Only the first 10 visible entries are shown. Hidden units are filtered out
                // before counting, so they do not use up menu slots.
                for (var i = 0; i < Math.Min(10, list.Count); i++)
                {
                    var u = list[i];
                    RedoStack.Add(new MenuItem
                    {
                        Header = u.Description,
                        Command = ApplicationCommands.Redo, CommandParameter = u,
                        HorizontalContentAlignment = HorizontalAlignment.Stretch,
                        VerticalContentAlignment = VerticalAlignment.Stretch,
                    });
                }
            }
            // Asks WPF to re-check whether the Undo and Redo commands can run, so their enabled
            // state follows the stacks.
            CommandManager.InvalidateRequerySuggested();
        }

        private void UpdateUndoStack()
        {
            UndoStack.Clear();
            if (ActiveDocument != null)
            {
                var list = new List<IUndoUnitContainer>();
                foreach (var undo in (ActiveDocument.UndoService as UndoService).UndoStack)
                {
                    if (!undo.IsHidden)
                    {
                        list.Add(undo);
                    }
                }
                for (var i = 0; i < Math.Min(10, list.Count); i++)
                {
                    var u = list[i];
                    UndoStack.Add(new MenuItem
                    {
                        Header = u.Description,
                        Command = ApplicationCommands.Undo,
                        CommandParameter = u,
                        HorizontalContentAlignment = HorizontalAlignment.Stretch,
                        VerticalContentAlignment = VerticalAlignment.Stretch,
                    });
                }
            }
            CommandManager.InvalidateRequerySuggested();
        }

        protected virtual void OnRedoStackChanged(object sender, UndoStackChangedEventArgs e)
        {
            UpdateRedoStack();
        }

        protected virtual void OnUndoStackChanged(object sender, UndoStackChangedEventArgs e)
        {
            UpdateUndoStack();
        }

        /// <summary>
        /// Gets whether a project is open or not
        /// </summary>
        public bool IsProjectOpen
        {
            get { return DocumentService.ActiveDocument != null; }
        }

        /// <summary>
        /// gets whether a view is open or not
        /// </summary>
        public bool IsViewOpen { get { return ViewService.ActiveView != null; } }

        /// <summary>
        /// Gets whether the current project is dirty or not
        /// </summary>
        public virtual bool IsProjectDirty
        {
            // False when no project is open, so callers can read this without a null check.
            get { return ActiveDocument != null && ActiveDocument.IsDirty; }
        }

        /// <summary>
        /// Gets the file name of the current project
        /// </summary>
        public string ProjectFileName
        {
            get { return ActiveDocument == null ? string.Empty : ActiveDocument.Caption; }
        }

        /// <summary>
        /// Gets or sets the value whether the project is being saved or not
        /// </summary>
        public bool IsSaving
        {
            get { return _isSaving; }
            set
            {
                if (_isSaving == value)
                    return;

                _isSaving = value;
                RaisePropertyChanged(() => IsSaving);
            }
        }

        #region ActiveDocument event handlers
        protected virtual void OnSaved(object sender, EventArgs e)
        {
            IsSaving = false;
        }

        /// <summary>
        /// IsSaving goes back to false only in OnSaved. A save that fails without raising Saved
        /// leaves it true.
        /// </summary>
        protected virtual void OnSaving(object sender, CancelEventArgs e)
        {
            // A save another handler has already cancelled does not set IsSaving, so it is not
            // left true with no Saved event to clear it.
            if (e.Cancel)
                return;

            IsSaving = true;
        }

        protected virtual void OnRenamed(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => ProjectFileName);
        }

        protected virtual void OnIsDirtyChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => IsProjectDirty);
        }

        protected virtual void OnActiveToolChanged(object sender, ToolEventArgs e)
        {
            ActiveTool = e.Tool;
        }
        #endregion

        /// <summary>
        /// Gets or sets the active tool
        /// </summary>
        public ITool ActiveTool
        {
            get { return _activeTool; }
            set
            {
                if (_activeTool == value) return;


                // Writing the tool through to ToolService raises ActiveToolChanged, which calls
                // back into this setter. The flag makes that nested call return early, so the
                // outer call alone updates the field and notifies.
                if (ToolService.ActiveTool != value)
                {
                    _isProcessingActiveTool = true;
                    ToolService.ActiveTool = value;
                    _isProcessingActiveTool = false;
                }

                // Only the nested call coming back from ToolService sees the flag set, so only
                // that call stops here. The outer call has already cleared it on the line before.
                if (_isProcessingActiveTool)
                    return;

                var oldValue = _activeTool;
                _activeTool = value;
                OnActiveToolChanged(oldValue, value);
                RaisePropertyChanged(() => ActiveTool);
            }
        }
        protected virtual void OnActiveToolChanged(ITool oldValue, ITool newValue)
        {
        }

        /// <summary>
        /// Gets the currently active project document
        /// </summary>
        public SceneDocument ActiveDocument
        {
            // Returns null both when nothing is active and when the active document is not a
            // SceneDocument.
            get { return DocumentService.ActiveDocument == null ? null : DocumentService.ActiveDocument as SceneDocument; }
        }

        protected virtual void OnActiveDocumentChanged(SceneDocument oldValue, SceneDocument newValue)
        {
        }

        /// <summary>
        /// Gets the currently active view
        /// </summary>
        public SceneView ActiveView
        {
            get { return ViewService.ActiveView == null ? null : ViewService.ActiveView as SceneView; }
        }

        protected virtual void OnActiveViewChanged(SceneView oldValue, SceneView newValue)
        {
        }

        /// <summary>
        /// Gets the viewmodel of the active view
        /// </summary>
        public SceneViewModel ActiveViewModel
        {
            get
            {
                if (ActiveView == null)
                    return null;
                return ActiveView.ViewModel;
            }
        }

        protected virtual void OnActiveViewModelChanged(SceneViewModel oldValue, SceneViewModel newValue)
        {
        }

        /// <summary>
        /// Gets the DesignerService which provides access to the ToolManager and also functions related to type descriptions
        /// </summary>
        public IDesignerService DesignerService { get; private set; }

        /// <summary>
        /// Gets the DocumentService of the application which provides access to all open documents and the active document
        /// </summary>
        public IDocumentService DocumentService { get; private set; }

        /// <summary>
        /// Gets the ViewService of the application which provides access to all open views and the active view
        /// </summary>
        public IViewService ViewService { get; private set; }

        /// <summary>
        /// Gets the ToolService which provides access to all tools and it allows setting the active tool
        /// </summary>
        public ToolManager ToolService
        {
            get { return DesignerService.ToolManager; }
        }

        #region Recent items
        private ObservableCollection<string> _recentItems;

        /// <summary>
        /// Built lazily on first use from RecentDocuments, keeping only files that still exist and
        /// dropping duplicates. Later changes to RecentDocuments do not rebuild it.
        /// </summary>
        private void EnsureRecentItems()
        {
            if (_recentItems != null)
                return;
            var recentItems = new List<string>();
            if (RecentDocuments != null)
            {
                foreach (var item in RecentDocuments)
                {
                    if (File.Exists(item) && !recentItems.Contains(item))
                        recentItems.Add(item);
                }
            }

            _recentItems = new ObservableCollection<string>(recentItems);

            _recentItems.CollectionChanged += OnRecentItemsCollectionChanged;
        }

        /// <summary>
        /// Gets a list of recently opened items
        /// </summary>
        public ReadOnlyObservableCollection<string> RecentItems
        {
            get
            {
                EnsureRecentItems();
                // A new read-only wrapper is returned on each call, but every wrapper is over the
                // same list, so all of them see later changes.
                return new ReadOnlyObservableCollection<string>(_recentItems);
            }
        }
        protected virtual void OnRecentItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Clears the recent items list
        /// </summary>
        public void ClearRecentItems()
        {
            EnsureRecentItems();
            _recentItems.Clear();
        }

        /// <summary>
        /// Removes all recent items that do not exist anymore
        /// </summary>
        public void CheckRecentItems()
        {
            EnsureRecentItems();
            var i = _recentItems.Count;
            // The loop walks backwards so that RemoveAt does not shift entries that have not been
            // checked yet.
            while (i-- > 0)
            {
                if (!File.Exists(_recentItems[i]))
                    _recentItems.RemoveAt(i);
            }
        }

        /// <summary>
        /// Removes a specific path from the recent items
        /// </summary>
        /// <param name="path">The path to remove</param>
        public void RemoveRecentItem(string path)
        {
            EnsureRecentItems();
            if (!_recentItems.Contains(path))
                return;
            _recentItems.Remove(path);
        }

        /// <summary>
        /// Called when a document needs to be added to the recent items
        /// </summary>
        /// <param name="path">The path to add</param>
        protected virtual void AddToRecentItems(string path)
        {
            // Images handed over by another program are never added to the recent list or the jump
            // list.
            if (IsEditingExternalImage)
                return;
            EnsureRecentItems();
            // Paths whose files no longer exist are pruned first, so the index and size limit
            // below only count files that exist.
            CheckRecentItems();
            if (!File.Exists(path))
                return;
            if (_recentItems.Contains(path))
            {
                var index = _recentItems.IndexOf(path);
                // A path already at the top is left alone and is not added to the jump list again.
                if (index <= 0) return;
                _recentItems.Move(index, 0);
                JumpList.AddToRecentCategory(path);
                return;
            }
            _recentItems.Insert(0, path);
            // The list is capped at 8 entries. After inserting at the front, the ninth entry
            // (index 8) is the oldest one, and it is dropped.
            if (_recentItems.Count > 8)
            {
                _recentItems.RemoveAt(8);
            }
            JumpList.AddToRecentCategory(path);
        }

        /// <summary>
        /// Gets the icon for a specific recent item
        /// </summary>
        /// <param name="path">The path to the file</param>
        /// <param name="index">The index in the recent items list</param>
        /// <returns>The resource key for the icon</returns>
        protected virtual object GetRecentItemIcon(string path, int index)
        {
            return null;
        }

        /// <summary>
        /// Gets the icon for the clear recently opened item list
        /// </summary>
        /// <returns>The resource key for the icon</returns>
        protected virtual object GetClearRecentItemsIcon()
        {
            return null;
        }
        #endregion

        #region MessageDialog & dialogs
        protected virtual MessageDialogResult ShowMessageDialog(string message, string title,
            string yesLabel, string noLabel, string cancelLabel, string details = null,
            string header = null, object content = null)
        {
            // Drag and drop on the main window is blocked while the modal dialog is showing, and
            // restored when the using block ends.
            using (new PreventDragDrop(System.Windows.Application.Current?.MainWindow))
            {

                // An empty title falls back to AppName.
                return SimpleMessageDialog.Show(System.Windows.Application.Current?.MainWindow,
                    message, string.IsNullOrEmpty(title) ? AppName : title,
                    yesLabel: yesLabel, noLabel: noLabel, cancelLabel: cancelLabel, details: details,
                    header: header, content: content);

            }
        }

        protected virtual MessageDialogResult ShowMessageDialogBruno(string message, string title,
            string yesLabel, string noLabel, string cancelLabel, string details = null,
            string header = null, object content = null)
        {
            using (new PreventDragDrop(System.Windows.Application.Current?.MainWindow))
            {

                // Same as ShowMessageDialog, but the buttons are laid out in Yes, No, Cancel
                // order.
                return SimpleMessageDialog.Show(System.Windows.Application.Current?.MainWindow,
                    message, string.IsNullOrEmpty(title) ? AppName : title,
                    yesLabel: yesLabel, noLabel: noLabel, cancelLabel: cancelLabel, details: details,
                    header: header, content: content, order: Controls.ButtonsOrder.YesNoCancel);
            }
        }

        public virtual bool? ShowSerializationDialog(string productName, LicenseInformation licInfo, string buyUrl, string supportUrl, string cancelText = null, string okText = null)
        {
            return true; //don't show
        }

        /// <summary>
        /// Shows a specific filepicker and sets the LastDirectory property based on the result of the
        /// dialog
        /// </summary>
        /// <param name="filePicker">The file picker to show</param>
        /// <returns>True if the user successfully selected a file, false otherwise</returns>
        protected bool ShowFilePicker(FilePicker filePicker)
        {
            var success = false;
            using (new PreventDragDrop(System.Windows.Application.Current?.MainWindow))
            {
                try
                {
                    success = filePicker.ShowDialog();
                }
                catch (Exception)
                {
                    // If the dialog throws, the first filter pair (description|pattern) is dropped
                    // and the dialog is tried once more. For example, "A|*.a|B|*.b" becomes
                    // "B|*.b". A filter with a single pair is not retried, and success stays
                    // false.
                    var extensions = filePicker.FileDialog.Filter.Split('|').ToList();
                    if (extensions.Count > 2)
                    {
                        extensions.RemoveRange(0, 2);
                        filePicker.FileDialog.Filter = string.Join("|", extensions);
                        success = filePicker.ShowDialog();
                    }
                }
            }
            // LastDirectory changes only after a file is chosen. A cancelled dialog leaves it as
            // it was.
            if (success)
                LastDirectory = Path.GetDirectoryName(filePicker.FileName);
            return success;
        }

        #endregion MessageDialog & dialogs

        #region Project commands
        /// <summary>
        /// Gets the application name
        /// </summary>
        public virtual string AppName { get { return string.Empty; } }

        /// <summary>
        /// Asks the user whether to save any changes (if there are any) and performs the save process accordingly
        /// </summary>
        /// <returns>True if success, false otherwise</returns>
        protected bool SaveAnyChanges()
        {
            // No prompt is shown when there are no unsaved changes or no project at all. Cancel,
            // or closing the dialog, returns false, and callers then abort.
            if (!IsProjectDirty)
                return true;

            var result = ShowMessageDialog(StringTable.SaveAnyChanges_Message, null,
                StringTable.SaveAnyChanges_Save, StringTable.SaveAnyChanges_Discard, StringTable.SaveAnyChanges_Cancel);
            switch (result)
            {
                // Saving may open Save As. Cancelling that dialog also returns false.
                case MessageDialogResult.Yes: return SaveProject();
                case MessageDialogResult.No: return true;
            }
            return false;
        }

        /// <summary>
        /// Closes the project and asks the user whether to save any changes (using the SaveAnyChanges() method)
        /// </summary>
        /// <returns>True if success, false if not</returns>
        public virtual bool CloseProject()
        {
            // When the user cancels, or the save fails, the project stays open.
            if (!SaveAnyChanges())
                return false;
            ReallyCloseProject();
            return true;
        }

        /// <summary>
        /// Saves the currently opened project or displays a save as dialog if it doesn't exist yet
        /// </summary>
        /// <returns>True if success, false otherwise</returns>
        public virtual bool SaveProject()
        {
            // A path that is set but whose file no longer exists also goes through Save As, so the
            // user picks a new location instead of the save silently recreating the file.
            if (string.IsNullOrEmpty(ActiveDocument.Path) || !File.Exists(ActiveDocument.Path))
            {
                return SaveProjectAs();
            }

            return ReallySaveProject(ActiveDocument.Path);
        }

        protected virtual FilePicker GetSaveFilePicker()
        {
            return FilePicker.GetSaveFilePicker(System.Windows.Application.Current?.MainWindow,
                StringTable.SaveProject, StringTable.AllFilesFilter, ActiveDocument.Path);
        }

        /// <summary>
        /// Displays the save as dialog and saves the project
        /// </summary>
        /// <returns>True if the project was saved, false otherwise</returns>
        public virtual bool SaveProjectAs()
        {
            var filePicker = GetSaveFilePicker();
            return ShowFilePicker(filePicker) && ReallySaveProject(filePicker.FileName);
        }

        /// <summary>
        /// Saves the currently edited project with a specific filename
        /// </summary>
        /// <param name="fileName">The file name to use</param>
        /// <param name="restoreFileName">They value specifying whether the file name should be restored after the save operation completes or not</param>
        /// <returns>True if success, false otherwise</returns>
        protected virtual bool ReallySaveProject(string fileName, bool restoreFileName = false)
        {
            var success = false;
            // The document is saved through its Path property, so Path is switched to the target
            // before Save. With restoreFileName set, the old path is put back afterwards whether
            // or not the save succeeded.
            var oldFileName = ActiveDocument.Path;
            ActiveDocument.Path = fileName;
            try
            {
                success = ActiveDocument.Save();
            }
            catch (UnauthorizedAccessException e)
            {
                ShowMessageDialog(e.Message, string.Empty, StringTable.OK, null, null);
            }
            catch (Exception e)
            {
                ShowCannotSaveProjectMessage(e);
            }
            if (restoreFileName)
            {
                ActiveDocument.Path = oldFileName;
            }
            return success;
        }

        protected virtual void ShowCannotSaveProjectMessage(Exception e)
        {
            ShowMessageDialog(StringTable.CannotSaveProject, string.Empty, StringTable.OK, null, null);
        }

        protected virtual void ShowCannotOpenProjectMessage(Exception e)
        {
            // Unsupported formats show the exception text as details. Every other failure shows
            // only the generic message.
            if (e is System.NotSupportedException)
            {
                ShowMessageDialog(StringTable.BadFileFormat, null, StringTable.OK, null, null, e.Message);
            }
            else
            {
                ShowMessageDialog(StringTable.CannotOpenProject, null, StringTable.OK, null, null);
            }

        }

        /// <summary>
        /// Actually closes the project (removing all documents and views from the document and view services)
        /// </summary>
        public void ReallyCloseProject()
        {
            // Does nothing when no project is open. It does not prompt to save; use CloseProject
            // for that.
            if (ActiveDocument == null)
                return;

            DocumentService.CloseDocument(ActiveDocument);

            // A one-shot half-second timer that posts an empty dispatcher operation after the
            // document is closed.
            var timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(0.5);
            timer.Tick += Timer_Tick;
            timer.Start();

        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            var timer = (DispatcherTimer)sender;
            // The handler is removed and the timer stopped on the first tick, so each close fires
            // it only once.
            timer.Tick -= Timer_Tick;
            timer.Stop();

            // During application shutdown Application.Current can be null, and then nothing is
            // posted.
            if (Application.Current == null) return;

            Application.Current.Dispatcher.BeginInvoke(new Action(() => { }));
        }

        protected virtual FilePicker GetOpenProjectFilePicker()
        {
            return FilePicker.GetOpenFilePicker(
                System.Windows.Application.Current?.MainWindow, StringTable.OpenProject,
                StringTable.AllFilesFilter, false, LastDirectory);
        }

        /// <summary>
        /// Loads a specific project file and starts the project
        /// </summary>
        /// <param name="fileName">The file name of the project to load</param>
        /// <param name="duplicate">True if the file must be opened as duplicate (SaveAs) or not</param>
        /// <param name="forcereload">Force file to be reloaded from disk</param>
        /// <returns>True if the project opened and started, false otherwise</returns>
        public virtual bool OpenProject(string fileName = null, bool duplicate = false, bool forcereload = false)
        {
            // The current path is captured before anything is opened, so a forced reload can put
            // it back on the reloaded document.
            var oldFileName = ActiveDocument?.Path;

            // A forced reload skips the save prompt, so unsaved changes are discarded without
            // asking.
            if (!forcereload)
            {
                if (!SaveAnyChanges())
                    return false;
            }

            if (string.IsNullOrEmpty(fileName))
            {
                var filePicker = GetOpenProjectFilePicker();
                if (ShowFilePicker(filePicker))
                {
                    fileName = filePicker.FileName;
                }
            }
            // A cancelled file picker leaves fileName empty, and the method returns false without
            // touching the open document.
            if (!string.IsNullOrEmpty(fileName))
            {
                try
                {
                    using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        // The stream only checks that the file can be read before the open
                        // picture is closed: the engine reads the picture from the document's
                        // path, and the end of its load is heard through the document's Ready
                        // (OnOpenedProjectReady).
                        // When duplicating, the new document then has no path, so the first save
                        // goes through Save As, and nothing is added to the recent items.
                        if (_OpenProject(fileName, OnOpenedProjectReady) && !duplicate && !forcereload)
                            AddToRecentItems(fileName);
                        if (duplicate)
                            ActiveDocument.Path = null;
                        if (forcereload)
                        { //reset filename to original for "reload"
                            // After a reload the document keeps its previous path, which may
                            // differ from the file it was read from. It falls back to fileName
                            // when no document was open before.
                            ActiveDocument.Path = oldFileName ?? fileName;
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Append(string.Format("C# open error: {0}", e.ToString()));
                    ShowCannotOpenProjectMessage(e);
                    return false;
                }
                return true;
            }
            return false;
        }






        protected bool _OpenProject(string fileName, EventHandler<List<Exception>> ready)
        {

            // The callback is stored before closing and opening, because OnProjectReady forwards
            // the document's Ready event to whichever callback was stored last.
            _ready = ready;
            ReallyCloseProject();
            try
            {
                // ...and create a new document using a filename
                var document = DesignerService.CreateDocumentWithFileName(fileName, false);
                DocumentService.OpenDocument(document);
                DocumentService.ActiveDocument = document;
                (ActiveDocument as EngineDocument).Ready += OnProjectReady;

                var documentView = ActiveDocument.CreateDefaultView();
                ViewService.OpenView(documentView);
                ViewService.ActiveView = documentView;
            }
            catch (Exception e)
            {
                Logger.Append(string.Format("C# open error: {0}", e.ToString()));
                ShowCannotOpenProjectMessage(e);
                return false;
            }


            return true;
        }



        private void OnProjectReady(object sender, List<Exception> e)
        {
            _ready?.Invoke(sender, e);
        }

        /// <summary>
        /// Raised from the engine's load task when it ends. A picture whose pyramid could not be
        /// built is closed, which ends its loading, and reported as one that cannot be opened.
        /// </summary>
        private void OnOpenedProjectReady(object sender, List<Exception> errors)
        {
            var engine = sender as BaseRenderingEngine;
            if (engine == null || engine.IsReady)
                return;
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A picture closed or replaced in the meantime is left alone.
                if ((ActiveViewModel as Calretec.Engine.ViewModels.EngineViewModel)?.RenderingEngine != engine)
                    return;
                RemoveRecentItem(ActiveDocument.Path);
                ReallyCloseProject();
                ShowCannotOpenProjectMessage(errors.LastOrDefault());
            }));
        }


        private string _lastDirectory;
        /// <summary>
        /// Gets or sets the last directory that was used by the FilePicker class to open a file
        /// </summary>
        public string LastDirectory
        {
            get
            {

                return _lastDirectory;
            }
            set
            {
                // Setting the same value again raises no change notification and does not call the
                // hook.
                if (_lastDirectory == value)
                    return;
                var oldValue = _lastDirectory;
                _lastDirectory = value;
                OnLastDirectoryChanged(oldValue, value);
                RaisePropertyChanged(() => LastDirectory);
            }
        }
        protected virtual void OnLastDirectoryChanged(string oldValue, string newValue)
        {
        }

        /// <summary>
        /// Gets or sets a collection of recent documents
        /// </summary>
        public StringCollection RecentDocuments
        {
            get
            {

                return _recentDocuments;
            }
            set
            {
                if (_recentDocuments == value)
                    return;
                var oldValue = _recentDocuments;
                _recentDocuments = value;
                OnRecentDocumentsChanged(oldValue, value);
                RaisePropertyChanged(() => RecentDocuments);
            }
        }
        protected virtual void OnRecentDocumentsChanged(StringCollection oldValue, StringCollection newValue)
        {
        }

        private EventHandler<List<Exception>> _ready;
        private StringCollection _recentDocuments;

        /// <summary>
        /// Opens a specific project from a Stream
        /// </summary>
        /// <param name="stream">The stream that contains the .project file's content</param>
        /// <param name="fileName">The path of the file to open</param>
        /// <param name="addToRecentFiles">The value specifying whether the document path should be added to the RecentItems or not</param>
        /// <returns>True if the project opened successfully, false otherwise</returns>
        protected bool OpenProject(Stream stream, string fileName, bool addToRecentFiles = true)
        {
            // Any current document is closed before the new one is created. A failure below
            // therefore leaves no project open, not the old one.
            ReallyCloseProject();
            try
            {
                // ...and create a new document using a stream
                var document = DesignerService.CreateDocumentWithStream(stream, fileName);
                DocumentService.OpenDocument(document);
                DocumentService.ActiveDocument = document;

                // The document is added to the recent items only after it has opened and become
                // active, so a file that fails to load is never listed.
                if (addToRecentFiles && !string.IsNullOrEmpty(fileName))
                    AddToRecentItems(fileName);
                var documentView = ActiveDocument.CreateDefaultView();
                ViewService.OpenView(documentView);
                ViewService.ActiveView = documentView;
            }
            catch (Exception e)
            {
                Logger.Append(string.Format("C# open error: {0}", e.ToString()));
                ShowCannotOpenProjectMessage(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The function should return true if the system has read permission
        /// on the directory denoted by the given path. The semantics for
        /// this function is:
        /// <ul>
        /// <li>Determines the access permissions of the current Windows
        /// user account.</li>
        /// <li>Answers true iff the account has read permission to the directory.</li>
        /// </ul>
        /// <param name="directory"></param>
        /// <returns></returns>
        public bool IsReadable(DirectoryInfo directory)
        {
            AuthorizationRuleCollection rules;
            WindowsIdentity identity;

            try
            {
                // Reading the ACL throws when the directory is missing or its permissions cannot
                // be read. Both cases count as not readable.
                rules = directory.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));
                identity = WindowsIdentity.GetCurrent();
            }
            catch (Exception)
            {
                return false;
            }


            var oResult = false;

            foreach (var oFsaRule in rules.OfType<FileSystemAccessRule>())
            {
                // A rule applies when it names the current user's SID directly or one of the
                // user's groups. Rules for any other identity are skipped.
                if (oFsaRule.IdentityReference.ToString() == identity.User.Value || identity.Groups.Contains(oFsaRule.IdentityReference))
                {
                    // if we find 1 permission that allows us to read ...
                    // ... then return true UNLESS we find a permission 
                    // that *prevents* us from reading 
                    if (((oFsaRule.FileSystemRights & FileSystemRights.Read)  == FileSystemRights.Read  ||
                         (oFsaRule.FileSystemRights & FileSystemRights.ReadAndExecute) == FileSystemRights.ReadAndExecute ||
                     (oFsaRule.FileSystemRights & FileSystemRights.ReadAttributes) == FileSystemRights.ReadAttributes ||
                             (oFsaRule.FileSystemRights & FileSystemRights.ListDirectory) == FileSystemRights.ListDirectory ||
                         (oFsaRule.FileSystemRights & FileSystemRights.ReadExtendedAttributes) == FileSystemRights.ReadExtendedAttributes ||
                             (oFsaRule.FileSystemRights & FileSystemRights.ReadPermissions) == FileSystemRights.ReadPermissions) &&
                              (oFsaRule.AccessControlType == AccessControlType.Deny)
                            )
                        return false;

                    // An Allow rule only records a result here, because a later Deny rule can
                    // still override it.
                    if (((oFsaRule.FileSystemRights & FileSystemRights.Read) == FileSystemRights.Read ||
                         (oFsaRule.FileSystemRights & FileSystemRights.ReadAndExecute) == FileSystemRights.ReadAndExecute ||
                     (oFsaRule.FileSystemRights & FileSystemRights.ReadAttributes) == FileSystemRights.ReadAttributes ||
                             (oFsaRule.FileSystemRights & FileSystemRights.ListDirectory) == FileSystemRights.ListDirectory ||
                         (oFsaRule.FileSystemRights & FileSystemRights.ReadExtendedAttributes) == FileSystemRights.ReadExtendedAttributes ||
                             (oFsaRule.FileSystemRights & FileSystemRights.ReadPermissions) == FileSystemRights.ReadPermissions) &&
                             (oFsaRule.AccessControlType == AccessControlType.Allow)
                            )
                        oResult = true;
                }
            }

            return oResult;
        }

        /// <summary>
        /// The function should return true if the system has write permission
        /// on the directory denoted by the given path. The semantics for
        /// this function is:
        /// <ul>
        /// <li>Determines the access permissions of the current Windows
        /// user account.</li>
        /// <li>Answers true iff the account has write permission to the directory.</li>
        /// </ul>
        /// <param name="directory"></param>
        /// <returns></returns>
        public bool IsWriteable(DirectoryInfo directory)
        {
            AuthorizationRuleCollection rules;
            WindowsIdentity identity;

            try
            {
                rules = directory.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));
                identity = WindowsIdentity.GetCurrent();
            }
            catch (Exception)
            {
                return false;
            }


            var oResult = false;

            foreach (var oFsaRule in rules.OfType<FileSystemAccessRule>())
            {
                if (oFsaRule.IdentityReference.ToString() == identity.User.Value || identity.Groups.Contains(oFsaRule.IdentityReference))
                {
                    // if we find 1 permission that allows us to write ...
                    // ... then return true UNLESS we find a permission 
                    // that *prevents* us from writing 
                    if (((oFsaRule.FileSystemRights & FileSystemRights.Write) == FileSystemRights.Write ||
                     (oFsaRule.FileSystemRights & FileSystemRights.WriteAttributes) == FileSystemRights.WriteAttributes ||
                              (oFsaRule.FileSystemRights & FileSystemRights.CreateFiles) == FileSystemRights.CreateFiles ||
                     (oFsaRule.FileSystemRights & FileSystemRights.WriteExtendedAttributes) == FileSystemRights.WriteExtendedAttributes ||
                        (oFsaRule.FileSystemRights & FileSystemRights.AppendData) == FileSystemRights.AppendData ||
                        (oFsaRule.FileSystemRights & FileSystemRights.CreateFiles) == FileSystemRights.CreateFiles) &&
                         (oFsaRule.AccessControlType == AccessControlType.Deny)
                        )
                        return false;

                    if (((oFsaRule.FileSystemRights & FileSystemRights.Write) == FileSystemRights.Write ||
                         (oFsaRule.FileSystemRights & FileSystemRights.WriteAttributes) == FileSystemRights.WriteAttributes ||
                                  (oFsaRule.FileSystemRights & FileSystemRights.CreateFiles) == FileSystemRights.CreateFiles ||
                         (oFsaRule.FileSystemRights & FileSystemRights.WriteExtendedAttributes) == FileSystemRights.WriteExtendedAttributes ||
                            (oFsaRule.FileSystemRights & FileSystemRights.AppendData) == FileSystemRights.AppendData ||
                            (oFsaRule.FileSystemRights & FileSystemRights.CreateFiles) == FileSystemRights.CreateFiles) &&
                     (oFsaRule.AccessControlType == AccessControlType.Allow)
                       )
                        oResult = true;
                }
            }

            // A directory counts as writeable only if it is also readable.
            return oResult && IsReadable(directory);
        }

        protected String GetDefaultSaveFileName()
        {
            // to not overwrite original images
            var sufix = "_original";

            // The document has to be open, because this reads ActiveDocument.Path without a null
            // check. An empty or null path is returned unchanged.
            var path = ActiveDocument.Path;
            if (!String.IsNullOrEmpty(path))
            {
                try
                {
                    var dirName = Path.GetDirectoryName(path);
                    var ext = Path.GetExtension(path);
                    var baseName = Path.GetFileNameWithoutExtension(path);

                    // When the source image's directory is not writeable, the suggested name moves
                    // to the user's Pictures folder and keeps the same base name and extension.
                    if (!IsWriteable(new DirectoryInfo(dirName)))
                    {
                        // directory without write permission: save in My Images
                        dirName = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                    }

                    // For example, C:\img\cat.png becomes C:\img\cat_original.png. A path with no
                    // directory part makes GetDirectoryName return null, so the DirectoryInfo
                    // constructor throws and the catch below returns null.
                    path = Path.Combine(dirName, baseName + sufix + ext);

                }
                catch
                {
                    // Any failure while building the name gives null rather than a partial path.
                    // Callers must handle a null suggestion.
                    path = null;
                }
            }
            return path;
        }

        #endregion

        #region Analytics

        public virtual bool TryTrackAppEvent(string screen, string category, string action, string label = null, int value = -1)
        {
            if (Application.Current == null)
                return false;

            // Only checks for, and reads, an Analytics property on the application object. It
            // returns true whenever that property exists.
            var prop = Application.Current.GetType().GetProperty("Analytics");
            if (prop != null)
            {
                prop.GetValue(Application.Current, null);
                return true;
            }
            return false;
        }

        public virtual bool TryTrackEvent(string category, string action, string label = null, int value = -1)
        {
            if (Application.Current == null)
                return false;

            var prop = Application.Current.GetType().GetProperty("Analytics");
            if (prop != null)
            {
                prop.GetValue(Application.Current, null);
                return true;
            }
            return false;
        }
        #endregion Analytics

        #region External editor
        /// <summary>
        /// Set this to tell pe that any subsequent changes should not be saved
        /// </summary>
        public bool IsWaitingExternalEditor
        {
            get { return _isWaitingExternalEditorSave; }
            set { SetAndRaisePropertyChanged(ref _isWaitingExternalEditorSave, value); }
        }

        public bool IsEditingExternalImage
        {
            get { return _isEditingExternalImage; }
            set { SetAndRaisePropertyChanged(ref _isEditingExternalImage, value); }
        }

        public string ExternalEditorName
        {
            get { return _externalEditorName; }
            set
            {
                // The derived messages are refreshed only when the name actually changes.
                if (!SetAndRaisePropertyChanged(ref _externalEditorName, value))
                    return;

                RaisePropertyChanged(() => ExternalEditingMessage);
                RaisePropertyChanged(() => SaveAndReturnToMessage);
                RaisePropertyChanged(() => CancelAndReturnToMessage);
            }
        }
        public string ExternalEditingMessage
        {
            get
            {
                // Both ExternalEditorName and AppName are put into the message text, so a null
                // name leaves that slot empty.
                return string.Format(StringTable.EditInExternalEditorMessage, ExternalEditorName, AppName);
            }
        }

        public string SaveAndReturnToMessage
        {
            get { return string.Format(StringTable.Command_SaveAndReturnToText, ExternalEditorName); }
        }

        public string CancelAndReturnToMessage
        {
            get { return string.Format(StringTable.Command_CancelAndReturnToText, ExternalEditorName); }
        }

        #endregion
    }
}
