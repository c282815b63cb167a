/*
 * Records one change to a list-valued property of a settings node. A null old child means an
 * insert, a null new child means a removal, and otherwise the item at the stored index is
 * replaced. Undo and Redo share one toggle that applies the change and then swaps old and new, so
 * each call reverses the one before.
 */
using Calretec.Core.Undo;
using Calretec.Engine.ViewModels;
using System.Collections;

namespace Calretec.Engine.Models.UndoUnits;

public sealed class CollectionChangeUndoUnit : UndoUnit
{
    private int _indexInChildList;
    private object? _newChildNode;
    private SettingsBase? _node;
    private object? _oldChildNode;
    private EngineViewModel? _vm;
    private string? _propertyName;

    public CollectionChangeUndoUnit(EngineViewModel vm, SettingsBase node, string propertyName, int index, object? oldChildNode, object? newChildNode)
    {
        _propertyName = propertyName;
        _vm = vm;
        _node = node;
        _indexInChildList = index;
        _oldChildNode = oldChildNode;
        _newChildNode = newChildNode;
    }
    public bool IgnoreNextToggle { get; set; }

    public override void Redo()
    {
        base.Redo();
        ToggleNodeVisibility();
    }
    private void ToggleNodeVisibility()
    {
        // IgnoreNextToggle leaves the collection untouched once. The swap below still runs, so the
        // next Undo or Redo acts in the right direction.
        if (IgnoreNextToggle)
        {
            IgnoreNextToggle = false;
        }
        else
        {
            var collection = _node!.GetPropertyValue(_propertyName!) as IList;
            if (_oldChildNode == null)
            {
                collection!.Insert(_indexInChildList, _newChildNode!);
            }
            else if (_newChildNode == null)
            {
                collection!.RemoveAt(_indexInChildList);
            }
            else
            {
                collection![_indexInChildList] = _newChildNode;
            }
        }

        var temp = _oldChildNode;
        _oldChildNode = _newChildNode;
        _newChildNode = temp;
    }

    public override void Undo()
    {
        base.Undo();
        ToggleNodeVisibility();
    }
}
