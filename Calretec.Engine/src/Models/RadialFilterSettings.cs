/*
 * Holds the list of radial filters for an image and turns changes to it into change notifications
 * on this settings object. Each filter added is subscribed and each one removed is unsubscribed; a
 * detailed property change on a filter is raised again with a path that includes its index. The
 * settings count as default and identity only while the list is empty.
 */
using Calretec.Core.MVVM;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Calretec.Engine.Models
{
    public class RadialFilterSettings : SettingsBase
    {
        ObservableCollection<RadialFilterInfo> _list = new ObservableCollection<RadialFilterInfo>();

        public RadialFilterSettings()
        {
            RadialFilters.CollectionChanged += RadialFilters_CollectionChanged;
        }

        private void RadialFilters_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Old items are unsubscribed before new ones are subscribed, so a replaced item no
            // longer reports changes.
            if (e.OldItems != null)
            {
                foreach (NotificationObject item in e.OldItems)
                {
                    item.PropertyChanged -= item_PropertyChanged;
                }
            }
            if (e.NewItems != null)
            {
                foreach (NotificationObject item in e.NewItems)
                {
                    item.PropertyChanged += item_PropertyChanged;
                }
            }
            RaisePropertyChanged();
        }

        void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e is DetailedPropertyChangedEventArgs)
            {
                var args = (DetailedPropertyChangedEventArgs)e;
                // Gives a path such as "RadialFilters[2].Feather", with the old and new values
                // passed on; plain PropertyChanged arguments are ignored.
                var name = string.Format("RadialFilters[{0}].{1}", RadialFilters.IndexOf(sender as RadialFilterInfo), e.PropertyName);
                this.RaisePropertyChanged(args.OldValue, args.NewValue, name);
            }
        }

        protected override void OnResetCore()
        {
            // Items are removed one at a time from the end; `Clear` would raise a Reset with no
            // old items, and the removed filters would stay subscribed.
            while (RadialFilters.Count > 0)
                RadialFilters.RemoveAt(RadialFilters.Count - 1);
        }

        public override bool IsDefault
        {
            get { return RadialFilters.Count == 0; }
        }

        public override bool IsIdentity
        {
            get { return IsDefault; }
        }

        public ObservableCollection<RadialFilterInfo> RadialFilters
        {
            get { return _list; }
        }
    }
}
