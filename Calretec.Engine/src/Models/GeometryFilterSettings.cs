/*
 * Keeps a list of masks and relays their changes. Adding or removing a mask hooks or unhooks its
 * PropertyChanged and raises "Value". A detailed change inside a mask is re-raised under the name
 * "index.Property", such as "2.Radius". The settings count as default and identity only when the
 * list is empty.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Calretec.Core.MVVM;

namespace Calretec.Engine.Models
{
	public class GeometryFilterSettings : SettingsBase
	{
		//Private Members Region Start
		private readonly ObservableCollection<GeometryFilterInfo> _masks = new ObservableCollection<GeometryFilterInfo>();
		//Private Members Region End
		
		public GeometryFilterSettings()
		{
			this.Masks.CollectionChanged += this.OnLayerCollectionChanged;
		}
		private void OnLayerCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
			{
				foreach (NotificationObject notify in e.OldItems)
				{
					notify.PropertyChanged -= this.OnPropertyChanged;
				}
			}
			if (e.NewItems != null)
			{
				foreach (NotificationObject notify in e.NewItems)
				{
					notify.PropertyChanged += this.OnPropertyChanged;
				}
			}
			RaisePropertyChanged("Value");
		}

		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
            // Only detailed args carry old and new values; any other notification is dropped.
            if (!(e is DetailedPropertyChangedEventArgs))
		    {
                return;
		    }
            var dpe = (DetailedPropertyChangedEventArgs)e;
            // The index is looked up at the moment of the change, so the name reflects the mask's
            // current position.
            var propertyName = string.Format("{0}.{1}", Masks.IndexOf(sender as GeometryFilterInfo), e.PropertyName);
            RaisePropertyChanged(dpe.OldValue, dpe.NewValue, propertyName);
        }

		protected override void OnResetCore()
		{
			// Removing masks one at a time from the end raises a Remove event per mask with
			// OldItems set, so each handler is unhooked. Clear would raise Reset, which carries no
			// OldItems.
			while (this.Masks.Count > 0)
			{
				this.Masks.RemoveAt(this.Masks.Count - 1);
			}
		}

		public override bool IsDefault
		{
			get
			{
				return Masks.Count == 0;
			}
		}

		public override bool IsIdentity
		{
			get
			{
				return IsDefault;
			}
		}
        
		public ObservableCollection<GeometryFilterInfo> Masks
		{
			get
			{
				return this._masks;
			}
		}
	}
}
