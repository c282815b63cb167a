/*
 * Records changes as nested containers of undo units and moves them between an undo list and a
 * redo list. CreateUndo opens a container on the open stack and returns an UndoTransaction. Units
 * added while it is open go into the innermost open container, and committing the outermost one
 * sends it through PushUndo, which may merge it with the previous step and drops the redo list.
 * Undo and Redo call Move, which refuses to run while any transaction is open or another move is
 * running. A saved marker on the undo list drives IsDirty.
 */
using System.Collections;
using System.Collections.ObjectModel;

namespace Calretec.Core.Undo
{
    /// <summary>
    /// The undo history of one document: the undo and redo stacks and the transactions still open.
    /// </summary>
    public interface IUndoService
    {
        event UndoStackChangedEventHandler UndoStackChanged;
        event UndoStackChangedEventHandler RedoStackChanged;

        /// <summary>
        /// True when the newest recorded step differs from the one marked by SetClean.
        /// </summary>
        bool IsDirty { get; }
        bool CanUndo { get; }
        bool CanRedo { get; }
        bool IsUndoing { get; }
        bool IsRedoing { get; }
        bool HasOpenTransaction { get; }
        string UndoDescription { get; }
        string RedoDescription { get; }

        void SetClean();
        void Add(IUndoUnit unit);
        IUndoTransaction CreateUndo(string description, bool isHidden);
        void Undo(IUndoUnitContainer container = null);
        void Redo(IUndoUnitContainer container = null);
        void Clear();
    }

    /// <summary>
    /// Undo and redo stacks of UndoGroup containers. A transaction opens a container; committing
    /// the outermost one puts it on the undo stack (merged with the previous step where the units
    /// allow it) and clears the redo stack.
    /// </summary>
    public class UndoService : IUndoService, IUndoStackProvider
    {
        /// <summary>
        /// Each list keeps its newest entry at the end, and Top reads it.
        /// </summary>
        private readonly List<IUndoUnitContainer> undoStack = new List<IUndoUnitContainer>();
        private readonly List<IUndoUnitContainer> redoStack = new List<IUndoUnitContainer>();
        /// <summary>
        /// Open transactions, outermost first and innermost last.
        /// </summary>
        private readonly List<IUndoUnitContainer> openStack = new List<IUndoUnitContainer>();
        /// <summary>
        /// The top of the undo list when SetClean last ran, or null if the list was empty then. It
        /// is compared by reference only.
        /// </summary>
        private IUndoUnitContainer cleanContainer;
        private bool isUndoing;
        private bool isRedoing;

        public event UndoStackChangedEventHandler UndoStackChanged;
        public event UndoStackChangedEventHandler RedoStackChanged;

        /// <summary>
        /// Newest first.
        /// </summary>
        public IEnumerable<IUndoUnitContainer> UndoStack => Enumerable.Reverse(this.undoStack).ToList();

        /// <summary>
        /// Newest first.
        /// </summary>
        public IEnumerable<IUndoUnitContainer> RedoStack => Enumerable.Reverse(this.redoStack).ToList();

        /// <summary>
        /// Example: SetClean on an empty list stores null. Recording a step makes the top differ,
        /// so the document is dirty, and undoing that step brings the top back to null, so it is
        /// clean again.
        /// </summary>
        public bool IsDirty => !ReferenceEquals(this.Top(this.undoStack), this.cleanContainer);

        /// <summary>
        /// Undo and redo are refused while a transaction is open or a move is running. Move
        /// enforces the same rule by throwing.
        /// </summary>
        public bool CanUndo => this.undoStack.Count > 0 && this.openStack.Count == 0 && !this.isUndoing && !this.isRedoing;

        public bool CanRedo => this.redoStack.Count > 0 && this.openStack.Count == 0 && !this.isUndoing && !this.isRedoing;

        public bool IsUndoing => this.isUndoing;

        public bool IsRedoing => this.isRedoing;

        public bool HasOpenTransaction => this.openStack.Count > 0;

        public string UndoDescription => this.Top(this.undoStack)?.Description;

        public string RedoDescription => this.Top(this.redoStack)?.Description;

        /// <summary>
        /// Unlike UndoStack, these read-only views are oldest first and wrap the live lists.
        /// </summary>
        public ICollection UndoContainers => new ReadOnlyCollection<IUndoUnitContainer>(this.undoStack);

        public ICollection RedoContainers => new ReadOnlyCollection<IUndoUnitContainer>(this.redoStack);

        public ICollection OpenContainers => new ReadOnlyCollection<IUndoUnitContainer>(this.openStack);

        /// <summary>
        /// All three factories make the same kind of visible UndoGroup. Only CreateUndo can make a
        /// hidden one.
        /// </summary>
        public IUndoUnitContainer CreateUndoContainer(string description) => new UndoGroup(description, false);

        public IUndoUnitContainer CreateRedoContainer(string description) => new UndoGroup(description, false);

        public IUndoUnitContainer CreateOpenContainer(string description) => new UndoGroup(description, false);

        public void SetClean()
        {
            this.cleanContainer = this.Top(this.undoStack);
        }

        /// <summary>
        /// Does the unit (Redo), then adds it to the innermost open transaction, or records it as a
        /// step of its own. A unit made after its change was applied skips that first Redo itself.
        /// </summary>
        public void Add(IUndoUnit unit)
        {
            if (unit == null)
                throw new ArgumentNullException(nameof(unit));
            // The unit is applied here, before it is stored, and again on each later Redo.
            unit.Redo();
            IUndoUnitContainer open = this.Top(this.openStack);
            if (open != null)
            {
                open.Add(unit);
                return;
            }

            // A unit added outside any transaction becomes a step of its own. It takes the unit's
            // name when the unit is itself a container, and is otherwise unnamed.
            UndoGroup group = new UndoGroup(unit is IUndoUnitContainer c ? c.Description : string.Empty, false);
            group.Add(unit);
            this.PushUndo(group);
        }

        public IUndoTransaction CreateUndo(string description, bool isHidden)
        {
            UndoGroup group = new UndoGroup(description, isHidden);
            // Each call opens a deeper level. The container stays on the open stack until its
            // transaction is committed, cancelled or disposed.
            this.openStack.Add(group);
            return new UndoTransaction(this, group);
        }

        /// <summary>
        /// Undoes the newest step, or every step down to and including the given container.
        /// </summary>
        public void Undo(IUndoUnitContainer container = null)
        {
            this.Move(this.undoStack, this.redoStack, container, true);
            // The events are raised once per call, however many steps moved. If Move throws,
            // neither event is raised.
            this.OnUndoStackChanged(UndoStackChangeType.NodeRemoved);
            this.OnRedoStackChanged(UndoStackChangeType.NodeAdded);
        }

        /// <summary>
        /// Redoes the newest undone step, or every step down to and including the given container.
        /// </summary>
        public void Redo(IUndoUnitContainer container = null)
        {
            this.Move(this.redoStack, this.undoStack, container, false);
            this.OnRedoStackChanged(UndoStackChangeType.NodeRemoved);
            this.OnUndoStackChanged(UndoStackChangeType.NodeAdded);
        }

        /// <summary>
        /// Takes steps off one stack, undoing or redoing each, and puts them on the other.
        /// </summary>
        private void Move(List<IUndoUnitContainer> from, List<IUndoUnitContainer> to, IUndoUnitContainer container, bool undo)
        {
            // This also stops a unit's Undo or Redo from starting another move from inside the
            // current one.
            if (this.openStack.Count > 0 || this.isUndoing || this.isRedoing)
                throw new InvalidOperationException();
            // A target container must be on the list being moved from.
            if (container != null && !from.Contains(container))
                throw new ArgumentException(null, nameof(container));
            this.isUndoing = undo;
            this.isRedoing = !undo;
            try
            {
                while (from.Count > 0)
                {
                    IUndoUnitContainer top = from[from.Count - 1];
                    from.RemoveAt(from.Count - 1);
                    if (undo)
                        top.Undo();
                    else
                        top.Redo();
                    to.Add(top);
                    // With no target, exactly one step moves. Example: undo list A, B, C and
                    // Undo(B) undoes C and then B, leaving the redo list C, B, so the next Redo
                    // redoes B first.
                    if (container == null || ReferenceEquals(top, container))
                        break;
                }
            }
            finally
            {
                // The flags are reset even when a unit throws, so CanUndo and CanRedo do not stay
                // false.
                this.isUndoing = false;
                this.isRedoing = false;
            }
        }

        public void Clear()
        {
            // Open containers are neither disposed nor removed here; only recorded steps are.
            foreach (IUndoUnitContainer container in this.undoStack.Concat(this.redoStack))
                container.Dispose();
            this.undoStack.Clear();
            this.redoStack.Clear();
            // With the marker null and both lists empty, IsDirty reads false after a clear.
            this.cleanContainer = null;
            this.OnUndoStackChanged(UndoStackChangeType.StackCleared);
            this.OnRedoStackChanged(UndoStackChangeType.StackCleared);
        }

        internal void CloseTransaction(UndoTransaction transaction, bool commit)
        {
            IUndoUnitContainer container = transaction.Container;
            // An unknown or already removed container means the transaction has nothing left to
            // close.
            int index = this.openStack.LastIndexOf(container);
            if (index < 0)
                return;
            // Transactions nested inside this one end with it, the same way.
            while (this.openStack.Count > index + 1)
                this.openStack[this.openStack.Count - 1].IsClosed = true;
            // The container and every open container above it leave the open stack together.
            this.openStack.RemoveRange(index, this.openStack.Count - index);
            if (!commit)
            {
                // The changes already made are rolled back.
                container.Undo();
                container.Dispose();
                return;
            }

            // A committed but empty container records no step.
            container.IsClosed = true;
            if (container.IsEmpty)
            {
                container.Dispose();
                return;
            }

            // A nested commit becomes a unit of the enclosing container, so only the outermost
            // container reaches the undo list.
            IUndoUnitContainer parent = this.Top(this.openStack);
            if (parent != null)
            {
                parent.Add(container);
                return;
            }

            this.PushUndo(container);
        }

        /// <summary>
        /// A new step merges with the previous one where both allow it (see UndoGroup.Merge);
        /// the redo stack is dropped.
        /// </summary>
        private void PushUndo(IUndoUnitContainer container)
        {
            container.IsClosed = true;
            IUndoUnitContainer top = this.Top(this.undoStack);
            bool removed = false;
            // The step at the clean marker is never merged into, so the saved state keeps its own
            // container and IsDirty can still tell it apart.
            if (top != null && !ReferenceEquals(top, this.cleanContainer))
            {
                IUndoUnit merged;
                UndoUnitMergeResult result = top.Merge(container, out merged);
                // MergedIntoNothing means the two steps cancel out. The previous step is removed,
                // the new one is not stored, and the event reports a removal.
                if (result == UndoUnitMergeResult.MergedIntoNothing)
                {
                    this.undoStack.RemoveAt(this.undoStack.Count - 1);
                    removed = true;
                    container = null;
                }
                else if (result == UndoUnitMergeResult.MergedIntoOneUnit && merged is IUndoUnitContainer mergedContainer)
                {
                    this.undoStack.RemoveAt(this.undoStack.Count - 1);
                    mergedContainer.IsClosed = true;
                    container = mergedContainer;
                }
            }

            if (container != null)
                this.undoStack.Add(container);
            // Every newly recorded step disposes and drops the redo list, including one that was
            // merged or cancelled out.
            if (this.redoStack.Count > 0)
            {
                foreach (IUndoUnitContainer redo in this.redoStack)
                    redo.Dispose();
                this.redoStack.Clear();
                this.OnRedoStackChanged(UndoStackChangeType.StackCleared);
            }

            this.OnUndoStackChanged(removed ? UndoStackChangeType.NodeRemoved : UndoStackChangeType.NodeAdded);
        }

        private IUndoUnitContainer Top(List<IUndoUnitContainer> stack)
        {
            // Returns null for an empty list, which callers treat as no step.
            return stack.Count == 0 ? null : stack[stack.Count - 1];
        }

        /// <summary>
        /// Virtual so a subclass can act on changes; the base version only raises the event.
        /// </summary>
        protected virtual void OnUndoStackChanged(UndoStackChangeType changeType)
        {
            this.UndoStackChanged?.Invoke(this, new UndoStackChangedEventArgs(changeType));
        }

        protected virtual void OnRedoStackChanged(UndoStackChangeType changeType)
        {
            this.RedoStackChanged?.Invoke(this, new UndoStackChangedEventArgs(changeType));
        }
    }

    /// <summary>
    /// One open container of an UndoService. Disposing it before Commit cancels it.
    /// </summary>
    public sealed class UndoTransaction : IUndoTransaction
    {
        /// <summary>
        /// Set to null by the first close, so later Commit, Cancel or Dispose calls do nothing.
        /// This lets a using block call Commit and then be disposed without cancelling.
        /// </summary>
        private UndoService service;
        private readonly IUndoUnitContainer container;

        internal UndoTransaction(UndoService service, IUndoUnitContainer container)
        {
            this.service = service;
            this.container = container;
        }

        public IUndoUnitContainer Container => this.container;

        public void Commit()
        {
            this.Close(true);
        }

        public void Cancel()
        {
            this.Close(false);
        }

        public void Dispose()
        {
            this.Close(false);
        }

        private void Close(bool commit)
        {
            UndoService owner = this.service;
            if (owner == null)
                return;
            this.service = null;
            owner.CloseTransaction(this, commit);
        }
    }
}
