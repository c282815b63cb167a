/*
 * Keeps an observable list of DustInfo spots and watches both the list and every spot in it.
 * Adding or removing spots triggers OnChanged and attaches or detaches the item handler. An edit
 * to one spot is forwarded as a change on an indexed path such as "Dusts[2].Radius".
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;

using Calretec.Core.MVVM;

namespace Calretec.Engine.Models
{
    public class DustSettings : SettingsBase
    {
        private ObservableCollection<DustInfo> dusts = new ObservableCollection<DustInfo>();

        public DustSettings()
        {
            // The subscription is made once here, and the collection is never replaced, so the
            // handler stays attached for the object's lifetime.
            dusts.CollectionChanged += OnDustsChanged;
        }

        private void OnDustsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Detaching removed items stops a spot taken out of the list from reporting changes
            // into these settings.
            if (e.OldItems != null)
                foreach (INotifyPropertyChanged i in e.OldItems)
                    i.PropertyChanged -= OnDusksPropertyChanged;

            if (e.NewItems != null)
                foreach (INotifyPropertyChanged i in e.NewItems)
                    i.PropertyChanged += OnDusksPropertyChanged;

            OnChanged();
        }

        private void OnDusksPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DetailedPropertyChangedEventArgs args = e as DetailedPropertyChangedEventArgs;
            // Plain PropertyChangedEventArgs are ignored, because the forwarded notification needs
            // the old and new values.
            if (args == null) return;
            // Example: a spot at index 2 changing Radius yields "Dusts[2].Radius". A sender not in
            // the list gives index -1.
            string prop = String.Format("Dusts[{0}].{1}", Dusts.IndexOf(sender as DustInfo), e.PropertyName);
            RaisePropertyChanged(args.OldValue, args.NewValue, prop);
        }

        protected override void OnResetCore()
        {
            // Items are removed one at a time instead of calling Clear. Clear raises a Reset whose
            // OldItems is null, which would leave the item handlers attached.
            while (Dusts.Count > 0)
                Dusts.RemoveAt(Dusts.Count - 1);
        }

        public override bool IsDefault
        {
            // Default means no spots at all; the values inside the spots play no part.
            get { return Dusts.Count == 0; }
        }

        public ObservableCollection<DustInfo> Dusts
        {
            get { return dusts; }
        }
    }
}
