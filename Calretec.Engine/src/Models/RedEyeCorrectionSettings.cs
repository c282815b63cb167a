/*
 * Holds red-eye correction parameters and a list of per-eye correction entries, and reports
 * changes to either through the settings' own change notifications. The constructor subscribes to
 * the list's CollectionChanged. From then on, each entry that is added gets its PropertyChanged
 * hooked and each entry that is removed is unhooked. A change on an entry is re-raised under an
 * indexed property path. Reset empties the list, which makes IsDefault true; IsIdentity only asks
 * whether any entry is active.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Calretec.Imaging;

namespace Calretec.Engine.Models
{
	public class RedEyeCorrectionSettings : SettingsBase
	{
		public RedEyeCorrectionSettings() : base()
		{
			// Must be attached before any entry is added, since only entries that pass through the
			// collection-changed handler get their PropertyChanged hooked.
			RedEyeCorrections.CollectionChanged += RedEyeCorrections_CollectionChanged;
		}

		void RedEyeCorrections_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Unhooking removed entries stops an entry that has left the list from still reporting
			// changes through these settings.
			if (e.OldItems != null)
			{
				foreach (RedEyeCorrectionInfo item in e.OldItems)
				{
					item.PropertyChanged -= Item_PropertyChanged;
				}
			}
			if (e.NewItems != null)
			{
				foreach (RedEyeCorrectionInfo item in e.NewItems)
				{
					item.PropertyChanged += Item_PropertyChanged;
				}
			}
			// Any add, remove, replace or reset of the list is reported as a change of these
			// settings as well.
			OnPropertyChanged();
		}

		void Item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only detailed change args carry the old and new values needed for the re-raise, so
			// an entry's plain PropertyChangedEventArgs are dropped here.
			if (!(e is Calretec.Core.MVVM.DetailedPropertyChangedEventArgs))
				return;
			var detailedArgs = (Calretec.Core.MVVM.DetailedPropertyChangedEventArgs)e;
			// Example: a change to IsActive on the entry at index 1 is re-raised as
			// "RedEyeCorrections[1].IsActive".
			string propertyName = string.Format("RedEyeCorrections[{0}].{1}", RedEyeCorrections.IndexOf(sender as RedEyeCorrectionInfo), e.PropertyName);
			this.RaisePropertyChanged(detailedArgs.OldValue, detailedArgs.NewValue, propertyName);
		}

		protected override void OnResetCore()
		{
			// Removing one entry at a time from the end raises a Remove notification with OldItems
			// for each entry, so the handler unhooks every one. Clear would raise Reset with no
			// OldItems and leave those handlers attached.
			while (RedEyeCorrections.Count > 0)
			{
				RedEyeCorrections.RemoveAt(RedEyeCorrections.Count - 1);
			}
		}

		public override bool IsDefault
		{
			get
			{
				// Default means the list is empty, while IsIdentity below also holds when entries
				// exist but none is active.
				return RedEyeCorrections.Count == 0;
			}
		}

		public override bool IsIdentity
		{
			get
			{
				return !RedEyeCorrections.Any(info => info.IsActive);
			}
		}

		private ObservableCollection<RedEyeCorrectionInfo> redEyeCorrections = new ObservableCollection<RedEyeCorrectionInfo>();
		public ObservableCollection<RedEyeCorrectionInfo> RedEyeCorrections
		{
			get { return this.redEyeCorrections; }
		}

		private int medianRadius = 2;
		public int MedianRadius
		{
			get
			{
				return this.medianRadius;
			}
			set { SetAndRaisePropertyChanged(ref this.medianRadius, value); }
		}

		private int closeRadius;
		public int CloseRadius
		{
			get
			{
				return this.closeRadius;
			}
			set { SetAndRaisePropertyChanged(ref this.closeRadius, value); }
		}

		private double threshold;
		public double Threshold
		{
			get
			{
				return this.threshold;
			}
			set { SetAndRaisePropertyChanged(ref this.threshold, value); }
		}

		/// <summary>
		/// 25 of 255 as a fraction, about 0.098.
		/// </summary>
		private double thresholdRB = 25f / 255f;
		public double ThresholdRB
		{
			get
			{
				return this.thresholdRB;
			}
			set { SetAndRaisePropertyChanged(ref this.thresholdRB, value); }
		}

		private double thresholdBG = 25f / 255f;
		public double ThresholdBG
		{
			get
			{
				return this.thresholdBG;
			}
			set { SetAndRaisePropertyChanged(ref this.thresholdBG, value); }
		}

		private double thresholdR;
		public double ThresholdR
		{
			get
			{
				return this.thresholdR;
			}
			set { SetAndRaisePropertyChanged(ref this.thresholdR, value); }
		}

		private RedEyeAlgo algo = RedEyeAlgo.RedEyeTol2OldStd;
		public RedEyeAlgo Algo
		{
			get
			{
				return this.algo;
			}
			set { SetAndRaisePropertyChanged(ref this.algo, value); }
		}

		private bool showRedness;
		public bool ShowRedness
		{
			get
			{
				return this.showRedness;
			}
			set { SetAndRaisePropertyChanged(ref this.showRedness, value); }
		}
	}
}
