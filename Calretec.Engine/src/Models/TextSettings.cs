using Calretec.Core.MVVM;
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Calretec.Engine.Models
{
    /// <summary>
    /// Represents how to render a text or textbox on an image.
    /// </summary>
    public class TextSettings : SettingsBase {
        private bool isEditing;
        private bool couldnotmerge;
		/// <summary>
		/// Creates a new <see cref="TextSettings"/> instance.
		/// </summary>
        public TextSettings() {
            this.TextBoxes.CollectionChanged += TextBoxes_CollectionChanged;
        }
        /// <summary>
        /// Resets it to default.
        /// </summary>
        protected override void OnResetCore() {
            // Removing one at a time, from the end, fires a Remove per item so each handler is
            // detached; Clear would raise Reset without OldItems and leave handlers attached.
            while(this.TextBoxes.Count > 0)
                this.TextBoxes.RemoveAt(this.TextBoxes.Count - 1);
        }
		/// <summary>
		/// Gets or sets whether the values are relative to image dimensions or not.
		/// </summary>
		[JsonIgnore]
		public bool IsRelative { 
			get {
				return this.isRelative;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.isRelative, value, nameof(IsRelative));
			}
		} private bool isRelative = true;
        void TextBoxes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if(e.OldItems != null)
                foreach(NotificationObject obj in e.OldItems)
                    obj.PropertyChanged -= this.Strokes_PropertyChanged;
            if(e.NewItems != null)
                foreach(NotificationObject obj in e.NewItems)
                    obj.PropertyChanged += this.Strokes_PropertyChanged;
            // A null name tells listeners that every property may have changed, including
            // IsDefault and IsIdentity.
            base.RaisePropertyChanged((string)null);
        }
        void Strokes_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Only detailed changes carry old and new values, so plain notifications are not
            // forwarded.
            if(!(e is DetailedPropertyChangedEventArgs)) return;
            var detailedArgs = (DetailedPropertyChangedEventArgs)e;
            // The path names the box by its current index, e.g. "TextBoxes[2].Opacity"; an item no
            // longer in the list would give -1.
            var s = $"TextBoxes[{this.TextBoxes.IndexOf(sender as TextBoxInfo)}].{e.PropertyName}";
            base.RaisePropertyChanged(detailedArgs.OldValue, detailedArgs.NewValue, s);
        }
		/// <summary>
		/// Holds a list of all textboxes that are imposed on the image.
		/// </summary>
        public ObservableCollection<TextBoxInfo> TextBoxes { get; } = new ObservableCollection<TextBoxInfo>();
        /// <summary>
        /// Returns whether <see cref="TextBoxes"/> is empty.
        /// </summary>
        public override bool IsDefault {
            get {
                return this.TextBoxes.Count == 0;
            }
        }
		/// <summary>
		/// Returns true if there are no <see cref="TextBoxes"/> that are not empty or opacity zero.
		/// </summary>
		public override bool IsIdentity {
			get {
				foreach(var tb in this.TextBoxes)
					if(!DoubleExtensions.IsZero(tb.Opacity) && !tb.IsEmpty)
						return false;
				return true;
			}
		}
		/// <summary>
		/// Gets or sets whether the user is editing.
		/// </summary>
		[JsonIgnore]
		public bool IsEditing {
			get {
				return this.isEditing;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.isEditing, value, nameof(IsEditing));
			}
		}
		/// <summary>
		/// Gets or sets the <see cref="CouldNotMerge"/>, whether this effect could not be merged in the current pipeline, e.g. the texts were in a different relative size.
		/// </summary>
		[JsonIgnore]
		public bool CouldNotMerge {
			get {
				return this.couldnotmerge;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.couldnotmerge, value, nameof(CouldNotMerge));
			}
		}
    }
}
