/*
 * Tracks a crop rectangle over an image of pixelWidth by pixelHeight that is rotated by Angle
 * about its center, and keeps the rectangle inside the rotated image. Angle and CropRect drive
 * everything else: each change runs UpdateCropDimensions, which rebuilds the rotation matrix, the
 * rotated bounds frustum, the largest crop size for the current aspect and the region the crop
 * center may occupy. A pointer gesture is BeginAction, then Move, Rotate or Resize calls measured
 * against the angle and rect snapshotted there, then EndAction. Clamping pushes the crop center
 * onto the nearest frustum plane a bounded number of times, or casts rays against the frustum
 * planes to cap scale factors. Notifications go out through INotifyPropertyChanged and can be
 * deferred between BeginChange and EndChange.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;

namespace Calretec.Imaging.Crop
{
    /// <summary>
    /// Holds the crop state and its derived geometry. Every public entry point that changes the
    /// crop goes through the CropRect or Angle setter, so listeners and the derived frustums stay
    /// in step.
    /// </summary>
    public class CropHelper : INotifyPropertyChanged
    {
        #region Nested types

        /// <summary>
        /// The first eight members name the resize handles that GetFixedPoint and GetHandlePoint
        /// accept; the other members make both methods throw.
        /// </summary>
        public enum CropHandle
        {
            TopRight,
            BottomRight,
            BottomLeft,
            TopLeft,
            Top,
            Bottom,
            Left,
            Right,
            None,
            Creating,
            Line0,
            Line1,
            Line2,
            Line3,
            InsideRect,
            OutsideRect,
            /// <summary>
            /// MoveCrop and RotateCrop share their values with InsideRect and OutsideRect, so a
            /// case on OutsideRect also matches RotateCrop.
            /// </summary>
            MoveCrop = InsideRect,
            RotateCrop = OutsideRect
        }

        /// <summary>
        /// Lists the same eight names in the same order as the start of CropHandle, so
        /// corresponding members have equal underlying values 0 to 7.
        /// </summary>
        public enum RectangleSide
        {
            TopRight,
            BottomRight,
            BottomLeft,
            TopLeft,
            Top,
            Bottom,
            Left,
            Right
        }

        #endregion


        /// <summary>
        /// Image size in pixels; the constructor builds bounds from it with its origin at 0,0.
        /// </summary>
        int pixelWidth;
        int pixelHeight;

        private double angle;

        /// <summary>
        /// Crop rectangle in unrotated bounds coordinates; its rotated bounding box is what the
        /// frustum tests work on.
        /// </summary>
        private Rect cropRect;

        /// <summary>
        /// When true, Resize keeps the aspect ratio of the rect captured by BeginAction.
        /// </summary>
        private bool constrained;
        private double aspect;

        /// <summary>
        /// batchUpdates is set by BeginChange and makes UpdateCropDimensions only record, in
        /// batchChange, that an update was requested.
        /// </summary>
        private bool batchUpdates;
        private bool batchChange;

        private Rect bounds;
        /// <summary>
        /// Rotation by Angle about the center of bounds; rebuilt by every UpdateCropDimensions that
        /// is not batched.
        /// </summary>
        private Matrix transform;
        private Rect transformedBounds;
        /// <summary>
        /// Region the crop center may occupy: bounds inset on each side by half the rotated crop's
        /// bounding box. constrainedFrustum is that region rotated by the transform.
        /// </summary>
        private Rect constrainedBounds;
        /// <summary>
        /// Bounds rotated by the transform. GetLargestCropSize and the GetMaxScale family test
        /// against its planes.
        /// </summary>
        private Frustum frustum;
        private Size largestCropSize;

        /// <summary>
        /// Written by GetLargestCropSize as a side effect, directly into the field, so no
        /// AspectBounds notification is raised for it.
        /// </summary>
        private Rect aspectBounds;
        private Frustum constrainedFrustum;

        /// <summary>
        /// Snapshot taken by BeginAction. Move, Rotate and Resize measure each pointer step from
        /// these values, not from the current ones, so errors do not build up over a drag.
        /// </summary>
        private double originalAngle;
        private Rect originalCropRect;
        private Point angleStartPoint;

        /// <summary>
        /// Throws when either crop dimension is zero according to IsZero. Fields are written
        /// directly, so the constructor raises no PropertyChanged.
        /// </summary>
        public CropHelper(int pixelWidth, int pixelHeight, double angle, Rect cropRect)
        {
            if (cropRect.Height.IsZero() || cropRect.Width.IsZero())
            {
                throw new InvalidOperationException();
            }

            this.pixelWidth = pixelWidth;
            this.pixelHeight = pixelHeight;

            this.bounds = new Rect(0, 0, this.pixelWidth, this.pixelHeight);

            this.angle = angle;
            this.cropRect = cropRect;

            // The derived geometry has to exist before coercion, because CoerceCropRect reads
            // LargestCropSize, Transform and constrainedFrustum.
            this.UpdateCropDimensions();

            // Shrinks an oversized initial rect to the largest size for its aspect and moves its
            // center into the allowed region.
            this.CoerceCropRect(true);
        }

        public void Reset()
        {
            this.Angle = 0;
            this.CropRect = this.bounds;
            // Both setters return early when the value is unchanged, so this call makes sure the
            // geometry is rebuilt even when angle was already 0 and the rect already covered the
            // bounds.
            this.UpdateCropDimensions();
        }

        /// <summary>
        /// Recomputes all derived geometry from bounds, Angle and CropRect. Order matters: Frustum
        /// must be assigned before GetLargestCropSize, which intersects against it, and the
        /// transform must be set before anything that is rotated.
        /// </summary>
        private void UpdateCropDimensions()
        {
            // Inside a batch the recompute is skipped, not deferred. EndChange only raises
            // notifications, so the derived values stay as they were until the next unbatched
            // Angle or CropRect change.
            if (this.batchUpdates)
            {
                this.batchChange = true;
                return;
            }

            double cropRectAspect = this.CropRect.Aspect();
            // A zero aspect would make GetLargestCropSize throw, so 1 is used in its place.
            this.Aspect = cropRectAspect.IsZero() ? 1 : cropRectAspect;
            Matrix rotation = Matrix.Identity;
            rotation.RotateAt(this.Angle, this.bounds.Center().X, this.bounds.Center().Y);
            this.Transform = rotation;

            // Matrix.Transform on a Rect gives the axis-aligned bounding box of the rotated
            // rectangle, so this is usually larger than Bounds.
            this.TransformedBounds = this.Transform.Transform(this.Bounds);

            Frustum frustum = new Frustum(this.Bounds);
            frustum.Transform(this.Transform);
            this.Frustum = frustum;

            this.LargestCropSize = this.GetLargestCropSize(this.Aspect);

            Rect transformedCropRect = this.Transform.Transform(this.CropRect);

            // Example: bounds 1000 by 800 and a rotated crop box of 400 by 300 give 200, 150, 600,
            // 500; any center in that area keeps the crop box inside the unrotated bounds. A
            // negative size is floored at 0.
            this.ConstrainedBounds = new Rect(
                this.bounds.X + transformedCropRect.Width * 0.5,
                this.bounds.Y + transformedCropRect.Height * 0.5,
                (this.bounds.Width - transformedCropRect.Width).Max(0),
                (this.bounds.Height - transformedCropRect.Height).Max(0));

            Frustum constrainedFrustum = new Frustum(this.constrainedBounds);
            constrainedFrustum.Transform(this.Transform);
            this.ConstrainedFrustum = constrainedFrustum;
        }

        /// <summary>
        /// Fits cropRect in place and returns true only when its center had to be moved. A size
        /// reduction alone returns false.
        /// </summary>
        public bool CoerceRect(ref Rect cropRect)
        {
            Rect transformed = this.Transform.Transform(cropRect);
            {
                // w and h are the slack left for the center once the rotated crop box is inside
                // the bounds.
                double w = this.bounds.Width - transformed.Width;
                double h = this.bounds.Height - transformed.Height;
                var left = 0D;
                var top = 0D;

                // When the slack drops below 1.001 the crop is shrunk by the shortfall, so the
                // center region keeps a positive size. Example: bounds width 100 and a rotated
                // width of 100.5 give w = -0.5, so the crop loses 1.501 and w becomes 1.001.
                if (w < 1.001)
                {
                    left = 1.001 - w;
                    w = 1.001;
                }

                if (h < 1.001)
                {
                    top = 1.001 - h;
                    h = 1.001;
                }

                // Unlike ConstrainedBounds, this region is centered on the bounds center and uses
                // the adjusted w and h.
                Frustum viewFrustum = new Frustum(new Rect(
                    this.bounds.Center().X - w * 0.5,
                    this.bounds.Center().Y - h * 0.5, w, h));
                viewFrustum.Transform(this.Transform);

                var coerced = false;
                // Shrinks width and height by the shortfall, each never below 1, and keeps the
                // top-left corner for now; the rect is recentered after the loop.
                cropRect = new Rect(cropRect.X, cropRect.Y, (cropRect.Width - left).Max(1), (cropRect.Height - top).Max(1));
                Point p = cropRect.Center();
                // Each pass moves the center back along the nearest plane's normal by its signed
                // distance. The loop stops after four passes or as soon as GetNearestPlane reports
                // no plane.
                for (int i = 0; i < 4; i++)
                {
                    if (viewFrustum.GetNearestPlane(p, out Plane plane))
                    {
                        var distance = plane.GetSignedDistanceFromPoint(p);
                        p += plane.Normal * -distance;

                        coerced = true;
                    }
                    else
                        break;
                }

                // Rebuilds the rect around the corrected center with the reduced size.
                cropRect = new Rect(p.X - cropRect.Width * 0.5, p.Y - cropRect.Height * 0.5,
                    cropRect.Width, cropRect.Height);

                return coerced;
            }
        }

        /// <summary>
        /// Fits CropRect to the current geometry and returns true if it was resized or moved. Each
        /// assignment to CropRect runs UpdateCropDimensions.
        /// </summary>
        public bool CoerceCropRect(bool constrainAspectRatio)
        {
            bool coerced = false;
            Point cropRectCenter = this.CropRect.Center();
            if (constrainAspectRatio)
            {
                Rect constrainedBounds = this.CropRect;

                // Only an oversized rect is touched. It is replaced by LargestCropSize around the
                // same center, which can change its aspect to the one LargestCropSize was computed
                // for.
                if (constrainedBounds.Width > this.LargestCropSize.Width ||
                    constrainedBounds.Height > this.LargestCropSize.Height)
                {
                    this.CropRect = new Rect(cropRectCenter.X - this.LargestCropSize.Width * 0.5,
                        cropRectCenter.Y - this.LargestCropSize.Height * 0.5, this.LargestCropSize.Width,
                        this.LargestCropSize.Height);

                    // The CropRect setter above has rebuilt the frustums for the new size. This
                    // replaces constrainedFrustum with one centered on the bounds that has at
                    // least 1.001 of slack per axis.
                    Rect transformedCropRect = this.Transform.Transform(this.cropRect);

                    Double w = this.bounds.Width - transformedCropRect.Width;
                    Double h = this.bounds.Height - transformedCropRect.Height;
                    if (w < 1.001)
                        w = 1.001;
                    if (h < 1.001)
                        h = 1.001;

                    this.constrainedBounds = new Rect(
                        this.bounds.Center().X - w * 0.5,
                        this.bounds.Center().Y - h * 0.5, w, h);

                    this.constrainedFrustum = new Frustum(this.constrainedBounds);
                    this.constrainedFrustum.Transform(this.Transform);
                    coerced = true;
                }
            }

            // Moves the center back into constrainedFrustum with the same bounded four-step plane
            // projection that CoerceRect uses.
            for (int i = 0; i < 4; i++)
            {
                if (!this.constrainedFrustum.GetNearestPlane(cropRectCenter, out Plane plane))
                    break;

                double distance = plane.GetSignedDistanceFromPoint(cropRectCenter);
                cropRectCenter += plane.Normal * -distance;

                coerced = true;
            }

            // Recenters with the current size. This also runs UpdateCropDimensions, and the lines
            // after it rebuild constrainedBounds and constrainedFrustum from the final rect.
            this.CropRect = new Rect(cropRectCenter.X - this.CropRect.Width * 0.5, 
                cropRectCenter.Y - this.CropRect.Height * 0.5, this.CropRect.Width, this.CropRect.Height);

            // rebuild the constrained frustum for the new crop rect

            Rect newTransformedCropRect = this.Transform.Transform(this.cropRect);

            // Writes the fields directly, so no ConstrainedBounds or ConstrainedFrustum
            // notification is raised here.
            this.constrainedBounds = new Rect(
                this.bounds.X + newTransformedCropRect.Width * 0.5,
                this.bounds.Y + newTransformedCropRect.Height * 0.5,
                (this.bounds.Width - newTransformedCropRect.Width).Max(0),
                (this.bounds.Height - newTransformedCropRect.Height).Max(0));

            this.constrainedFrustum = new Frustum(this.constrainedBounds);
            this.constrainedFrustum.Transform(this.Transform);
            
            return coerced;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Offset from the rotated bounding box's top-left back to the unrotated bounds' top-left;
        /// TransformedBoundsToBoundsOffset is its negation.
        /// </summary>
        public Vector BoundsToTransformedBoundsOffset => this.Bounds.TopLeft - this.TransformedBounds.TopLeft;

        public Vector TransformedBoundsToBoundsOffset => this.TransformedBounds.TopLeft - this.Bounds.TopLeft;

        /// <summary>
        /// Re-expresses CropRect relative to the rotated bounding box and rounds it to integers.
        /// Example: bounds at 0,0, rotated box top-left at -50,-30 and crop at 10,10 give a crop at
        /// 60,40.
        /// </summary>
        public Int32Rect CropRectInTransformedBoundsCoordinates
        {
            get
            {
                Rect cropRect = this.CropRect;
                cropRect.Offset(this.BoundsToTransformedBoundsOffset);
                return cropRect.AsInt32RectRound();
            }
        }

        /// <summary>
        /// Translation that moves the crop's top-left onto the bounds' top-left. Example: a crop at
        /// 120,80 on bounds at 0,0 gives a translation of -120,-80.
        /// </summary>
        public Matrix TransformToCropRect
        {
            get
            {
                Matrix matrix = new Matrix();
                double x = this.Bounds.X - this.CropRect.TopLeft.X;
                double y = this.Bounds.Y - this.CropRect.TopLeft.Y;
                matrix.Translate(x, y);
                return matrix;
            }
        }

        /// <summary>
        /// Does not nest: a second BeginChange has no effect, and the first EndChange ends the
        /// batch.
        /// </summary>
        public void BeginChange()
        {
            this.batchUpdates = true;
        }

        /// <summary>
        /// Raises Angle and CropRect only when UpdateCropDimensions was requested during the batch,
        /// whichever of the two caused it.
        /// </summary>
        public void EndChange()
        {
            this.batchUpdates = false;
            if (!this.batchChange)
            {
                return;
            }
            this.RaisePropertyChanged("Angle");
            this.RaisePropertyChanged("CropRect");
            this.batchChange = false;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// The setters share one pattern: return on an equal value, store it, raise
        /// PropertyChanged. For Angle and CropRect, UpdateCropDimensions then rebuilds the derived
        /// geometry.
        /// </summary>
        public double Angle
        {
            get
            {
                return this.angle;
            }
            set
            {
                if (this.angle == value)
                {
                    return;
                }
                this.angle = value;
                this.RaisePropertyChanged("Angle");
                this.UpdateCropDimensions();
            }
        }

        /// <summary>
        /// Raises CropRect before the derived geometry is rebuilt, so a handler that runs during
        /// the notification still sees the old frustums and LargestCropSize.
        /// </summary>
        public Rect CropRect
        {
            get
            {
                return this.cropRect;
            }
            set
            {
                if (!(this.cropRect != value))
                {
                    return;
                }
                this.cropRect = value;
                this.RaisePropertyChanged("CropRect");
                this.UpdateCropDimensions();
            }
        }

        public bool Constrained
        {
            get
            {
                return this.constrained;
            }
            set
            {
                if (this.constrained == value)
                {
                    return;
                }
                this.constrained = value;
                this.RaisePropertyChanged("Constrained");
            }
        }

        public double Aspect
        {
            get
            {
                return this.aspect;
            }
            set
            {
                if (this.aspect == value)
                {
                    return;
                }
                this.aspect = value;
                this.RaisePropertyChanged("Aspect");
            }
        }

        public Rect Bounds
        {
            get
            {
                return this.bounds;
            }
            set
            {
                if (!(this.bounds != value))
                {
                    return;
                }
                this.bounds = value;
                this.RaisePropertyChanged("Bounds");
            }
        }

        public Matrix Transform
        {
            get
            {
                return this.transform;
            }
            set
            {
                if (!(this.transform != value))
                {
                    return;
                }
                this.transform = value;
                this.RaisePropertyChanged("Transform");
            }
        }

        public Rect TransformedBounds
        {
            get
            {
                return this.transformedBounds;
            }
            set
            {
                if (!(this.transformedBounds != value))
                {
                    return;
                }
                this.transformedBounds = value;
                this.RaisePropertyChanged("TransformedBounds");
            }
        }

        public Rect ConstrainedBounds
        {
            get
            {
                return this.constrainedBounds;
            }
            set
            {
                if (!(this.constrainedBounds != value))
                {
                    return;
                }
                this.constrainedBounds = value;
                this.RaisePropertyChanged("ConstrainedBounds");
            }
        }

        /// <summary>
        /// Frustum and ConstrainedFrustum compare with ==; the value properties use !=.
        /// </summary>
        public Frustum Frustum
        {
            get
            {
                return this.frustum;
            }
            set
            {
                if (this.frustum == value)
                {
                    return;
                }
                this.frustum = value;
                this.RaisePropertyChanged("Frustum");
            }
        }

        public Size LargestCropSize
        {
            get
            {
                return this.largestCropSize;
            }
            set
            {
                if (!(this.largestCropSize != value))
                {
                    return;
                }
                this.largestCropSize = value;
                this.RaisePropertyChanged("LargestCropSize");
            }
        }

        public Rect AspectBounds
        {
            get
            {
                return this.aspectBounds;
            }
            set
            {
                if (!(this.aspectBounds != value))
                {
                    return;
                }
                this.aspectBounds = value;
                this.RaisePropertyChanged("AspectBounds");
            }
        }

        public Frustum ConstrainedFrustum
        {
            get
            {
                return this.constrainedFrustum;
            }
            set
            {
                if (this.constrainedFrustum == value)
                {
                    return;
                }
                this.constrainedFrustum = value;
                this.RaisePropertyChanged("ConstrainedFrustum");
            }
        }


        /// <summary>
        /// Returns the largest size of the given aspect that fits inside the rotated bounds
        /// frustum. Throws on NaN or zero aspect, and also throws when neither diagonal meets the
        /// frustum in two points.
        /// </summary>
        public Size GetLargestCropSize(double aspect)
        {
            if (Double.IsNaN(aspect))
            {
                throw new InvalidOperationException("aspect is NaN");
            }
            if (aspect.IsZero())
            {
                throw new InvalidOperationException("aspect is zero");
            }
            // Starts from the largest rect of this aspect that fits the unrotated bounds, centered
            // in them.
            Size size = this.Bounds.Size.Constrain(aspect, false, true);
            Rect r1 = new Rect((this.Bounds.Width - size.Width) * 0.5, (this.Bounds.Height - size.Height) * 0.5, size.Width,
                size.Height);
            this.aspectBounds = r1;
            // Intersects the two diagonals of that rect with the rotated frustum. Each pair of hit
            // points spans a candidate rect, and the narrower candidate is returned.
            Point[] l1 = this.Frustum.IntersectPolygon(new[] {r1.TopLeft, r1.BottomRight});
            Point[] l2 = this.Frustum.IntersectPolygon(new[] {r1.TopRight, r1.BottomLeft});
            if (l1.Count() >= 2)
            {
                Rect r2 = new Rect(l1[0], l1[1]);
                if (l2.Count() >= 2)
                {
                    Rect r3 = new Rect(l2[0], l2[1]);
                    if (r2.Width < r3.Width)
                    {
                        return r2.Size;
                    }
                    return r3.Size;
                }
                return r2.Size;
            }
            if (l2.Count() >= 2)
            {
                Rect r3 = new Rect(l2[0], l2[1]);
                return r3.Size;
            }
            throw new InvalidOperationException("exceptional case");
        }

        #endregion

        #region Private/protected methods

        /// <summary>
        /// Reads the event field with Interlocked.CompareExchange so the null check and the
        /// invocation use the same delegate snapshot.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler temp = Interlocked.CompareExchange(ref this.PropertyChanged, null, null);
            if (temp == null)
            {
                return;
            }
            temp(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns the angle of point about center in degrees. Results below -90 are shifted up by
        /// 360, so the range is from -90 to 270. Example: an offset of -1,-1 gives -135, which
        /// becomes 225.
        /// </summary>
        public double GetAngle(Point point, Point center)
        {
            double angle = Math.Atan2(point.Y - center.Y, point.X - center.X).ToDegrees();
            if (angle < -90)
            {
                angle = 360 + angle;
            }
            return angle;
        }

        #endregion


        /// <summary>
        /// Set by BeginAction and cleared by EndAction; nothing else in this class reads it.
        /// </summary>
        public bool IsInAction { get; set; }

        /// <summary>
        /// Must be called before Move, Rotate or Resize, since they read originalAngle and
        /// originalCropRect.
        /// </summary>
        public void BeginAction(CropHandle handle, Point pointerPosition)
        {
            this.IsInAction = true;

            this.originalAngle = this.angle;
            this.originalCropRect = this.cropRect;
            this.angleStartPoint = this.originalCropRect.Center();
            // Only a rotation drag needs a reference pointer angle. Rotate subtracts it, so the
            // first pointer position maps to no rotation.
            switch (handle)
            {
                case CropHandle.OutsideRect:
                    // angle is rotated around the mid point of the bounds, not the rect.
                    this.angleStartAngle = this.GetAngle(pointerPosition, this.CropRect.Center());
                    break;
            }
        }

        public void EndAction()
        {
            this.IsInAction = false;
        }

        /// <summary>
        /// Limits an angle to the range -45 to 45.
        /// </summary>
        public double ValidateInputAngle(double angle)
        {
            return angle.Max(-45).Min(45);
        }

        /// <summary>
        /// Returns cropRect resized (when allowResize is set) and moved so that, rotated by angle,
        /// it fits inside the bounds. The input is returned unchanged when neither step was needed.
        /// </summary>
        public Rect ValidateInputCropRect(Rect cropRect, double angle, bool allowResize)
        {
            // as initial crop rect can be any rect, you may need to size the crop rect
            // down to fit on one of the 4 quadrants of the bounds frustum
            // to remove clipping

            Rect result = cropRect;
            Point p = cropRect.Center();

            bool coerced = false;

            Size size = cropRect.Size;

            // GetLargestCropSize uses the current Frustum, that is, the current Angle. Callers
            // that change the angle set Angle first.
            if (allowResize)
            {
                // then it is also necessary to scale it down to fit the bounds,
                // as the initial crop rect might be too large to fit 

                Size largestCropSize = this.GetLargestCropSize(cropRect.Aspect());

                if (size.Width > largestCropSize.Width ||
                    size.Height > largestCropSize.Height)
                {
                    size = largestCropSize;
                    coerced = true;
                }
            }

            // center the crop rect such that the rotated bounds clip it

            Matrix rotationMatrix = Matrix.Identity;
            // Builds the center region for the given angle: the rotated bounding box size s of the
            // crop decides how far the region is inset from the bounds.
            rotationMatrix.RotateAt(angle, this.Bounds.Center().X, this.Bounds.Center().Y);

            Rect r = rotationMatrix.Transform(new Rect(size));
            Size s = r.Size;

            Rect bounds = this.Bounds;
            Rect cBounds = new Rect(bounds.X + s.Width * 0.5, bounds.Y + s.Height * 0.5,
                Math.Max(bounds.Width - s.Width, 0), Math.Max(bounds.Height - s.Height, 0));
                Frustum testFrustum = new Frustum(cBounds);
                testFrustum.Transform(rotationMatrix);

                // After four projections a plane may still be reported. The rect is accepted if
                // that plane is within 0.000001 of the center; otherwise the method throws.
                int x = 0;
                Plane plane;
                while (testFrustum.GetNearestPlane(p, out plane))
                {
                    double distance = plane.GetSignedDistanceFromPoint(p);
                    if (x < 4)
                    {
                        p += plane.Normal * -distance;
                        x++;
                        coerced = true;
                    }
                    else
                    {
                        if (Math.Abs(distance) > 0.000001)
                        {
                            throw new InvalidOperationException("unable to position the initial crop rect");
                        }
                        break;
                    }
                }
            
            // Returning the original rect avoids building a new Rect, so the CropRect setter sees
            // an equal value and raises nothing.
            if (!coerced)
            {
                return cropRect;
            }
            result = new Rect(p.X - size.Width * 0.5, p.Y - size.Height * 0.5, size.Width, size.Height);
            return result;
        }

        /// <summary>
        /// Offsets the snapshotted rect by the full pointer delta since start, then fits it without
        /// resizing.
        /// </summary>
        public void Move(Point start, Point current)
        {
            Vector v = current - start;

            Rect cropRect = this.originalCropRect;
            cropRect.Offset(v.X, v.Y);
            this.CropRect = this.ValidateInputCropRect(cropRect, this.Angle, false);
        }

        /// <summary>
        /// Pointer angle about the crop center when BeginAction started a rotation.
        /// </summary>
        private double angleStartAngle;

        /// <summary>
        /// Rotates by the pointer's angular travel about the original crop center. The delta is
        /// clamped so originalAngle plus delta stays within -45 to 45; with an originalAngle of 30
        /// the delta range is -75 to 15.
        /// </summary>
        public void Rotate(Point start, Point current)
        {
            double angle = (this.GetAngle(current, this.originalCropRect.Center()) - this.angleStartAngle)
                .Clamp(-45 - this.originalAngle, 45 - this.originalAngle);
            
            Matrix matrix = Matrix.Identity; 
            matrix.RotateAt(angle, this.Bounds.Center().X, this.Bounds.Center().Y);
            
            Rect cr = this.originalCropRect;
            // Moves the crop's center as the center would move when rotated about the bounds
            // center, and keeps its size.
            cr.Offset(matrix.Transform(this.originalCropRect.Center()) - this.originalCropRect.Center());
            
            double a = this.originalAngle + angle;
            // Angle is set before the rect is validated, so UpdateCropDimensions rebuilds Frustum
            // at the new angle before GetLargestCropSize reads it inside ValidateInputCropRect.
            this.Angle = this.ValidateInputAngle(a);
            this.CropRect = ValidateInputCropRect(cr, a, true);
        }

        /// <summary>
        /// Same as the pointer overload, but takes the target angle directly; the delta is
        /// currentAngle minus the snapshotted angle.
        /// </summary>
        public void Rotate(double currentAngle)
        {
            double angle = (currentAngle - this.originalAngle)
                .Clamp(-45 - this.originalAngle, 45 - this.originalAngle);
            
            Matrix matrix = Matrix.Identity; 
            matrix.RotateAt(angle, this.Bounds.Center().X, this.Bounds.Center().Y);
            
            Rect cr = this.originalCropRect;
            cr.Offset(matrix.Transform(this.originalCropRect.Center()) - this.originalCropRect.Center());
            
            double a = this.originalAngle + angle;
            this.Angle = this.ValidateInputAngle(a);
            this.CropRect = ValidateInputCropRect(cr, a, true);
        }

        
        /// <summary>
        /// Returns the point opposite the handle, which stays put while that handle is dragged; for
        /// example TopRight keeps BottomLeft.
        /// </summary>
        public Point GetFixedPoint(CropHandle handle, Rect rect)
        {
            switch (handle)
            {
                case CropHandle.TopRight:
                    return rect.BottomLeft;
                case CropHandle.BottomRight:
                    return rect.TopLeft;
                case CropHandle.BottomLeft:
                    return rect.TopRight;
                case CropHandle.TopLeft:
                    return rect.BottomRight;
                case CropHandle.Top:
                    return rect.BottomCenter();
                case CropHandle.Bottom:
                    return rect.TopCenter();
                case CropHandle.Left:
                    return rect.MiddleRight();
                case CropHandle.Right:
                    return rect.MiddleLeft();
                default:
                    throw new ArgumentOutOfRangeException("");
            }
        }

        /// <summary>
        /// Returns the point that the handle itself sits on, the counterpart of GetFixedPoint.
        /// </summary>
        public Point GetHandlePoint(CropHandle handle, Rect rect)
        {
            switch (handle)
            {
                case CropHandle.TopRight:
                    return rect.TopRight;
                case CropHandle.BottomRight:
                    return rect.BottomRight;
                case CropHandle.BottomLeft:
                    return rect.BottomLeft;
                case CropHandle.TopLeft:
                    return rect.TopLeft;
                case CropHandle.Top:
                    return rect.TopCenter();
                case CropHandle.Bottom:
                    return rect.BottomCenter();
                case CropHandle.Left:
                    return rect.MiddleLeft();
                case CropHandle.Right:
                    return rect.MiddleRight();
                default:
                    throw new ArgumentOutOfRangeException("");
            }
        }

        /// <summary>
        /// Casts rays from fixedPoint toward the four corners and returns the smallest positive hit
        /// parameter over all frustum planes, or 1.0 when no ray hits. Resize uses it with Math.Min
        /// to cap a uniform scale.
        /// </summary>
        public double GetMaxScale(Rect cropRect, Point fixedPoint)
        {
            Ray[] rays =
            {
                new Ray(fixedPoint, cropRect.TopLeft - fixedPoint),
                new Ray(fixedPoint, cropRect.TopRight - fixedPoint),
                new Ray(fixedPoint, cropRect.BottomRight - fixedPoint),
                new Ray(fixedPoint, cropRect.BottomLeft - fixedPoint)
            };

            double t;
            double maxScale = 1.0;
            double minT = Double.PositiveInfinity;
            foreach (var plane in this.Frustum.Planes)
                foreach (var ray in rays)
                    if (plane.IntersectWithRay(ray, out t))
                        if (t > 0 && t < minT)
                        {
                            minT = t;
                            maxScale = t;
                        }

            return maxScale;
        }

        /// <summary>
        /// Example: a 200 by 50 rect gives max(0.02, 0.08) = 0.08, the scale that brings its
        /// shorter side to 4; any result above 1 is capped at 1, and a zero side gives infinity and
        /// so 1.
        /// </summary>
        public double GetMinScale(Rect cropRect, Point fixedPoint)
        {
            return 1.0.Min( // default
                Math.Max(4.0 / cropRect.Width, // or max according to width
                    4.0 / cropRect.Height)); // or max according to height
        }

        /// <summary>
        /// Rays run along the top and bottom edges from the fixed side toward the moving side, left
        /// or right, and the nearest plane hit over both rays is returned.
        /// </summary>
        public double GetMaxScaleX(Rect cropRect, bool left)
        {
            List<Ray> rays = new List<Ray>();
            if (left)
            {
                rays.Add(new Ray(cropRect.TopRight, cropRect.TopLeft - cropRect.TopRight));
                rays.Add(new Ray(cropRect.BottomRight, cropRect.BottomLeft - cropRect.BottomRight));
            }
            else
            {
                rays.Add(new Ray(cropRect.TopLeft, cropRect.TopRight - cropRect.TopLeft));
                rays.Add(new Ray(cropRect.BottomLeft, cropRect.BottomRight - cropRect.BottomLeft));
            }

            double t;
            double maxScale = 1.0;
            double minT = Double.PositiveInfinity;
            foreach (var plane in this.Frustum.Planes)
                foreach (var ray in rays)
                    if (plane.IntersectWithRay(ray, out t))
                        if (t > 0.000001f && t < minT)
                        {
                            minT = t;
                            maxScale = t;
                        }

            return maxScale;
        }

        /// <summary>
        /// The vertical counterpart of GetMaxScaleX: the rays run along the left and right edges
        /// toward the top or bottom.
        /// </summary>
        public double GetMaxScaleY(Rect cropRect, bool top)
        {
            List<Ray> rays = new List<Ray>();
            if (top)
            {
                rays.Add(new Ray(cropRect.BottomLeft, cropRect.TopLeft - cropRect.BottomLeft));
                rays.Add(new Ray(cropRect.BottomRight, cropRect.TopRight - cropRect.BottomRight));
            }
            else
            {
                rays.Add(new Ray(cropRect.TopLeft, cropRect.BottomLeft - cropRect.TopLeft));
                rays.Add(new Ray(cropRect.TopRight, cropRect.BottomRight - cropRect.TopRight));
            }

            double t;
            var maxScale = 1.0;
            var minT = Double.PositiveInfinity;
            foreach (var plane in this.Frustum.Planes)
                foreach (var ray in rays)
                    if (plane.IntersectWithRay(ray, out t))
                        if (t > 0.000001f && t < minT)
                        {
                            minT = t;
                            maxScale = t;
                        }

            return maxScale;
        }

        /// <summary>
        /// Caps a corner drag that keeps its aspect. The diagonal and both of its axis components
        /// are tested, and the nearest positive hit wins.
        /// </summary>
        public double GetMaxScale(Point fixedPoint, Vector vector)
        {
            List<Ray> rays = new List<Ray>();
            rays.Add(new Ray(fixedPoint, vector));
            rays.Add(new Ray(fixedPoint, new Vector(vector.X, 0)));
            rays.Add(new Ray(fixedPoint, new Vector(0, vector.Y)));

            double t;
            var maxScale = 1.0;

            var minT = Double.PositiveInfinity;
            foreach (var plane in this.Frustum.Planes)
                foreach (var ray in rays)
                    if (plane.IntersectWithRay(ray, out t))
                        if (t > 0.000001f && t < minT)
                        {
                            minT = t;
                            maxScale = t;
                        }

            return maxScale;
        }

        /// <summary>
        /// Returns separate caps for X and Y, each 1 when no limit applies. The axis rays set each
        /// component, and a diagonal hit before the end point tightens both, using the nearest
        /// point inside the frustum to the end point.
        /// </summary>
        public Vector GetMaxScaleXY(Point fixedPoint, Vector vector)
        {
            double t;

            Vector vectorX = new Vector(vector.X, 0);
            Vector vectorY = new Vector(0, vector.Y);

            Point end = fixedPoint + vector;

            Ray rayX = new Ray(fixedPoint, vectorX);
            Ray rayY = new Ray(fixedPoint, vectorY);
            Ray ray = new Ray(fixedPoint, vector);

            Vector maxScale = new Vector(1.0, 1.0);

            if (this.Frustum.IntersectWithRay(rayX, out t))
            {
                if (t < 1)
                {
                    maxScale.X = t;
                }
            }

            if (this.Frustum.IntersectWithRay(rayY, out t))
            {
                if (t < 1)
                {
                    maxScale.Y = t;
                }
            }

            if (this.Frustum.IntersectWithRay(ray, out t))
            {
                if (t < 1)
                {
                    Point pointOfIntersection = this.Frustum.GetNearestPointInsideFrustum(end);
                    maxScale.X = (((pointOfIntersection.X - fixedPoint.X) / (end.X - fixedPoint.X))).Min(maxScale.X);
                    maxScale.Y = (((pointOfIntersection.Y - fixedPoint.Y) / (end.Y - fixedPoint.Y))).Min(maxScale.Y);
                }
            }

            return maxScale;
        }

        /// <summary>
        /// Resizes the snapshotted rect about the point opposite the handle. Edge handles scale the
        /// rect and return early; corner handles place a new corner point. Both paths finish with
        /// CoerceRect.
        /// </summary>
        public void Resize(CropHandle handle, Point start, Point current)
        {
            Point fixedPoint = this.GetFixedPoint(handle, this.originalCropRect);

            Point handlePoint = this.GetHandlePoint(handle, this.originalCropRect);
            // Shifts start and current by the grab offset so the drag is measured as if it began
            // exactly on the handle. Example: a handle at 100,50 grabbed at 98,52 gives an offset
            // of 2,-2.
            Vector delta = handlePoint - start;
            start += delta;
            current += delta;

            bool widthIsZero = Math.Abs(this.originalCropRect.Width) < 0.000001;
            bool heightIsZero = Math.Abs(this.originalCropRect.Height) < 0.000001;

            Vector scale = new Vector(1.0, 1.0);
            // When the aspect is constrained, the axis an edge handle does not move stays at 0, so
            // it cannot affect the uniform scale taken as the larger of the two components below.
            if (this.constrained && !widthIsZero && !heightIsZero)
                scale.Y = scale.X = 0;

            if (handle != CropHandle.Top && handle != CropHandle.Bottom)
            {
                // The scale is the ratio of the pointer's distance from the fixed point now to its
                // distance at the start. Example: fixed x 0, start x 100 and current x 150 give
                // 1.5; a negative ratio means the drag crossed the fixed point.
                double sx = start.X - fixedPoint.X;
                if (Math.Abs(sx) < 0.000001 || widthIsZero)
                {
                    scale.X = 1;
                    if ((current.X - start.X) < 0)
                        scale.X = -scale.X;
                }
                else
                {
                    scale.X = (current.X - fixedPoint.X) / sx;
                }
            }

            if (handle != CropHandle.Left && handle != CropHandle.Right)
            {
                double sy = start.Y - fixedPoint.Y;
                if (Math.Abs(sy) < 0.000001 || heightIsZero)
                {
                    scale.Y = 1;
                    if ((current.Y - start.Y) < 0)
                        scale.Y = -scale.Y;
                }
                else
                {
                    scale.Y = (current.Y - fixedPoint.Y) / sy;
                }
            }
            
            // Edge handle path: the rect is first mirrored about the fixed point to match the
            // drag's sign, so that the ray casts run in the direction the rect will grow.
            if (handle == CropHandle.Left || handle == CropHandle.Top || handle == CropHandle.Right 
                || handle == CropHandle.Bottom)
            {
                Matrix matrix = new Matrix();
                Vector scaleSign = new Vector(scale.X < 0 ? -1 : 1, scale.Y < 0 ? -1 : 1);
                matrix.ScaleAt(scaleSign.X, scaleSign.Y, fixedPoint.X, fixedPoint.Y);
            
                Point p0 = this.originalCropRect.TopLeft;
                Point p2 = this.originalCropRect.BottomRight;
                Rect r1 = new Rect(matrix.Transform(p0), matrix.Transform(p2));
                if (this.Constrained && !widthIsZero && !heightIsZero)
                {
                    // With the aspect constrained, both axes use the larger requested scale,
                    // capped by the corner rays, and each keeps its own sign.
                    double max = Math.Min(Math.Max(Math.Abs(scale.X), Math.Abs(scale.Y)), this.GetMaxScale(r1, fixedPoint));
                    scale.X = scale.X < 0 ? -max : max;
                    scale.Y = scale.Y < 0 ? -max : max;
                }
                else
                {
                    double maxScaleX = Math.Abs(scale.X);
                    double maxScaleY = Math.Abs(scale.Y);

                    // Without a constraint, only the axis the handle moves is capped, by edge rays
                    // toward the side the pointer is on.
                    if (handle == CropHandle.Left || handle == CropHandle.Right)
                    {
                        double t = GetMaxScaleX(r1, current.X < fixedPoint.X);
                        maxScaleX = Math.Min(maxScaleX, t);
                    }

                    if (handle == CropHandle.Top || handle == CropHandle.Bottom)
                    {
                        double t = GetMaxScaleY(r1, current.Y < fixedPoint.Y);
                        maxScaleY = Math.Min(maxScaleY, t);
                    }

                    scale.X = scale.X < 0 ? -maxScaleX : maxScaleX;
                    scale.Y = scale.Y < 0 ? -maxScaleY : maxScaleY;
                }

                // Scales the original rect about the fixed point. A Rect with a negative scale is
                // normalized by the transform, so crossing the fixed point flips the rect.
                matrix = new Matrix();
                matrix.ScaleAt(scale.X, scale.Y, fixedPoint.X, fixedPoint.Y);
            
                Rect r = matrix.Transform(this.originalCropRect);
                this.CoerceRect(ref r);
                
                this.CropRect = r;
                return;
            }

            // Corner handle path: the dragged corner follows the pointer delta, and the fixed
            // point to that corner gives the new diagonal.
            Point endPoint = handlePoint + (current - start);
            
            Vector v = endPoint - fixedPoint;
            Vector vAbs = new Vector(Math.Abs(v.X), Math.Abs(v.Y));
            Vector vSign = new Vector(v.X < 0 ? -1 : 1, v.Y < 0 ? -1 : 1);

            Size size = new Size(vAbs.X, vAbs.Y);
            if (this.constrained)
            {
                // Fits the diagonal's absolute size to the snapshotted aspect, then restores the
                // signs so the corner stays in the quadrant the pointer is in.
                Size constrained = size.Constrain(this.originalCropRect.Aspect(), true, false);

                endPoint.X = fixedPoint.X + constrained.Width * vSign.X;
                endPoint.Y = fixedPoint.Y + constrained.Height * vSign.Y;
                
                v = endPoint - fixedPoint;
                var mx = this.GetMaxScale(fixedPoint, v);
                if (mx < 1)
                {
                    v *= mx;
                    // A NaN vector leaves CropRect as it was for this step.
                    if (Double.IsNaN(v.X) || Double.IsNaN(v.Y))
                        return;
                    endPoint = fixedPoint + v;
                }
            }
            else
            {
                // Without a constraint, each axis is shortened on its own, so the corner may end
                // up on the frustum edge with a changed aspect.
                Vector max = GetMaxScaleXY(fixedPoint, v);
                if (max.X < 1)
                {
                    v.X *= max.X;
                }
                if (max.Y < 1)
                {
                    v.Y *= max.Y;
                }

                endPoint = fixedPoint + v;
            }

            // Rect from two points normalizes, so a corner dragged past the fixed point still
            // yields a positive size.
            Rect newCropRect = new Rect(fixedPoint, endPoint);
            this.CoerceRect(ref newCropRect);
            this.CropRect = newCropRect;
        }

        /// <summary>
        /// Keeps the component with the larger magnitude and zeroes the other; on a tie X is
        /// zeroed. Example: 3,-5 becomes 0,-5.
        /// </summary>
        Vector LeaveOnlyXorY(Vector b)
        {
            Vector a = b;
            if (Math.Abs(b.X) > Math.Abs(b.Y))
            {
                a.Y = 0;
                return a;
            }

            a.X = 0;
            return a;
        }


        /// <summary>
        /// Turns scaled, possibly negative, width and height into a size of their magnitudes.
        /// </summary>
        protected Size ComputeSizeFromScaledDimensions(double scaledWidth, double scaledHeight)
        {
            Size newSize = new Size(Math.Abs(scaledWidth), Math.Abs(scaledHeight));
            var minSide = 0.0;
            // Ensure new width and height are not less than the absolute value of the minimum side distance
            newSize.Width = Math.Max(Math.Min(this.originalCropRect.Width, minSide), newSize.Width);
            newSize.Height = Math.Max(Math.Min(this.originalCropRect.Height, minSide), newSize.Height);
            return newSize;
        }

        /// <summary>
        /// Uses original size times scale per axis, except when the original side is zero and the
        /// handle moves that axis; then the raw pointer travel on that axis is used.
        /// </summary>
        protected Size ComputeNewSize(CropHandle handle, Vector scale, Point dragStartPosition, Point dragCurrentPosition)
        {
            int widthIsZero = Math.Abs(this.originalCropRect.Width) < 0.000001 ? 1 : 0;
            bool heightIsZero = Math.Abs(this.originalCropRect.Height) < 0.000001;
            return (this.ComputeSizeFromScaledDimensions(
                widthIsZero == 0
                || handle == (CropHandle.Top) 
                || handle == (CropHandle.Bottom)
                    ? this.originalCropRect.Width * scale.X
                    : dragCurrentPosition.X - dragStartPosition.X,
                !heightIsZero
                || (handle == (CropHandle.Left)
                    || handle == (CropHandle.Right))
                    ? this.originalCropRect.Height * scale.Y
                    : dragCurrentPosition.Y - dragStartPosition.Y
            ));
        }

        /// <summary>
        /// Writes the field directly, bypassing the Angle setter, so no PropertyChanged is raised
        /// and the derived geometry is not rebuilt.
        /// </summary>
        public void ChangeAngle(double change)
        {
            this.angle = (this.originalAngle + change).Clamp(-45, 45);
        }

        public int PixelWidth => this.pixelWidth;

        public int PixelHeight => this.pixelHeight;

        /// <summary>
        /// Half the pixel size, which matches the center of the bounds built in the constructor.
        /// </summary>
        public Point RotationCenter
        {
            get
            {
                return new Point(
                    (this.PixelWidth * 0.5),
                    (this.PixelHeight * 0.5));
            }
        }

        /// <summary>
        /// Builds a rect from the two drag points, in either order, and fits it at the current
        /// Angle.
        /// </summary>
        public void Create(Point start, Point current)
        {
            Rect rect = new Rect(start, current);
            double rectAspect = rect.Aspect();
            // Resizing is only allowed when the rect's aspect is neither NaN nor zero, because
            // GetLargestCropSize throws for both.
            this.CropRect = ValidateInputCropRect(rect, Angle, !Double.IsNaN(rectAspect) && !rectAspect.IsZero());
        }
        
        /// <summary>
        /// Turns a line the user drew into a rotation that would make it horizontal or vertical,
        /// whichever it is closer to.
        /// </summary>
        public void Straighten(Point start, Point current)
        {
            Vector delta = current - start;
            
            double newAngle;
            // The delta is flipped so the mostly horizontal line points right (and the mostly
            // vertical one points down), keeping the measured angle near 0. Example: a delta of
            // 10,1 gives about 5.71 degrees; a delta of 1,10 gives about 84.29 - 90 = -5.71.
            if (delta.X.Abs() > delta.Y.Abs())
            {
                if (delta.X < 0)
                    delta = -delta;
                
                newAngle = this.GetAngle(new Point(delta.X, delta.Y), new Point());
            }
            else
            {
                if (delta.Y < 0)
                    delta = -delta;
                
                newAngle = this.GetAngle(new Point(delta.X, delta.Y), new Point()) - 90.0;
            }

            // The line's angle is subtracted from the current angle to counter-rotate by it.
            double v = this.Angle - newAngle;
            
            this.Angle = v.Clamp(-45, 45);
            
            // BeginAction runs after Angle is set, so its snapshot holds the clamped angle and the
            // current rect that Rotate then measures from.
            this.BeginAction(CropHelper.CropHandle.OutsideRect, new Point());
            
            this.Rotate(v);
            
            this.EndAction();
        }
    }
}
