/*
 * Exposes a design-surface document's undo state and hands out edit transactions that wrap undo
 * transactions opened on the document's undo service. Each transaction ends by Commit, Cancel or
 * Dispose; whichever comes first ends it, and later calls do nothing. A committed transaction that
 * counts as a document change raises an IsDirty property change so that bindings read the dirty
 * state again. While any transaction is open, CanUndo and CanRedo report false.
 */
using System.IO;
using Calretec.Core;
using Calretec.Core.Undo;
using Calretec.Documents;

namespace Calretec.DesignSurface.Models
{
    /// <summary>
    /// A document edited on the design surface: its changes are made in edit transactions on the
    /// document's undo service.
    /// </summary>
    public abstract class SceneDocument : UndoDocumentBase, ISceneEditTransactionFactory
    {
        private readonly IDesignerContext designerContext;

        protected SceneDocument(IDesignerContext designerContext, string path, bool isReadOnly)
            : base(path, isReadOnly)
        {
            this.designerContext = designerContext;
        }

        public IDesignerContext DesignerContext => this.designerContext;

        /// <summary>
        /// False while a transaction is open, so an undo cannot run in the middle of an edit whose
        /// units are still being gathered.
        /// </summary>
        public bool CanUndo => !this.HasOpenTransaction && this.UndoService.CanUndo;

        public bool CanRedo => !this.HasOpenTransaction && this.UndoService.CanRedo;

        public string UndoDescription => this.UndoService.UndoDescription;

        public string RedoDescription => this.UndoService.RedoDescription;

        public bool IsUndoingOrRedoing => this.UndoService.IsUndoing || this.UndoService.IsRedoing;

        public virtual bool IsUndoTargetReadOnly => this.IsReadOnly;

        public bool HasOpenTransaction => this.UndoService.HasOpenTransaction;

        public ISceneEditTransaction CreateEditTransaction(string description)
        {
            // Defaults: visible in the history, counted as a document change, and of the Normal
            // type, which cancels on dispose unless it was committed.
            return this.CreateEditTransaction(description, false, true);
        }

        public ISceneEditTransaction CreateEditTransaction(string description, bool hidden, bool documentChange)
        {
            return this.CreateEditTransaction(description, hidden, documentChange, SceneEditTransactionType.Normal);
        }

        public virtual ISceneEditTransaction CreateEditTransaction(string description, bool hidden, bool documentChange, SceneEditTransactionType transactionType)
        {
            // The undo transaction is opened here, at creation, so units added afterwards go into
            // it until it is committed or cancelled.
            return new SceneEditTransaction(this, this.UndoService.CreateUndo(description, hidden), documentChange, transactionType);
        }

        /// <summary>
        /// Undoes the newest step, or the steps down to the given one.
        /// </summary>
        public void Undo(IUndoUnitContainer container = null)
        {
            this.UndoService.Undo(container);
        }

        public void Redo(IUndoUnitContainer container = null)
        {
            this.UndoService.Redo(container);
        }

        /// <summary>
        /// A scene document has no stream form of its own; a derived document that saves writes it.
        /// </summary>
        protected override void SaveCore(Stream stream)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// An edit transaction over one open undo container. Disposed while open, it commits if it
        /// is auto-committing and cancels otherwise.
        /// </summary>
        private sealed class SceneEditTransaction : ISceneEditTransaction
        {
            private readonly SceneDocument document;
            private readonly bool documentChange;
            private readonly SceneEditTransactionType transactionType;
            private IUndoTransaction transaction;

            public SceneEditTransaction(SceneDocument document, IUndoTransaction transaction, bool documentChange, SceneEditTransactionType transactionType)
            {
                this.document = document;
                this.transaction = transaction;
                this.documentChange = documentChange;
                this.transactionType = transactionType;
            }

            public void Commit(bool notifyDocument = true)
            {
                // The field is cleared before committing, so a repeated Commit, a Commit after
                // Cancel, or the Dispose that follows an explicit Commit all return here.
                if (this.transaction == null)
                    return;
                IUndoTransaction t = this.transaction;
                this.transaction = null;
                t.Commit();
                // Transactions created with documentChange false raise nothing, and notifyDocument
                // false also suppresses the notice.
                if (notifyDocument && this.documentChange)
                    this.document.RaisePropertyChanged("IsDirty");
            }

            public void Cancel(bool notifyDocument = true)
            {
                if (this.transaction == null)
                    return;
                IUndoTransaction t = this.transaction;
                this.transaction = null;
                t.Cancel();
            }

            public void Update()
            {
            }

            public void AddUndoUnit(IUndoUnit undoUnit)
            {
                // Once the transaction has ended, adding throws; while it is open, the unit is
                // given to the document's undo service rather than to the transaction object.
                if (this.transaction == null)
                    throw new InvalidOperationException();
                this.document.UndoService.Add(undoUnit);
            }

            public void Dispose()
            {
                // After an explicit Commit or Cancel, both branches find the field null and do
                // nothing, so a using block may commit early and still be disposed without effect.
                // Example: a Normal transaction disposed without Commit ends cancelled.
                if (this.transactionType == SceneEditTransactionType.AutoCommitting)
                    this.Commit(true);
                else
                    this.Cancel(true);
            }
        }
    }
}
