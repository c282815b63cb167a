/*
 * Undo contracts in which a unit can undo, redo and try to merge with another unit. A container is
 * itself a unit and gathers other units under a description. A stack provider creates undo, redo
 * and open containers and exposes each group. A transaction wraps one container and ends in Commit
 * or Cancel.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Calretec.Core.Undo
{
    public interface IUndoStackProvider
    {
        ICollection UndoContainers { get; }
        ICollection RedoContainers { get; }
        ICollection OpenContainers { get; }

        IUndoUnitContainer CreateUndoContainer(string description);
        IUndoUnitContainer CreateRedoContainer(string description);
        IUndoUnitContainer CreateOpenContainer(string description);
    }

    public interface IUndoTransaction : IDisposable
    {
        IUndoUnitContainer Container { get; }

        void Cancel();
        void Commit();
    }

    public interface IUndoUnit : IDisposable
    {
        /// <summary>
        /// The returned UndoUnitMergeResult tells the caller how to read mergedUnit: one combined
        /// unit, nothing left, or no merge.
        /// </summary>
        UndoUnitMergeResult Merge(IUndoUnit otherUnit, out IUndoUnit mergedUnit);
        void Redo();
        void Undo();

        bool AllowsDeepMerge { get; }
        bool CanRedo { get; }
        bool CanUndo { get; }
        bool IsHidden { get; }
        int MergeKey { get; }
    }

    /// <summary>
    /// A container is itself an IUndoUnit, and Add accepts any IUndoUnit, so containers can be
    /// nested inside other containers.
    /// </summary>
    public interface IUndoUnitContainer : IUndoUnit, IDisposable
    {
        void Add(IUndoUnit unit);

        string Description { get; }
        bool IsClosed { get; set; }
        bool IsEmpty { get; }
        int ContainerId { get; set; }
    }

    public interface IUndoUnitCrossUndoProvider
    {
        bool NoDirtyState { get; set; }
        string DocumentOriginator { get; set; }
        int DocumentOriginatorContainerId { get; set; }
        OriginatorContainerType OriginatorContainerType { get; set; }
    }

    public interface IUndoUnitProvider
    {
        IList<IUndoUnit> Units { get; }
    }

    public enum OriginatorContainerType
    {
        Normal = 0,
        PurelyCrossUndoLink = 1,
    }

    public enum UndoStackChangeType
    {
        NodeAdded = 0,
        NodeRemoved = 1,
        StackCleared = 2,
    }

    public delegate void UndoStackChangedEventHandler(object sender, UndoStackChangedEventArgs e);

    /// <summary>
    /// The last three names are aliases that share values with the first three: Merged equals
    /// MergedIntoOneUnit, CanceledOut equals MergedIntoNothing, and CannotBeMerged equals
    /// CouldNotMerge. Because of this, a switch cannot list both names of a pair as separate case
    /// labels.
    /// </summary>
    public enum UndoUnitMergeResult
    {
        MergedIntoOneUnit = 0,
        MergedIntoNothing = 1,
        CouldNotMerge = 2,
        Merged = MergedIntoOneUnit,
        CanceledOut = MergedIntoNothing,
        CannotBeMerged = CouldNotMerge,
    }
}
