/*
 * Defines a gradient mask between two points and the settings object that holds a list of them.
 * GraduatedFilterInfo.Evaluate maps an image point to a weight from 0 to 1 along the
 * StartPoint-to-EndPoint direction, shaped by FilterType and MidPoint and flipped when InvertMask
 * is set. GraduatedFilterSettings subscribes to each filter in its collection and re-raises
 * detailed property changes under indexed names, so edits to one filter surface as changes of the
 * settings.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using Calretec.Core.MVVM;
using Calretec.Imaging;

namespace Calretec.Engine.Models
{
    public class GraduatedFilterInfo : AdjustmentsLayerInfo
    {
        #region Constructors

        public GraduatedFilterInfo()
        {
        }

        public GraduatedFilterInfo(Point startPoint, Point endPoint)
        {
            this.startPoint = startPoint;
            this.endPoint = endPoint;
        }

        #endregion

        #region Methods

        /// <summary>
        /// A start point equal to the end point gives a zero-length normal, and the mask then has
        /// no effect.
        /// </summary>
        public double Evaluate(Point point)
        {
            // This direction, normalized below, is the normal of the lines of equal weight.
            var normal = (EndPoint - StartPoint);
            if (normal.LengthSquared == 0)
                return InvertMask ? 1.0 : 0.0;
            normal.Normalize();

            double e;
            // Every branch clamps its weight to 0..1 before the optional inversion.
            switch (FilterType)
            {
                case GraduatedFilterType.OneSided:
                    {
                        // Turning point
                        var midPoint = StartPoint.Lerp(EndPoint, midpoint);

                        // Distance from turning point to straight line through endpoint
                        var attenuationRadius = EndPoint.Distance(midPoint);

                        // Distance from static point to straight line with endpoints
                        var distance = new Plane(normal, midPoint).GetSignedDistanceFromPoint(point);
                        // Example: start (0,0), end (100,0) and MidPoint 0.5 put the turning point
                        // at (50,0) with radius 50; points at or behind it get 1, a point 25 past
                        // it gets 0.5, and points at or beyond the end get 0.
                        if (distance <= 0)
                            e = 1.0;
                        else if (distance >= attenuationRadius)
                            e = 0.0;
                        else
                            e = 1 - distance / attenuationRadius;
                        break;
                    }
                case GraduatedFilterType.TwoSided:
                    {
                        // This mode centres on the midpoint of the two points and uses the
                        // absolute distance, so both sides fade alike.
                        var baseline = StartPoint.Midpoint(EndPoint);

                        // Turning points
                        var lineStart = StartPoint.Lerp(baseline, midpoint);
                        var lineEnd = EndPoint.Lerp(baseline, midpoint);

                        // Distance from turning point to straight line through endpoint
                        var midValueDistance = lineStart.Distance(baseline);
                        // MidPoint sets how much of the half-length keeps full weight:
                        // midValueDistance is (1 - MidPoint) times maxValueDistance.
                        var maxValueDistance = StartPoint.Distance(baseline);

                        // Distance from static point to straight line with endpoints
                        var distance = Math.Abs(new Plane(normal, baseline).GetSignedDistanceFromPoint(point));
                        // Example: start (0,0), end (100,0) and MidPoint 0.5 give 25 and 50, so
                        // distance 37.5 yields 1 - 12.5/25 = 0.5; with MidPoint 0 both distances
                        // are equal and the earlier checks return before the division, giving a
                        // hard edge.
                        if (distance <= midValueDistance)
                            e = 1.0;
                        else if (distance >= maxValueDistance)
                            e = 0;
                        else
                            e = 1.0 - (distance - midValueDistance) / (maxValueDistance - midValueDistance);
                        break;
                    }
                default:
                    {
                        // Any other FilterType gets a linear ramp: 0 behind StartPoint, rising to
                        // 1 at EndPoint, so a point 25 into a 100-long span gets 0.25.
                        var length = EndPoint.Distance(StartPoint);
                        var distance = new Plane(normal, StartPoint).GetSignedDistanceFromPoint(point);
                        e = distance <= 0 ? 0 : distance >= length ? 1 : distance / length;
                        break;
                    }
            }
            return InvertMask ? 1.0 - e : e;
        }

        #endregion

        #region Properties

        public Point StartPoint
        {
            get => startPoint;
            set => SetAndRaisePropertyChanged(ref startPoint, value, nameof(StartPoint));
        }

        public Point EndPoint
        {
            get => endPoint;
            set => SetAndRaisePropertyChanged(ref endPoint, value, nameof(EndPoint));
        }

        public double MidPoint
        {
            get => midpoint;
            set => SetAndRaisePropertyChanged(ref midpoint, value, nameof(MidPoint));
        }

        public GraduatedFilterType FilterType
        {
            get => filterType;
            set => SetAndRaisePropertyChanged(ref filterType, value, nameof(FilterType));
        }

        #endregion

        #region Fields

        private Point startPoint, endPoint;
        /// <summary>
        /// 0.5 places the turning point halfway between the two points.
        /// </summary>
        private double midpoint = 0.5;
        private GraduatedFilterType filterType;

        #endregion
    }

    /// <summary>
    /// Holds an ordered list of graduated filters and counts as default and identity while the list
    /// is empty.
    /// </summary>
    public class GraduatedFilterSettings : SettingsBase
    {
        #region Constructors

        public GraduatedFilterSettings()
        {
            GraduatedFilters.CollectionChanged += GraduatedFilters_CollectionChanged;
        }

        #endregion

        #region Event handling

        /// <summary>
        /// Keeps a PropertyChanged subscription on the items added and not yet removed, then
        /// reports the list change; unlike GrabCutSettings there is no version counter.
        /// </summary>
        private void GraduatedFilters_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            if (args.OldItems is not null)
            {
                foreach (NotificationObject item in args.OldItems)
                    item.PropertyChanged -= GraduatedFilters_PropertyChanged;
            }
            if (args.NewItems is not null)
            {
                foreach (NotificationObject item in args.NewItems)
                    item.PropertyChanged += GraduatedFilters_PropertyChanged;
            }
            OnCoreSettingChanged();
        }

        private void GraduatedFilters_PropertyChanged(object? sender, PropertyChangedEventArgs args)
        {
            if (args is not DetailedPropertyChangedEventArgs e)
                return;
            // Names look like "GraduatedFilter[0]:StartPoint"; a sender not in the list gives
            // index -1.
            var propertyName = $"GraduatedFilter[{GraduatedFilters.IndexOf(sender as GraduatedFilterInfo)}]:{args.PropertyName}";
            RaisePropertyChanged(e.OldValue, e.NewValue, propertyName);
        }

        #endregion

        #region Protected methods

        protected override void OnResetCore()
        {
            // Per-item removal gives each Remove notification its OldItems so handlers are
            // detached, which a Reset notification from Clear would not.
            while (GraduatedFilters.Count > 0)
                GraduatedFilters.RemoveAt(GraduatedFilters.Count - 1);
        }

        #endregion

        #region Properties

        public override bool IsDefault
        {
            get => GraduatedFilters.Count == 0;
        }

        public override bool IsIdentity
        {
            // With no filters nothing is applied, so identity follows the same test.
            get => IsDefault;
        }

        public ObservableCollection<GraduatedFilterInfo> GraduatedFilters { get; } = new ObservableCollection<GraduatedFilterInfo>();

        #endregion
    }
}
