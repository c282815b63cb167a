using System.Windows;
using System.Collections.ObjectModel;
using Calretec.Core.MVVM;
using System.Collections.Specialized;
using Calretec.Imaging;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel;
namespace Calretec.Engine.Models {
	/// <summary>
	/// Represents settings for talt-shift effect rendering.
	/// </summary>
	public class TiltShiftSettings : SettingsBase {
		/// <summary>
		/// Initializes an instance.
		/// </summary>
		public TiltShiftSettings() {
			this.strokes = new ObservableCollection<StrokeInfo>();
			this.Strokes.CollectionChanged += this.Strokes_CollectionChanged;
		}
		/// <summary>
		/// Fires when a stroke is inserted or removed.
		/// </summary>
		public event DetailedCollectionChangedEventHandler CollectionChanged;
		void Strokes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			switch(e.Action) {
				case NotifyCollectionChangedAction.Add:
					var ccc = this.CollectionChanged;
					if(ccc != null)
						ccc(this, new DetailedCollectionChangedEventArgs(nameof(this.Strokes), e.NewStartingIndex, null, e.NewItems[0]));
					break;
				case NotifyCollectionChangedAction.Remove:
					ccc = this.CollectionChanged;
					if(ccc != null)
						ccc(this, new DetailedCollectionChangedEventArgs(nameof(this.Strokes), e.OldStartingIndex, e.OldItems[0], null));
					break;
				// Reset from Clear usually carries no OldItems, so nothing is reported or detached
				// then.
				case NotifyCollectionChangedAction.Reset: // should never occur, but in case.
					if(this.CollectionChanged != null && e.OldItems != null) {
						int i = e.OldItems.Count;
						// Items are reported from the last to the first so each index is still
						// valid when replayed.
						while(i-- > 0)
							this.CollectionChanged(this, new DetailedCollectionChangedEventArgs(nameof(this.Strokes), e.OldStartingIndex + i, e.OldItems[i], null));
					}
					break;
				default:
					// Move and Replace are not supported and throw.
					throw new NotImplementedException();
			}
			if(e.OldItems != null)
				foreach(NotificationObject obj in e.OldItems)
					obj.PropertyChanged -= this.Strokes_PropertyChanged;
			if(e.NewItems != null)
				foreach(NotificationObject obj in e.NewItems)
					obj.PropertyChanged += this.Strokes_PropertyChanged;
			// A null name refreshes every property, since identity and default state may depend on
			// the strokes.
			base.RaisePropertyChanged((string)null);
		}
		void Strokes_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			// The cast throws if a non-StrokeInfo object is hooked to this handler.
			var stroke = (StrokeInfo)sender;
			if(!(e is DetailedPropertyChangedEventArgs)) return;
			var detailedArgs = (DetailedPropertyChangedEventArgs)e;
			// The path uses the stroke's current index, e.g. "Strokes[0].Width".
			var s = $"{nameof(this.Strokes)}[{this.Strokes.IndexOf(stroke)}].{e.PropertyName}";
			base.RaisePropertyChanged(detailedArgs.OldValue, detailedArgs.NewValue, s);
		}
		/// <summary>
		/// Determines whether the settings have no effect to the image. Basically if <see cref="TiltShiftSettings.Style"/> is not <see cref="TiltShiftStyle.None"/> and <see cref="TiltShiftSettings.BlurRadius"/> is not zero will it return false.
		/// </summary>
		public override bool IsIdentity {
			get {
				// An exact zero blur radius means no blur; no tolerance is applied here, unlike
				// IsDefault.
				return this.Style == TiltShiftStyle.None || this.BlurRadius == 0;
			}
		}
		/// <summary>
		/// Determines whether all settings are reset to default, generally when <see cref="TiltShiftSettings.Style"/> is <see cref="TiltShiftStyle.None"/>.
		/// </summary>
		public override bool IsDefault {
			get {
				// RadiusX, RadiusY, Angle and Strokes are not checked, so settings differing only
				// there still report as default.
				return this.Style == TiltShiftStyle.None &&
					   this.StartPoint.IsClose(new Point(.5, .75)) &&
					   this.EndPoint.IsClose(new Point(.5, .25)) &&
					   this.Center.IsClose(new Point(.5, .5)) &&
					   this.Radius.IsClose(.25) &&
					   this.MidPoint.IsClose(.5) &&
					   this.Feather.IsClose(.5) &&
					   this.BlurRadius.IsClose(1);
			}
		}
		/// <summary>
		/// Resets all settings to default values.
		/// </summary>
		protected override void OnResetCore() {
			// Strokes are cleared before the other values are reset.
			this.Strokes.Clear();
			this.Style = TiltShiftStyle.None;
			this.StartPoint = new Point(0.5, 0.75);
			this.EndPoint = new Point(0.5, 0.25);
			this.Center = new Point(0.5, 0.5);
			this.BlurRadius = 1;
			this.Radius = 0.25;
			this.Feather = 0.5;
			this.MidPoint = 0.5;
			base.OnResetCore();
		}
		/// <summary>
		/// Gets or sets which style of tilt-shift to use.
		/// </summary>
		[JsonConverter(typeof(StringEnumConverter))]
		public TiltShiftStyle Style {
			get {
				return this.style;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.style, value, nameof(Style));
			}
		} private TiltShiftStyle style;
		/// <summary>
		/// Gets or sets the starting point if the <see cref="TiltShiftSettings.Style"/> is <see cref="TiltShiftStyle.Linear"/>.
		/// </summary>
		public Point StartPoint {
			get {
				return this.startPoint;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.startPoint, value, nameof(StartPoint));
			}
		} private Point startPoint = new Point(.5, .75);
		/// <summary>
		/// Gets or sets the ending point if the <see cref="TiltShiftSettings.Style"/> is <see cref="TiltShiftStyle.Linear"/>.
		/// </summary>
		public Point EndPoint {
			get {
				return this.endPoint;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.endPoint, value, nameof(EndPoint));
			}
		} private Point endPoint = new Point(.5, .25);
		/// <summary>
		/// Gets or sets how much from front to end is blurred.
		/// </summary>
		public double MidPoint {
			get {
				return this.midPoint;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.midPoint, value, nameof(MidPoint));
			}
		} private double midPoint = .5;
		/// <summary>
		/// Gets or sets the center point if <see cref="TiltShiftSettings.Style"/> is <see cref="TiltShiftStyle.Circular"/> or <see cref="TiltShiftStyle.Elliptical"/>.
		/// </summary>
		public Point Center {
			get {
				return this.center;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.center, value, nameof(Center));
			}
		} private Point center = new Point(.5, .5);
		/// <summary>
		/// Gets or sets the radius after it gets blurred, should <see cref="TiltShiftSettings.Style"/> be <see cref="TiltShiftStyle.Circular"/>.
		/// </summary>
		public double Radius {
			get {
				return this.radius;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.radius, value, nameof(Radius));
			}
		} private double radius = .25;
		/// <summary>
		/// Gets or sets the horzonal radius after it gets blurred, should <see cref="TiltShiftSettings.Style"/> be <see cref="TiltShiftStyle.Elliptical"/>.
		/// </summary>
		public double RadiusX {
			get {
				return this.radiusX;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.radiusX, value, nameof(RadiusX));
			}
		} private double radiusX = .25;
		/// <summary>
		/// Gets or sets the vertical radius after it gets blurred, should <see cref="TiltShiftSettings.Style"/> be <see cref="TiltShiftStyle.Elliptical"/>.
		/// </summary>
		public double RadiusY {
			get {
				return this.radiusY;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.radiusY, value, nameof(RadiusY));
			}
		} private double radiusY = .25;
		/// <summary>
		/// Gets or sets the <paramref name="value"/> in radiants of the effect.
		/// </summary>
		public double Angle {
			get {
				return this.angle;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.angle, value, nameof(Angle));
			}
		} private double angle = 0;
		/// <summary>
		/// Gets or sets how smoothly it blends from sharp to blurry (e.g. fading in).
		/// </summary>
		public double Feather {
			get {
				return this.feather;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.feather, value, nameof(Feather));
			}
		} private double feather = .5;
		/// <summary>
		/// Stores a list of strokes. Only if <see cref="TiltShiftSettings.Style"/> is <see cref="TiltShiftStyle.Stroked"/> these values will be used.
		/// </summary>
		public ObservableCollection<StrokeInfo> Strokes {
			get {
				return this.strokes;
			}
		} private ObservableCollection<StrokeInfo> strokes;
		/// <summary>
		/// Gets or sets the blur radius for all <see cref="TiltShiftStyle"/>s.
		/// </summary>
		public double BlurRadius {
			get {
				return this.blurRadius;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.blurRadius, value, nameof(BlurRadius));
			}
		} private double blurRadius = 1;
	}
}
