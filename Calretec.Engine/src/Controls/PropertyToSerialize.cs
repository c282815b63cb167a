/*
 * Models one node in a tree of properties with a three-state IsSerialized flag that is kept
 * consistent between parents and children. Setting a value on a node pushes it down to every
 * sub-property and asks the parent to recompute its own state: true if all children are true,
 * false if all are false, null if they are mixed. The shared _ignoreChangedEvents flag stops these
 * downward and upward updates from triggering each other endlessly. Children must be attached
 * through AddSubProperty, because adding to SubProperties directly sets no parent link and skips
 * the recompute.
 */
using System.Collections.ObjectModel;
using Calretec.Core.MVVM;
using Calretec.Engine.Properties;

namespace Calretec.Engine.Controls;

public partial class PropertyToSerialize : NotificationObject
{
    private PropertyToSerialize? _parent;
    private ObservableCollection<PropertyToSerialize> _subProperties;
    private bool? _isSerialized;
    private bool _ignoreChangedEvents;
    private string _propertyName;
    private string _localizedPropertyName;
    private bool _isStandard;
    private bool _affectsRender;
    private bool _isHidden;

    public PropertyToSerialize(string name, bool isSerialized, bool affectsRender)
    {
        PropertyName = name;
        // Looks up the display name under the key AdditionalProperties_ followed by the name, and
        // falls back to the raw name when no resource exists.
        LocalizedPropertyName = StringTable.ResourceManager.GetString($"AdditionalProperties_{name}", StringTable.Culture) ?? PropertyName;
        // This one name is always hidden and serialized, whatever isSerialized was passed.
        if (name == "ManipulationTargetPlacement")
        {
            IsHidden = true;
            IsSerialized = true;
        }
        else
            IsSerialized = isSerialized;
        // Only these four names are marked non-standard; every other name counts as standard.
        IsStandard = name is not "Transforms" and not "RegionOfInterestPlacement" and not "DisplayROIUnitXSize" and not
            "DisplayROIUnitYSize";
        AffectsRender = affectsRender;
        // Assigned after IsSerialized has already run, which is why HasSubProperties checks for
        // null.
        _subProperties = [];
    }

    public string PropertyName
    {
        get => _propertyName;
        set => _propertyName = value;
    }

    public string LocalizedPropertyName
    {
        get => _localizedPropertyName;
        set => _localizedPropertyName = value;
    }

    public bool IsStandard
    {
        get => _isStandard;
        internal set => _isStandard = value;
    }

    public bool AffectsRender
    {
        get => _affectsRender;
        internal set => _affectsRender = value;
    }

    public bool IsHidden
    {
        get => _isHidden;
        set => _isHidden = value;
    }

    public bool? IsSerialized
    {
        get => _isSerialized;
        set
        {
            var oldValue = _isSerialized;
            if (oldValue != value)
            {
                _isSerialized = value;
                RaisePropertyChanged(nameof(IsSerialized));
                if (_parent != null)
                    _parent.UpdateIsSerializedFromChildren();
                // Null is never pushed down. Example: with children A true and B false the parent
                // is null; setting the parent to true sets B to true, and B's call back into this
                // parent returns early because the flag is set.
                if (HasSubProperties && ! _ignoreChangedEvents && _isSerialized.HasValue)
                {
                    _ignoreChangedEvents = true;
                    foreach (var subProperty in SubProperties)
                        subProperty.IsSerialized = _isSerialized;
                    _ignoreChangedEvents = false;
                }
            }
        }
    }

    internal void UpdateIsSerializedFromChildren()
    {
        if (_ignoreChangedEvents)
            return;
        _ignoreChangedEvents = true;
        // With no children, both All calls return true, so the result is true.
        bool? newValue = SubProperties.All(p => p.IsSerialized == true)
            ? true
            : SubProperties.All(p => p.IsSerialized == false)
                ? false
                : null;
        // The flag stops this setter from pushing the value back down, but it still notifies this
        // node's own parent, so the recompute climbs the tree.
        IsSerialized = newValue;
        _ignoreChangedEvents = false;
    }


    public ObservableCollection<PropertyToSerialize> SubProperties
        => _subProperties;

    public void AddSubProperty(PropertyToSerialize subProp)
    {
        SubProperties.Add(subProp);
        // The parent link is set before the recompute so that later changes to the child also
        // reach this node.
        subProp._parent = this;
        UpdateIsSerializedFromChildren();
    }

    public bool HasSubProperties
        => _subProperties != null && _subProperties.Count > 0;
}
