/*
 * Holds a list of color-range masks and a ShowMask flag. Edits inside any mask are reported as
 * changes of this settings object. The constructor hooks the collection. Each add or remove then
 * attaches or detaches a PropertyChanged handler on the affected items and calls
 * InvalidateSettings. Item edits are raised again under an indexed name.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Calretec.Core.MVVM;

namespace Calretec.Engine.Models;

public class ColorRangeFilterSettings : SettingsBase
{
    public ColorRangeFilterSettings()
    {
        Masks.CollectionChanged += OnMasksCollectionChanged;
    }

    void OnMasksCollectionChanged(object @object, NotifyCollectionChangedEventArgs args)
    {
        if (args.OldItems != null)
        {
            // foreach casts every old or new item to NotificationObject, so an item of any other
            // type throws here.
            foreach (NotificationObject child in args.OldItems) child.PropertyChanged -= OnChildPropertyChanged;
        }
        if (args.NewItems != null)
        {
            foreach (NotificationObject child in args.NewItems) child.PropertyChanged += OnChildPropertyChanged;
        }

        // Runs after every collection change, including each single removal done by OnResetCore.
        InvalidateSettings();
    }

    void OnChildPropertyChanged(object @object, PropertyChangedEventArgs args)
    {
        // Only notices that carry old and new values are forwarded; plain PropertyChanged notices
        // are dropped.
        if (args is not DetailedPropertyChangedEventArgs detailed) return;

        // The path uses the item's current index, so a change of property P on the second mask is
        // raised as Masks[1].P.
        string name = $"{nameof(Masks)}[{Masks.IndexOf((@object as ColorRangeFilterInfo)!)}].{args.PropertyName}";

        RaisePropertyChanged(detailed.OldValue, detailed.NewValue, name);
    }

    bool showMask;
    public bool ShowMask
    {
        get => showMask;
        set => SetAndRaisePropertyChanged(ref showMask, value, nameof(ShowMask));
    }

    /// <summary>
    /// Removes one item at a time from the end instead of calling Clear. Each removal then reports
    /// its old item, so that item's handler gets detached; ObservableCollection.Clear reports a
    /// reset with no old items.
    /// </summary>
    protected override void OnResetCore()
    {
        while (Masks.Count > 0) Masks.RemoveAt(Masks.Count - 1);
    }

    /// <summary>
    /// With no masks the filter is both default and identity. ShowMask plays no part in either
    /// check.
    /// </summary>
    public override bool IsDefault => Masks.Count == 0;

    public override bool IsIdentity => IsDefault;

    readonly ObservableCollection<ColorRangeFilterInfo> masks = new();
    public ObservableCollection<ColorRangeFilterInfo> Masks => masks;
}
