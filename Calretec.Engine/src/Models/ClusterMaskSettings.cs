/*
 * Keeps an observable list of ClusterMaskInfo entries and forwards their changes. On each
 * collection change it unhooks removed entries, hooks added ones and calls OnMaskChanged. A hooked
 * entry's detailed property change is raised again on these settings under an index-prefixed name.
 * IsDefault and IsIdentity are true exactly when the list is empty.
 */
using Calretec.Imaging;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Calretec.Engine.Models;

public class ClusterMaskSettings : SettingsBase
{
    public ClusterMaskSettings()
    {
        Masks.CollectionChanged += OnMasksCollectionChanged;
    }

    private void OnMasksCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.OldItems is not null)
        {
            foreach (INotifyPropertyChanged item in e.OldItems)
            {
                item.PropertyChanged -= OnMaskPropertyChanged;
            }
        }
        if (e.NewItems is not null)
        {
            foreach (INotifyPropertyChanged item in e.NewItems)
            {
                item.PropertyChanged += OnMaskPropertyChanged;
            }
        }
        OnMaskChanged();
    }

    private void OnMaskPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Plain change args carry no old and new values, so they are dropped.
        if (e is not Calretec.Core.MVVM.DetailedPropertyChangedEventArgs detailedArgs)
        {
            return;
        }
        // Example: a change to the second entry's Opacity is raised as "1.Opacity".
        var memberName = $"{Masks.IndexOf(sender as ClusterMaskInfo)}.{e.PropertyName}";
        RaisePropertyChanged(detailedArgs.OldValue, detailedArgs.NewValue, memberName);
    }

    protected override void OnResetCore()
    {
        // Removing entries one at a time raises a Remove event for each, with OldItems filled in,
        // so every entry is unhooked. Clear raises a Reset event with no OldItems, which would
        // leave the handlers attached.
        while(Masks.Count>0)
        {
            Masks.RemoveAt(Masks.Count - 1);
        }
    }

    public override bool IsDefault => Masks.Count == 0;
    public override bool IsIdentity => IsDefault;

    private ObservableCollection<ClusterMaskInfo> _masks = [];
    public ObservableCollection<ClusterMaskInfo> Masks => _masks;

    internal override void OnMaskChanged()
    {
        base.OnMaskChanged();
    }
}
