/*
 * Records a change of one named property on an object and writes it back through SetPropertyValue.
 * Undo and Redo both write the stored new value and then swap old and new, so calls alternate.
 */
using Calretec.Core.Undo;

namespace Calretec.Engine.Models.UndoUnits;

public sealed class PropertyChangeUndoUnit : UndoUnit
{
    private object? _newValue;
    private object _node;
    private object? _oldValue;
    private string _propertyKey;

    public PropertyChangeUndoUnit(object node, string propertyKey, object? oldValue, object? newValue)
    {
        _node = node;
        _propertyKey = propertyKey;
        _oldValue = oldValue;
        _newValue = newValue;
    }
    public bool IgnoreNextToggle { get; set; }
    public bool CouldNotMerge { get; set; }

    public override UndoUnitMergeResult Merge(IUndoUnit otherUnit, out IUndoUnit? mergedUnit)
    {
        mergedUnit = null;

        // Merging needs the same node and property. The merged unit runs from the other unit's old
        // value to this unit's new value. For example, 1→2 followed by 2→3 gives 1→3, while 2→1
        // cancels out.
        if (CouldNotMerge) return UndoUnitMergeResult.CannotBeMerged;

        if (otherUnit is not PropertyChangeUndoUnit unit) return UndoUnitMergeResult.CannotBeMerged;
        if (unit._node != _node || unit._propertyKey != _propertyKey) return UndoUnitMergeResult.CannotBeMerged;

        if (Equals(unit._oldValue, _newValue)) return UndoUnitMergeResult.CanceledOut;
        
        mergedUnit = new PropertyChangeUndoUnit(_node, _propertyKey, unit._oldValue, _newValue);
        return UndoUnitMergeResult.Merged;
    }

    public override void Redo()
    {
        base.Redo();
        ToggleValue();
    }
    private void ToggleValue()
    {
        if (IgnoreNextToggle)
        {
            IgnoreNextToggle = false;
        }
        else
        {
            _node.SetPropertyValue(_propertyKey, _newValue);
        }
        var temp = _oldValue;
        _oldValue = _newValue;
        _newValue = temp;
    }

    public override void Undo()
    {
        base.Undo();
        ToggleValue();
    }

    public override bool AllowsDeepMerge => true;
    /// <summary>
    /// Units for the same node and property get the same key, because the two hashes are combined.
    /// </summary>
    public override int MergeKey => _node.GetHashCode() ^ _propertyKey.GetHashCode();
}
