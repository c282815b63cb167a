/*
 * Saves by rendering the edited photo through the view model that CreateDefaultView builds, so a
 * view must be created before Save or SaveCore throws. Save asks listeners via OnSaving whether to
 * go ahead, refuses a read-only target, writes to a ".temp" file beside the target, and then swaps
 * it in while keeping the old creation time. The container is told when the swap begins and when
 * it ends. Dirty state comes only from SourceIsDirty. Photomontage mode switches to a separate
 * undo history.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.ComponentModel;

using Calretec.Documents;
using Calretec.DesignSurface.Models;
using Calretec.DesignSurface;
using Calretec.Core.Undo;
using Calretec.Engine.Views;
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Models
{
    /// <summary>
    /// Scene document for the engine view. Its undo history does not make it dirty (the edits are
    /// counted by its view model, ModifiedSinceLastExport); only a change marked on the document
    /// itself does (SourceChanged, the "-dirty" switch). It uses its own undo history while in a
    /// photomontage.
    /// </summary>
    public class EngineDocument : SceneDocument, INotifyPropertyChanged
    {
        private bool isInPhotomontage;
        private IUndoService undoService;
        /// <summary>
        /// Relays the view model's Ready event, which is subscribed in CreateDefaultView.
        /// </summary>
        public event EventHandler<List<Exception>> Ready;

        public EngineDocument(IDesignerContext designerContext)
            : base(designerContext, null, false)
        {
        }

        public EngineDocument(IDesignerContext designerContext, string fileName)
            : base(designerContext, null, false)
        {
        }

        public EngineDocument(IDesignerContext designerContext, Stream inputStream)
            : base(designerContext, null, false)
        {
        }

        /// <summary>
        /// Set only by CreateDefaultView; each call replaces it, so SaveCore renders through the
        /// most recent view model.
        /// </summary>
        private EngineViewModel viewModel;

        /// <summary>
        /// The edited photo, rendered with the current settings by the document's view model and
        /// encoded in the format of the document's file.
        /// </summary>
        protected override void SaveCore(Stream stream)
        {
            if (viewModel == null)
                throw new InvalidOperationException("The document has no view to render from.");
            // The file extension of Path picks the output format, so "photo.jpg" is written as
            // ".jpg".
            viewModel.WriteImage(stream, System.IO.Path.GetExtension(Path), viewModel.Settings, false);
        }

        public override IDocumentView CreateDefaultView()
        {
            var vm = new EngineViewModel(this);
            viewModel = vm;
            // The subscription is made before the view is returned, so a Ready raised by the view
            // model reaches the document's listeners.
            vm.Ready += OnReady;
            return new EngineView(vm);
        }

        private void OnReady(object sender, List<Exception> e)
        {
            if (Ready != null)
                Ready(sender, e);
        }

        /// <summary>
        /// Left empty so nothing happens when the dirty state changes, including the call at the
        /// end of Save.
        /// </summary>
        protected override void OnIsDirtyChanged(EventArgs e)
        {
        }

        public override bool IsDirty
        {
            // Undo edits never make the document dirty; only SourceIsDirty does.
            get { return SourceIsDirty; }
        }

        public bool IsInPhotomontage
        {
            get { return isInPhotomontage; }
            set
            {
                // Returning early avoids a notification when the value does not change.
                if (isInPhotomontage == value) return;
                isInPhotomontage = value;
                RaisePropertyChanged("IsInPhotomontage");
            }
        }

        public override IUndoService UndoService
        {
            get
            {
                // Outside photomontage the shared base history is used. Inside, a separate history
                // is created on first use and then kept, so leaving and re-entering photomontage
                // reuses the same history.
                if (!isInPhotomontage)
                    return base.UndoService;

                if (undoService == null)
                    undoService = new UndoService();
                return undoService;
            }
        }

        public override bool Save()
        {
            bool success;
            Calretec.Documents.CancelEventArgs e = new Calretec.Documents.CancelEventArgs(false);

            OnSaving(e);
            if (e.Cancel) return false;

            success = false;
            // For example, "photo.jpg" becomes "photo.jpg.temp" in the same folder as the target.
            string tempFile = Path + ".temp";

            // The check runs before any file is written, so a read-only target throws with no temp
            // file left behind.
            if (File.Exists(Path) && (File.GetAttributes(Path) & FileAttributes.ReadOnly) != 0)
                throw new System.UnauthorizedAccessException(string.Format(CultureInfo.CurrentCulture, "'{0}' is readonly!", Path));

            try
            {
                DirectoryInfo di = new FileInfo(tempFile).Directory;
                // Creates the folder when the target's folder does not exist yet.
                if (!Directory.Exists(System.IO.Path.GetDirectoryName(tempFile)))
                    di.Create();

                using (var stream = new FileStream(tempFile, FileMode.Create))
                {
                    SaveCore(stream);
                    // Set only if SaveCore returns without throwing. When it throws, the finally
                    // block deletes the temp file and the exception then propagates out of Save.
                    success = true;
                }
            }
            finally
            {
                // The container is notified on both success and failure. DocumentSaveCompleted
                // sits in an inner finally, so it runs even if the file swap throws.
                if (Container != null)
                    Container.BeginDocumentSave(this);

                try
                {
                    if (success)
                    {
                        bool oldFileExisted = false;
                        var oldCreationTime = DateTime.Now;
                        try
                        {
                            if (File.Exists(Path))
                            {
                                // The creation time is captured before the delete because the
                                // moved file would otherwise carry the temp file's creation time;
                                // it is restored after the move.
                                oldCreationTime = File.GetCreationTime(Path);
                                oldFileExisted = true;
                                // NOTE: To prevent some IOExceptions ("Access to file path denied"), 
                                // remove temp/readonly attributes from destination file first
                                File.SetAttributes(Path, FileAttributes.Normal);
                                File.Delete(Path);
                            }
                        }
                        catch (IOException)
                        {
                            // Old file could not be deleted
                        }

                        // If the old file could not be deleted, this move throws because the
                        // destination still exists.
                        File.Move(tempFile, Path);

                        if (oldFileExisted)
                            File.SetCreationTime(Path, oldCreationTime);
                    }
                    else
                    {
                        if (File.Exists(tempFile))
                            File.Delete(tempFile);
                    }
                }
                finally
                {
                    if (Container != null)
                        Container.DocumentSaveCompleted(this, success);
                }
            }
            // Reached only after a successful save, since any failure leaves Save through an
            // exception.
            SourceIsDirty = false;
            // Marks whichever undo history is current as clean, which is the separate one while in
            // photomontage.
            UndoService.SetClean();
            OnSaved(EventArgs.Empty);
            OnIsDirtyChanged(EventArgs.Empty);
            // Cancellation was already handled above, so this always returns true.
            return !e.Cancel;
        }
    }
}
