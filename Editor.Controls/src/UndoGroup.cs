/*
 * Collects undo units into one compound unit. Add flattens nested groups, then tries to merge each
 * new unit with earlier units of the same merge key, newest first, and keeps the rest in insertion
 * order. Undo and Redo replay the children in opposite orders by reversing the list in place.
 * Merge combines two groups child by child, and IsClosed and the base's undo state stop further
 * Add calls.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using Calretec.Core.Undo;

#endregion

/// <summary>
/// An undo unit that holds other undo units and merges them where possible.
/// </summary>
internal sealed partial class UndoGroup : UndoUnit, IUndoUnitContainer, IUndoUnit, IDisposable, IUndoUnitProvider, IUndoUnitCrossUndoProvider
{
    private int containerId;
    private string description;
    private bool isHidden;
    private bool isClosed;
    private bool noDirtyState;
    private int documentOriginatorContainerId;
    private string documentOriginator;
    private OriginatorContainerType originatorContainerType;
    private static int nextContainerId;
    /// <summary>
    /// Candidate lists by MergeKey in insertion order, holding the same objects as units except
    /// those dropped when a unit without deep merge clears the index.
    /// </summary>
    private Dictionary<int, List<IUndoUnit>> unitsByMergeKey = new Dictionary<int, List<IUndoUnit>>();
    private List<IUndoUnit> units = new List<IUndoUnit>();

    public UndoGroup(string description, bool isHidden)
    {
        this.description = description;
        this.isHidden = isHidden;
        this.containerId = NextContainerId();
    }

    public string Description
    {
        get
        {
            return this.description;
        }
    }

    public bool IsEmpty
    {
        get
        {
            return this.units.Count == 0;
        }
    }

    public override bool IsHidden
    {
        get
        {
            // Hidden if the flag is set, or if there is at least one child and every child is
            // hidden; an empty unflagged group is visible. Children hidden, hidden, visible give
            // false.
            bool hidden = this.isHidden;
            if (!hidden && !this.IsEmpty)
            {
                hidden = true;
                foreach (IUndoUnit unit in this.units)
                {
                    if (!unit.IsHidden)
                    {
                        hidden = false;
                        break;
                    }
                }
            }

            return hidden;
        }
    }

    public bool IsClosed
    {
        get
        {
            return this.isClosed;
        }
        set
        {
            this.isClosed = value;
            if (!this.isClosed)
            {
                return;
            }

            // Closing freezes the computed value into the flag, so a group closed while all its
            // children are hidden stays hidden; reopening does not clear the flag.
            this.isHidden = this.IsHidden;
        }
    }

    public int ContainerId
    {
        get
        {
            return this.containerId;
        }
        set
        {
            this.containerId = value;
        }
    }

    public bool NoDirtyState
    {
        get
        {
            return this.noDirtyState;
        }
        set
        {
            this.noDirtyState = value;
        }
    }

    public string DocumentOriginator
    {
        get
        {
            return this.documentOriginator;
        }
        set
        {
            this.documentOriginator = value;
        }
    }

    public int DocumentOriginatorContainerId
    {
        get
        {
            return this.documentOriginatorContainerId;
        }
        set
        {
            this.documentOriginatorContainerId = value;
        }
    }

    public OriginatorContainerType OriginatorContainerType
    {
        get
        {
            return this.originatorContainerType;
        }
        set
        {
            this.originatorContainerType = value;
        }
    }

    public override bool AllowsDeepMerge
    {
        get
        {
            return true;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Children are disposed first, then both lists are emptied so the group no longer
            // holds any disposed unit.
            foreach (IUndoUnit unit in this.units)
            {
                unit.Dispose();
            }

            this.unitsByMergeKey.Clear();
            this.units.Clear();
        }

        base.Dispose(disposing);
    }

    public override void Undo()
    {
        // Reversing in place makes the last added child undo first and leaves the list reversed,
        // so Redo's reverse restores insertion order; this relies on Undo and Redo alternating.
        // With children A, B, C, Undo runs C, B, A and Redo then runs A, B, C.
        this.units.Reverse();
        foreach (IUndoUnit unit in this.units)
        {
            unit.Undo();
        }

        base.Undo();
    }

    public override void Redo()
    {
        this.units.Reverse();
        foreach (IUndoUnit unit in this.units)
        {
            unit.Redo();
        }

        base.Redo();
    }

    public void Add(IUndoUnit unit)
    {
        if (this.isClosed)
        {
            throw new InvalidOperationException(LocalizedResources.GetUndoGroupClosedMessage());
        }

        if (this.CanRedo || this.CanUndo)
        {
            throw new InvalidOperationException(LocalizedResources.GetUndoGroupAlreadyExecutedMessage());
        }

        // A nested group is not kept: each of its children is added in turn, so they merge against
        // this group's units, and the inner group's description and flags are dropped.
        UndoGroup group = unit as UndoGroup;
        if (group != null)
        {
            foreach (IUndoUnit child in group.units)
            {
                this.Add(child);
            }

            return;
        }

        List<IUndoUnit> candidates;
        bool merged = false;
        bool allowsDeepMerge = unit.AllowsDeepMerge;
        // Candidates are tried newest first. A merge into one replaces the existing unit at its
        // position in both lists; a merge into nothing removes the existing unit and never stores
        // the new one. Without a merge, the search moves to the next older candidate only if both
        // units allow deep merge.
        if (this.unitsByMergeKey.TryGetValue(unit.MergeKey, out candidates))
        {
            for (int i = candidates.Count - 1; i >= 0; i--)
            {
                IUndoUnit existing = candidates[i];
                IUndoUnit mergedUnit;
                UndoUnitMergeResult result = existing.Merge(unit, out mergedUnit);
                if (result == UndoUnitMergeResult.MergedIntoOneUnit)
                {
                    candidates[i] = mergedUnit;
                    this.units[this.units.IndexOf(existing)] = mergedUnit;
                    merged = true;
                    break;
                }

                if (result == UndoUnitMergeResult.MergedIntoNothing)
                {
                    this.units.Remove(existing);
                    candidates.RemoveAt(i);
                    merged = true;
                    break;
                }

                if (!allowsDeepMerge || !existing.AllowsDeepMerge)
                {
                    break;
                }
            }
        }

        // A unit without deep merge acts as a barrier: every candidate list is dropped, so later
        // units can merge only with this unit and those after it. This runs before the merged
        // check, so it also happens when the unit was merged.
        if (!allowsDeepMerge)
        {
            this.unitsByMergeKey.Clear();
            candidates = null;
        }

        if (merged)
        {
            return;
        }

        // New keys, and any key after a barrier, get a fresh candidate list; the unit is then
        // appended to both its list and units.
        if (candidates == null)
        {
            candidates = new List<IUndoUnit>();
            this.unitsByMergeKey[unit.MergeKey] = candidates;
        }

        candidates.Add(unit);
        this.units.Add(unit);
    }

    public override string ToString()
    {
        using (StringWriter writer = new StringWriter(CultureInfo.InvariantCulture))
        {
            string id = this.ContainerId.ToString(CultureInfo.InvariantCulture);
            writer.WriteLine(StringDecoder.Decode(411634950) + id + StringDecoder.Decode(411634999) + this.Description + StringDecoder.Decode(411634985) + (this.IsHidden ? StringDecoder.Decode(411634978) : string.Empty));
            // Children are written from the last index to the first, each line of a child's text
            // prefixed so it sits under the header line; the printed order depends on whether Undo
            // has left the list reversed.
            for (int i = this.units.Count - 1; i >= 0; i--)
            {
                using (StringReader reader = new StringReader(this.units[i].ToString()))
                {
                    while (reader.Peek() != -1)
                    {
                        string line = reader.ReadLine();
                        writer.Write(StringDecoder.Decode(411634958));
                        writer.WriteLine(line);
                    }
                }
            }

            return writer.ToString();
        }
    }

    public override UndoUnitMergeResult Merge(IUndoUnit unit, out IUndoUnit mergedUnit)
    {
        UndoGroup other = unit as UndoGroup;
        // Only groups with equal Description and the same child count are paired index by index;
        // anything else goes to the base Merge.
        if (other != null && this.Description == other.Description && this.units.Count == other.units.Count)
        {
            int mergedIntoNothingCount = 0;
            int mergedIntoOneCount = 0;
            List<IUndoUnit> mergedUnits = new List<IUndoUnit>();
            for (int i = 0; i < this.units.Count; i++)
            {
                IUndoUnit result;
                UndoUnitMergeResult mergeResult = this.units[i].Merge(other.units[i], out result);
                if (mergeResult == UndoUnitMergeResult.MergedIntoOneUnit)
                {
                    mergedUnits.Add(result);
                    mergedIntoOneCount++;
                }
                else if (mergeResult == UndoUnitMergeResult.MergedIntoNothing)
                {
                    mergedIntoNothingCount++;
                }
            }

            // All children cancelling gives MergedIntoNothing, and all merging into one unit gives
            // a new group of the results. Any mix, such as two children where one cancels and one
            // merges, falls through to the base Merge.
            if (mergedIntoNothingCount == this.units.Count)
            {
                mergedUnit = null;
                return UndoUnitMergeResult.MergedIntoNothing;
            }

            if (mergedIntoOneCount == this.units.Count)
            {
                // The new group takes a fresh container id plus this group's Description and
                // IsHidden, and starts with an empty merge index.
                mergedUnit = new UndoGroup(this.Description, this.IsHidden) { units = mergedUnits };
                return UndoUnitMergeResult.MergedIntoOneUnit;
            }
        }

        return base.Merge(unit, out mergedUnit);
    }
}
