/*
 * Holds the list of mask layers and raises each mask's detailed property change again under an
 * indexed path, for example LuminosityMasks[0].Start. This lets one subscriber see edits to any
 * mask. The settings count as default, and as identity, exactly when the list is empty.
 * ShowMaskAtIndex is not serialized and starts at -1.
 */
namespace Calretec.Engine.Models
{
    using Newtonsoft.Json;
    using Calretec.Core.MVVM;
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;

    public class LuminosityMaskSettings : SettingsBase
    {
        public LuminosityMaskSettings()
        {
            LuminosityMasks.CollectionChanged += LuminosityMasksCollectionChanged;
        }

        /// <summary>
        /// Detaches handlers from removed masks and attaches them to added ones, then raises a
        /// collection-level change. Each element must derive from NotificationObject or the cast
        /// throws.
        /// </summary>
        private void LuminosityMasksCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    ((NotificationObject)item).PropertyChanged -= LuminosityMaskChanged;
                }
            }

            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    ((NotificationObject)item).PropertyChanged += LuminosityMaskChanged;
                }
            }

            RaisePropertyChanged();
        }

        private void LuminosityMaskChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e is not DetailedPropertyChangedEventArgs a)
            {
                return;
            }

            var propertyName = string.Format("LuminosityMasks[{0}].{1}", LuminosityMasks.IndexOf(sender as LuminosityMaskInfo), e.PropertyName);
            RaisePropertyChanged(a.OldValue, a.NewValue, propertyName);
        }

        /// <summary>
        /// Empties the list one item at a time, because each RemoveAt reports its mask and that
        /// mask's handler is detached; Clear would report no removed items.
        /// </summary>
        protected override void OnResetCore()
        {
            while (LuminosityMasks.Count > 0)
            {
                LuminosityMasks.RemoveAt(LuminosityMasks.Count - 1);
            }
        }

        /// <summary>
        /// Only the mask count decides this; inherited setting values play no part.
        /// </summary>
        public override bool IsDefault =>
            LuminosityMasks.Count == 0;

        public override bool IsIdentity =>
            IsDefault;

        [JsonIgnore]
        public int ShowMaskAtIndex
        {
            get => _showMaskAt;
            set => SetAndRaisePropertyChanged(ref _showMaskAt, value);
        }

        public ObservableCollection<LuminosityMaskInfo> LuminosityMasks { get; } = [];

        private int _showMaskAt = -1;
    }
}
