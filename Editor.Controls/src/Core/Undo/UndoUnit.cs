namespace Calretec.Core.Undo
{
    /// <summary>
    /// Base of every undo unit. A new unit has been neither undone nor redone; Undo makes it
    /// redoable and Redo makes it undoable again.
    /// </summary>
    public abstract class UndoUnit : IUndoUnit
    {
        private bool canUndo;
        private bool canRedo;

        public virtual bool AllowsDeepMerge => false;

        public virtual bool CanUndo => this.canUndo;

        public virtual bool CanRedo => this.canRedo;

        public virtual bool IsHidden => false;

        /// <summary>
        /// Units merge only with units of the same key; by default every unit has its own.
        /// </summary>
        public virtual int MergeKey => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        /// <summary>
        /// The unit on which Merge is called is the earlier of the two; both have been done.
        /// </summary>
        public virtual UndoUnitMergeResult Merge(IUndoUnit otherUnit, out IUndoUnit mergedUnit)
        {
            mergedUnit = null;
            return UndoUnitMergeResult.CouldNotMerge;
        }

        public virtual void Undo()
        {
            this.canUndo = false;
            this.canRedo = true;
        }

        public virtual void Redo()
        {
            this.canRedo = false;
            this.canUndo = true;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
