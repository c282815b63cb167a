/*
 * Holds keystone parameters and turns them into 3x3 matrices for an image of a given size. Each
 * setter raises a change notification through the base class. Detailed edits to any KeystoneLine
 * in Lines are raised again under an indexed path, so one subscriber on the settings also sees
 * nested changes. GetPerspectiveTransform builds a matrix from all parameters, while
 * GetPerspective moves the four image corners by Vertical, Rotation and Shear only and fits a
 * matrix to them. With IsUnconstrained set, both fit the matrix to corners shifted out of negative
 * space. TransformPoint and InverseTransformPoint apply that matrix forwards or backwards.
 */
namespace Calretec.Engine.Models
{
    using Calretec.Core.MVVM;
    using Calretec.Imaging;
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Windows;

    public class KeystoneSettings : SettingsBase
    {
        public KeystoneSettings()
        {
            Lines.CollectionChanged += LinesCollectionChanged;
        }

        /// <summary>
        /// Keeps subscriptions in step with the collection: removed items are detached from
        /// LineChanged and added ones attached, so a line that leaves Lines stops raising changes
        /// here. Items are cast to NotificationObject, so an element that doesn't derive from it
        /// makes the cast throw. A collection-level change is raised afterwards in every case.
        /// </summary>
        private void LinesCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    ((NotificationObject)item).PropertyChanged -= LineChanged;
                }
            }

            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    ((NotificationObject)item).PropertyChanged += LineChanged;
                }
            }

            RaisePropertyChanged();
        }

        private void LineChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only detailed arguments carry old and new values, so plain PropertyChanged events
            // from a line are dropped instead of forwarded.
            if (e is not DetailedPropertyChangedEventArgs a)
            {
                return;
            }

            // The path uses the line's current position: a change to property Name on the third
            // line gives Lines[2].Name, and a sender not found in Lines gives index -1.
            var propertyName = string.Format("Lines[{0}].{1}", Lines.IndexOf(sender as KeystoneLine), e.PropertyName);
            RaisePropertyChanged(a.OldValue, a.NewValue, propertyName);
        }

        protected override void OnResetCore()
        {
            base.OnResetCore();

            // Removes from the end one item at a time instead of calling Clear.
            // ObservableCollection.Clear raises a Reset event whose OldItems is null, so
            // LineChanged would stay attached; each RemoveAt reports the removed line, and its
            // handler is detached.
            while (Lines.Count > 0)
            {
                Lines.RemoveAt(Lines.Count - 1);
            }
        }

        /// <summary>
        /// Default only when the base parameters are default and no lines exist, so a single line
        /// makes the settings non-default.
        /// </summary>
        public override bool IsDefault =>
            base.IsDefault && Lines.Count == 0;

        public ObservableCollection<KeystoneLine> Lines => lines;

        /// <summary>
        /// u and v are the image width and height passed to GetPerspectiveTransform, so X and Y
        /// become pixel offsets for that size.
        /// </summary>
        public Point TransformPoint(Point p, double u, double v) =>
            GetPerspectiveTransform(u, v).Transform(p);


        public Point InverseTransformPoint(Point p, double u, double v)
        {
            // Builds the forward matrix on every call and inverts it in place, which maps a
            // corrected point back to its source position.
            var matrix = GetPerspectiveTransform(u, v);
            matrix.Invert();
            return matrix.Transform(p);
        }

        /// <summary>
        /// Moves the four corners of a width by height rectangle, clockwise from top-left, through
        /// vertical perspective and then rotation and shear about the centre. It then fits one
        /// perspective matrix that carries the rectangle onto the moved corners. Horizontal,
        /// Aspect, Scale, X and Y do not enter this matrix.
        /// </summary>
        public float3x3 GetPerspective(int width, int height)
        {
            var rect = new Int32Rect(0, 0, width, height);
            var points = new Point[4] { rect.TopLeft().AsPoint(), rect.TopRight().AsPoint(), rect.BottomRight().AsPoint(), rect.BottomLeft().AsPoint() };
            var center = rect.AsRect().Center();

            var createPerspectiveVertical = float3x3.CreatePerspectiveVertical((float)Vertical, width, height);
            createPerspectiveVertical.Transform(points);

            var rotation = float3x3.CreateRotationRadians((float)Rotation.ToRadians(), (float)center.X, (float)center.Y);
            rotation.Transform(points);

            // Half the shear angle goes to each axis, so a Shear of 10 degrees skews both X and Y
            // by 5 degrees.
            var shear = float3x3.CreateSkewRadians((float)Shear.ToRadians() * 0.5f, (float)Shear.ToRadians() * 0.5f, (float)center.X, (float)center.Y);
            shear.Transform(points);

            if (IsUnconstrained)
            {
                var cropArea_ = new Rect(
                    new Point(
                        Math.Min(Math.Min(points[0].X, points[1].X), Math.Min(points[2].X, points[3].X)),
                        Math.Min(Math.Min(points[0].Y, points[1].Y), Math.Min(points[2].Y, points[3].Y))),
                    new Point(
                        Math.Max(Math.Max(points[0].X, points[1].X), Math.Max(points[2].X, points[3].X)),
                        Math.Max(Math.Max(points[0].Y, points[1].Y), Math.Max(points[2].Y, points[3].Y))));

                // Translates only by the negative part of the bounding box. If the corners reach X
                // = -40 and Y = 12 at their minimum, the shift is (40, 0), so nothing lies left of
                // or above the origin while positive offsets stay.
                var shift = float3x3.CreateTranslation(-(float)Math.Min(0, cropArea_.X), -(float)Math.Min(0, cropArea_.Y));
                shift.Transform(points);
            }

            var d = new double[3, 3];
            var newCorners = new double[,]
            {
                { points[0].X, points[0].Y },
                { points[1].X, points[1].Y },
                { points[2].X, points[2].Y },
                { points[3].X, points[3].Y },
            };
            // Fills d from the rectangle's corners and newCorners, given in the same order; the
            // returned status is discarded.
            _ = IPP.GetPerspectiveTransform(rect, newCorners, d);

            // d is read as [row, column] and transposed into the matrix: column 2 of the first two
            // rows becomes OffsetX and OffsetY, and row 2 becomes M13, M23 and M33.
            var result_ = new float3x3()
            {
                M11 = (float)d[0, 0],
                M12 = (float)d[1, 0],
                M13 = (float)d[2, 0],
                M21 = (float)d[0, 1],
                M22 = (float)d[1, 1],
                M23 = (float)d[2, 1],
                OffsetX = (float)d[0, 2],
                OffsetY = (float)d[1, 2],
                M33 = (float)d[2, 2],
            };
            return result_;
        }

        /// <summary>
        /// Builds the full matrix from every parameter. X and Y are fractions of the size, so X =
        /// 0.1 with width 2000 passes an offset of 200. When IsUnconstrained is set, the same width
        /// and height also size the rectangle used for the fit.
        /// </summary>
        public float3x3 GetPerspectiveTransform(double width, double height)
        {
            // Create the main tranformation matrix
            var result = float3x3.CreatePerspective((float)Vertical, (float)Horizontal,
                (float)Rotation, (float)Shear, (float)Aspect, (float)Scale,
                (float)(X * width), (float)(Y * height), (float)width, (float)height);

            // Maps the image corners through the main matrix, shifts them into non-negative space
            // and fits a new matrix that replaces all nine fields. The (int) casts truncate
            // fractional sizes for this fit.
            if (IsUnconstrained)
            {
                var rect = new Int32Rect(0, 0, (int)width, (int)height);
                var points = new Point[4] { rect.TopLeft().AsPoint(), rect.TopRight().AsPoint(), rect.BottomRight().AsPoint(), rect.BottomLeft().AsPoint() };

                result.Transform(points);

                var cropArea_ = new Rect(
                    new Point(
                        Math.Min(Math.Min(points[0].X, points[1].X), Math.Min(points[2].X, points[3].X)),
                        Math.Min(Math.Min(points[0].Y, points[1].Y), Math.Min(points[2].Y, points[3].Y))),
                    new Point(
                        Math.Max(Math.Max(points[0].X, points[1].X), Math.Max(points[2].X, points[3].X)),
                        Math.Max(Math.Max(points[0].Y, points[1].Y), Math.Max(points[2].Y, points[3].Y))));

                var shift = float3x3.CreateTranslation(-(float)Math.Min(0, cropArea_.X), -(float)Math.Min(0, cropArea_.Y));
                shift.Transform(points);

                var d = new double[3, 3];
                var newCorners = new double[,]
                {
                    { points[0].X, points[0].Y },
                    { points[1].X, points[1].Y },
                    { points[2].X, points[2].Y },
                    { points[3].X, points[3].Y },
                };
                _ = IPP.GetPerspectiveTransform(rect, newCorners, d);

                result.M11 = (float)d[0, 0];
                result.M12 = (float)d[1, 0];
                result.M13 = (float)d[2, 0];
                result.M21 = (float)d[0, 1];
                result.M22 = (float)d[1, 1];
                result.M23 = (float)d[2, 1];
                result.OffsetX = (float)d[0, 2];
                result.OffsetY = (float)d[1, 2];
                result.M33 = (float)d[2, 2];
            }

            return result;
        }

        public KeystoneMode Mode
        {
            get => _mode;
            set => SetAndRaisePropertyChanged(ref _mode, value);
        }

        public double Vertical
        {
            get => _vertical;
            set => SetAndRaisePropertyChanged(ref _vertical, value);
        }

        public double VerticalAngle
        {
            get => _VerticalAngle;
            set => SetAndRaisePropertyChanged(ref _VerticalAngle, value);
        }

        public double Horizontal
        {
            get => _horizontal;
            set => SetAndRaisePropertyChanged(ref _horizontal, value);
        }

        public double Rotation
        {
            get => _rotation;
            set => SetAndRaisePropertyChanged(ref _rotation, value);
        }

        public double Aspect
        {
            get => _aspect;
            set => SetAndRaisePropertyChanged(ref _aspect, value);
        }

        public double Scale
        {
            get => _scale;
            set => SetAndRaisePropertyChanged(ref _scale, value);
        }

        public double X
        {
            get => _x;
            set => SetAndRaisePropertyChanged(ref _x, value);
        }

        public double Y
        {
            get => _y;
            set => SetAndRaisePropertyChanged(ref _y, value);
        }

        public double Horizon
        {
            get => _horizon;
            set => SetAndRaisePropertyChanged(ref _horizon, value);
        }

        public double Shear
        {
            get => _shear;
            set => SetAndRaisePropertyChanged(ref _shear, value);
        }

        public double FocalLengthInFilm
        {
            get => _FocalLengthInFilm;
            set => SetAndRaisePropertyChanged(ref _FocalLengthInFilm, value);
        }

        public bool IsUnconstrained
        {
            get => _IsUnconstrained;
            set => SetAndRaisePropertyChanged(ref _IsUnconstrained, value);
        }

        private readonly ObservableCollection<KeystoneLine> lines = [];
        private KeystoneMode _mode = KeystoneMode.Vertical;
        /// <summary>
        /// A new instance starts with Vertical, Horizontal, Aspect and Scale at 1, Horizon at 0.9
        /// and FocalLengthInFilm at 35; the angles and offsets start at 0.
        /// </summary>
        private double _vertical = 1;
        private double _horizontal = 1;
        private double _aspect = 1;
        private double _scale = 1;
        private double _horizon = 0.9;
        private double _VerticalAngle;
        private double _x;
        private double _y;
        private double _rotation;
        private double _shear;
        private double _FocalLengthInFilm = 35;
        private bool _IsUnconstrained;
    }
}
