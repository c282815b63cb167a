using System;
using System.IO;

using Calretec.Core.Undo;

namespace Calretec.Documents
{
    /// <summary>
    /// Document whose dirty state also covers the undo history, not only the base flag.
    /// </summary>
    public abstract class UndoDocumentBase : DocumentBase
    {
        private IUndoService _undoService;

        /// <summary>
        /// When overridden in a derived class, saves content of the document to a file system using the specified stream.
        /// </summary>
        /// <param name="stream">The stream in which to save data.</param>
        protected abstract void SaveCore(Stream stream);

        protected UndoDocumentBase(String path, bool isReadOnly)
            : this(path, new  UndoService(), isReadOnly)
        {
        }

        protected UndoDocumentBase(String path, IUndoService undoService, bool isReadOnly)
            : base(path, isReadOnly)
        {
            _undoService = undoService;
            // Any change to the undo stack is reported as an IsDirty change, so undo and redo
            // refresh the dirty display.
            UndoService.UndoStackChanged += new UndoStackChangedEventHandler(_undoService_UndoStackChanged);
        }

        /// <summary>
        /// Releases all resources used by this <see cref="UndoDocumentBase"/>.
        /// </summary>
        /// <param name="disposing"><b>true</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The UndoStackChanged handler is detached and the field cleared. A later read of
            // UndoService creates a fresh service with no handler attached.
            if (_undoService != null)
                _undoService.UndoStackChanged -= new UndoStackChangedEventHandler(_undoService_UndoStackChanged);
            _undoService = null;

            base.Dispose(disposing);
        }

        void _undoService_UndoStackChanged(object sender, UndoStackChangedEventArgs e)
        {
            this.OnIsDirtyChanged(EventArgs.Empty);
        }

        public override bool IsDirty
        {
            get
            {
                // A dirty flag from the base class wins, even if the undo service reports that it
                // is clean.
                if(base.IsDirty)
                    return true;

                return UndoService != null && UndoService.IsDirty;
            }
        }


        public virtual IUndoService UndoService
        {
            get
            {
                // The service is created lazily, so this getter never returns null, even after
                // Dispose.
                if (_undoService == null)
                    _undoService = new UndoService();
                return _undoService;
            }
        }
    }
}
