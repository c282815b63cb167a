/*
 * Keeps an ordered list of handles for one element, each stored with an identifier chosen by the
 * caller, and tests a pointer position against them. A handle is a point, a line segment or a
 * rectangle, given as fractions of the element's bounds. Point and line handles can be pushed
 * outward by a screen-pixel distance and are hit within a screen-pixel radius. Callers add handles
 * first and then call one of the two HitTest methods. One works in an axis-aligned element
 * rectangle and returns the handle; the other maps through a matrix and returns the identifier.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Calretec.Engine.Tools.Behaviors
{
    public class HandleHelper
    {
        private Rect bounds;

        public Rect Bounds
        {
            get
            {
                return bounds;
            }

            set
            {
                bounds = value;
            }
        }

        private CompositeTransform transform;

        public CompositeTransform Transform
        {
            get
            {
                return transform;
            }

            set
            {
                transform = value;
            }
        }

        private double zoom;

        public double Zoom
        {
            get
            {
                return zoom;
            }

            set
            {
                zoom = value;
            }
        }

        /// <summary>
        /// Insertion order matters: both HitTest methods return the first match, so a handle added
        /// earlier wins where handles overlap. Duplicate identifiers are allowed, and nothing here
        /// removes entries.
        /// </summary>
        private List<KeyValuePair<object, Handle>> handles = new List<KeyValuePair<object, Handle>>();

        public HandleHelper() { }

        private void AddHandle(object identifier, Handle handle)
        {
            handles.Add(new KeyValuePair<object, Handle>(identifier, handle));
        }

        /// <summary>
        /// Sets the handle's own Identifier as well as the list key. All five arguments are
        /// required, so a call with an int that leaves out the pixel values binds to the object
        /// overload below, with its defaults.
        /// </summary>
        public void AddPointHandle(int identifier, Point relativePosition, Vector direction, double pixelDistance, double pixelRadius)
        {
            AddHandle(identifier, new PointHandle() { Identifier = identifier, RelativePosition = relativePosition, Direction = direction, PixelDistance = pixelDistance, PixelRadius = pixelRadius });
        }

        public void AddLineHandle(int identifier, Point relativePosition1, Point relativePosition2, Vector direction, double pixelDistance, double pixelRadius)
        {
            AddHandle(identifier, new LineHandle() { Identifier = identifier, RelativePosition1 = relativePosition1, RelativePosition2 = relativePosition2, Direction = direction, PixelDistance = pixelDistance, PixelRadius = pixelRadius });
        }

        public void AddAreaHandle(int identifier, Rect relativeRect)
        {
            AddHandle(identifier, new AreaHandle() { Identifier = identifier, RelativeRect = relativeRect });
        }

        /// <summary>
        /// Here the identifier is kept only as the list key and the handle's Identifier property is
        /// not set. The defaults put the handle exactly on the element's point with a 9-pixel hit
        /// radius.
        /// </summary>
        public void AddPointHandle(object identifier, Point relativePosition, Vector direction, double pixelDistance = 0, double pixelRadius = 9)
        {
            AddHandle(identifier, new PointHandle() { RelativePosition = relativePosition, Direction = direction, PixelDistance = pixelDistance, PixelRadius = pixelRadius });
        }

        public void AddLineHandle(object identifier, Point relativePosition1, Point relativePosition2, Vector direction, double pixelDistance = 0, double pixelRadius = 9)
        {
            AddHandle(identifier, new LineHandle() { RelativePosition1 = relativePosition1, RelativePosition2 = relativePosition2, Direction = direction, PixelDistance = pixelDistance, PixelRadius = pixelRadius });
        }

        public void AddAreaHandle(object identifier, Rect relativeRect)
        {
            AddHandle(identifier, new AreaHandle() { RelativeRect = relativeRect });
        }

        /// <summary>
        /// Tests handles in insertion order against a rectangle that must already be in the same
        /// space as position. Returns the first handle hit, or null when none is hit or the list is
        /// empty.
        /// </summary>
        public Handle HitTest(Point position, Rect elementRect, double viewZoom)
        {
            foreach (KeyValuePair<object, Handle> kvp in handles)
            {
                if (kvp.Value.HitTest(position, elementRect, viewZoom))
                    return kvp.Value;
            }
            return null;
        }

        /// <summary>
        /// Does the same scan, but each handle maps its relative geometry through bounds and
        /// transform, and the identifier given when adding is returned instead of the handle. A
        /// null result can't be told apart from a hit on a handle added with a null identifier.
        /// </summary>
        public object HitTest(Point position, Rect bounds, Matrix transform, double zoom)
        {
            foreach (KeyValuePair<object, Handle> kvp in handles)
            {
                if (kvp.Value.HitTest(position, bounds, transform, zoom))
                    return kvp.Key;
            }
            return null;
        }

        /// <summary>
        /// A circular hit target at a fractional position of the element, which can be offset
        /// outward by PixelDistance along Direction.
        /// </summary>
        public class PointHandle : Handle
        {
            private Point relativePosition;

            public Point RelativePosition
            {
                get
                {
                    return relativePosition;
                }

                set
                {
                    relativePosition = value;
                }
            }

            private Vector direction;

            public Vector Direction
            {
                get
                {
                    return direction;
                }

                set
                {
                    direction = value;
                }
            }

            private double pixelDistance;

            public double PixelDistance
            {
                get
                {
                    return pixelDistance;
                }

                set
                {
                    pixelDistance = value;
                }
            }

            private double pixelRadius;

            public double PixelRadius
            {
                get
                {
                    return pixelRadius;
                }

                set
                {
                    pixelRadius = value;
                }
            }

            public PointHandle()
            {
            }

            /// <summary>
            /// Dividing the pixel sizes by viewZoom keeps the handle the same size on screen at any
            /// zoom. Example: elementRect (10,20,100,50) and RelativePosition (1,0.5) give
            /// (110,45). PixelDistance 12, viewZoom 2 and Direction (1,0) shift that by 6 units to
            /// (116,45). PixelRadius 9 gives r 4.5, so a hit needs a squared distance of at most
            /// 20.25.
            /// </summary>
            public override bool HitTest(Point hitPoint, Rect elementRect, double viewZoom)
            {
                double r = PixelRadius / viewZoom;
                double rr = r * r;
                Point p = new Point(elementRect.X + RelativePosition.X * elementRect.Width, elementRect.Y + RelativePosition.Y * elementRect.Height);
                p += (PixelDistance / viewZoom * Direction.X * new Vector(1, 0) + PixelDistance / viewZoom * Direction.Y * new Vector(0, 1));
                // Comparing squared distances avoids a square root; a point exactly on the circle
                // counts as a hit.
                return hitPoint.DistanceSquared(p) <= rr;
            }

            public override bool HitTest(Point hitPoint, Rect bounds, Matrix matrix, double zoom)
            {
                // Unit vectors along the transformed x and y axes, so the pixel offset follows the
                // element's rotation but not its scale.
                Vector vx = matrix.BasisX().Normalized();
                Vector vy = matrix.BasisY().Normalized();
                // The relative position is resolved inside bounds and moved by the matrix, and
                // only then pushed along Direction, measured in the transformed axes.
                Point p = matrix.Transform(bounds.RelativePoint(RelativePosition)) + (PixelDistance / zoom * Direction.X * vx + PixelDistance / zoom * Direction.Y * vy);
                double r = PixelRadius / zoom;
                double rr = r * r;
                return hitPoint.DistanceSquared(p) <= rr;
            }
        }

        /// <summary>
        /// A hit band of PixelRadius around the segment between two fractional positions of the
        /// element.
        /// </summary>
        public class LineHandle : Handle
        {
            private Point relativePosition1;

            public Point RelativePosition1
            {
                get
                {
                    return relativePosition1;
                }

                set
                {
                    relativePosition1 = value;
                }
            }

            private Point relativePosition2;

            public Point RelativePosition2
            {
                get
                {
                    return relativePosition2;
                }

                set
                {
                    relativePosition2 = value;
                }
            }

            private Vector direction;

            public Vector Direction
            {
                get
                {
                    return direction;
                }

                set
                {
                    direction = value;
                }
            }

            private double pixelDistance;

            public double PixelDistance
            {
                get
                {
                    return pixelDistance;
                }

                set
                {
                    pixelDistance = value;
                }
            }

            private double pixelRadius;

            public double PixelRadius
            {
                get
                {
                    return pixelRadius;
                }

                set
                {
                    pixelRadius = value;
                }
            }

            public LineHandle()
            {
            }

            /// <summary>
            /// Each endpoint is resolved the same way as a PointHandle's position and shifted by
            /// the same offset, so the segment moves parallel to itself. The squared radius goes to
            /// the collision helper as the threshold, and its boolean is the result. The parameter,
            /// closest point and distance it outputs are discarded.
            /// </summary>
            public override bool HitTest(Point hitPoint, Rect elementRect, double viewZoom)
            {
                double r = PixelRadius / viewZoom;
                double rr = r * r;
                Point p1 = new Point(elementRect.X + RelativePosition1.X * elementRect.Width, elementRect.Y + RelativePosition1.Y * elementRect.Height) + (PixelDistance / viewZoom * Direction.X * new Vector(1, 0) + PixelDistance / viewZoom * Direction.Y * new Vector(0, 1));
                Point p2 = new Point(elementRect.X + RelativePosition2.X * elementRect.Width, elementRect.Y + RelativePosition2.Y * elementRect.Height) + (PixelDistance / viewZoom * Direction.X * new Vector(1, 0) + PixelDistance / viewZoom * Direction.Y * new Vector(0, 1));
                double parameter = 0;
                Point closestPoint = new Point();
                double distanceSquared = 0;
                return CollisionHelper.GetClosestPointOnLineSegment(hitPoint, p1, p2, rr, out parameter, out closestPoint, out distanceSquared);
            }

            public override bool HitTest(Point hitPoint, Rect bounds, Matrix matrix, double zoom)
            {
                Vector vx = matrix.BasisX().Normalized();
                Vector vy = matrix.BasisY().Normalized();
                Point p1 = matrix.Transform(bounds.RelativePoint(RelativePosition1)) + (PixelDistance / zoom * Direction.X * vx + PixelDistance / zoom * Direction.Y * vy);
                Point p2 = matrix.Transform(bounds.RelativePoint(RelativePosition2)) + (PixelDistance / zoom * Direction.X * vx + PixelDistance / zoom * Direction.Y * vy);
                double r = PixelRadius / zoom;
                double rr = r * r;
                // A hit when the point on the segment closest to hitPoint lies within the
                // zoom-scaled radius.
                return CollisionHelper.ClosestPointDistanceSquaredOnLineSegment(hitPoint, p1, p2) <= rr;
            }
        }

        /// <summary>
        /// A rectangular hit target given in fractions of the element, with no screen-pixel sizing.
        /// </summary>
        public class AreaHandle : Handle
        {
            private Rect relativeRect;

            public Rect RelativeRect
            {
                get
                {
                    return relativeRect;
                }

                set
                {
                    relativeRect = value;
                }
            }

            public AreaHandle()
            {
            }

            /// <summary>
            /// Has no pixel padding and ignores viewZoom: the relative rectangle is scaled into
            /// elementRect. For example, RelativeRect (0.25,0,0.5,1) in (0,0,200,100) becomes
            /// (50,0,100,100). Rect.Contains counts points on the edges as inside.
            /// </summary>
            public override bool HitTest(Point hitPoint, Rect elementRect, double viewZoom)
            {
                double x = elementRect.X + RelativeRect.X * elementRect.Width;
                double y = elementRect.Y + RelativeRect.Y * elementRect.Height;
                double w = RelativeRect.Width * elementRect.Width;
                double h = RelativeRect.Height * elementRect.Height;
                Rect r = new Rect(x, y, w, h);
                return r.Contains(hitPoint);
            }

            public override bool HitTest(Point hitPoint, Rect bounds, Matrix matrix, double zoom)
            {
                Vector vx = matrix.BasisX().Normalized();
                Vector vy = matrix.BasisY().Normalized();
                // Three transformed corners give the top edge, p0 to p1, and the left edge, p0 to
                // p2, so the area can be rotated by the matrix.
                Point p0 = matrix.Transform(bounds.RelativePoint(RelativeRect.TopLeft));
                Point p1 = matrix.Transform(bounds.RelativePoint(RelativeRect.TopRight));
                Point p2 = matrix.Transform(bounds.RelativePoint(RelativeRect.BottomLeft));
                // hitPoint is projected onto each edge, and the fraction along both edges must lie
                // in 0..1. When the edges are perpendicular, this means the point lies inside the
                // transformed rectangle. A NaN fraction counts as a miss.
                double xx = CollisionHelper.ClosestPointFractionLengthOnLineSegment(hitPoint, p0, p1);
                double yy = CollisionHelper.ClosestPointFractionLengthOnLineSegment(hitPoint, p0, p2);
                return !double.IsNaN(xx) && !double.IsNaN(yy) && (xx >= 0 && xx <= 1) && (yy >= 0 && yy <= 1);
            }
        }
    }
}
