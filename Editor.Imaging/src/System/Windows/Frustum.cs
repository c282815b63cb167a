using System.Collections.Generic;

namespace System.Windows
{
    /// <summary>
    /// Convex region given as a list of sides. A point is inside when its signed distance to every
    /// side is zero or more. With no sides, every point is inside and polygons pass through
    /// unclipped.
    /// </summary>
    public class Frustum
    {
        // the frustum has generally four sides, however it can have more.
        // for example intersecting a rectangle with another rectangle
        // could lead to a polygon with more than 4 sides. Intersecting a
        // rectangle with 4 out of 5 sides of a circle could create a polygon
        // with several sides more.
        private List<Plane> frustumSides; //the frustumSides are normalized vectors pointing toward inside the frustum
        /// <summary>
        /// Clipping alternates between these two fixed buffers, so the input polygon and every
        /// intermediate result must fit in nine vertices; a tenth raises IndexOutOfRangeException.
        /// They are instance state, so one Frustum must not clip on two threads at once.
        /// </summary>
        private Point[] vertices1 = new Point[9];
        private Point[] vertices2 = new Point[9];
        private int verticesCount = 0;
        /// <summary>
        /// Intersection point passed from IntersectWithLine to the parameterless AddVertice.
        /// </summary>
        private Point newVertice;

        public Frustum()
        {
            frustumSides = new List<Plane>();
        }

        /// <summary>
        /// Normals point inward, so the left and top sides pass through TopLeft and the right and
        /// bottom sides through BottomRight.
        /// </summary>
        public Frustum(Rect rect)
        {
            frustumSides = new(4);
            frustumSides.Add(new Plane(new Vector(1, 0), rect.TopLeft));
            frustumSides.Add(new Plane(new Vector(0, 1), rect.TopLeft));
            frustumSides.Add(new Plane(new Vector(-1, 0), rect.BottomRight));
            frustumSides.Add(new Plane(new Vector(0, -1), rect.BottomRight));
        }

        /// <summary>
        /// The list is kept, not copied. AddSide, Transform and Offset change the caller's list,
        /// and Planes returns this same instance.
        /// </summary>
        public Frustum(List<Plane> frustumSides)
        {
            this.frustumSides = frustumSides;
        }

        /// <summary>
        /// Add a side with a vector pointing in the inside of the frustum to the frustum.
        /// </summary>
        /// <param name="frustumSide">vetor pointing to the inside of the frustum (the right side of the vector)</param>
        public void AddSide(Plane frustumSide)
        {
            frustumSides.Add(frustumSide);
        }

        public List<Plane> Planes => frustumSides;

        /// <summary>
        /// multiply every vector in the frustum with matrix.
        /// </summary>
        /// <param name="matrix"></param>
        public void Transform(Media.Matrix matrix)
        {
            for (int i = 0; i < frustumSides.Count; i++)
                frustumSides[i] = Plane.Transform(frustumSides[i], matrix);
        }

        /// <summary>
        /// move the planes towards and away of the interior by offset
        /// </summary>
        /// <param name="offset"></param>
        public void Offset(double offset)
        {
            for (int i = 0; i < frustumSides.Count; i++)
                frustumSides[i] = Plane.Offset(frustumSides[i], offset);
        }

        /// <summary>
        /// returns true if the point is inside of the frustum
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public bool ContainsPoint(Point point)
        {
            foreach (Plane frustumSide in frustumSides)
                if (frustumSide.GetSignedDistanceFromPoint(point) < 0)
                    return false;
            return true;
        }

        /// <summary>
        /// Each side is tested on its own, so this can answer true near a corner. For sides x ≥ 0
        /// and y ≥ 0, a circle at (-3,-3) with radius 4 passes both tests although the corner is
        /// about 4.24 away.
        /// </summary>
        public bool IsCircleContainedOrIntersecting(Point origin, double radius)
        {
            foreach (Plane frustumSide in frustumSides)
                if (frustumSide.GetSignedDistanceFromPoint(origin) < -radius)
                    return false;
            return true;
        }

        /// <summary>
        /// returns the polygin after the frustum was applied
        /// </summary>
        /// <param name="polygon"></param>
        /// <returns></returns>
        public Point[] IntersectPolygon(Point[] polygon)
        {
            // ClipPolygon swaps buffers after each side, so the result ends up in vertices1. It
            // must be copied out before the next call overwrites it.
            int verticesCount = ClipPolygon(polygon);
            Point[] ret = new Point[verticesCount];
            for (int i = 0; i < verticesCount; i++)
                ret[i] = vertices1[i];
            return ret;
        }

        /// <summary>
        /// Skips a vertex equal to the one just added, so a point lying exactly on a side is not
        /// emitted twice.
        /// </summary>
        void AddVertice(int pointIndex)
        {
            if (verticesCount > 0 && vertices2[verticesCount - 1] == vertices1[pointIndex])
                return;
            vertices2[verticesCount++] = vertices1[pointIndex];
        }
        void AddVertice()
        {
            if (verticesCount > 0 && vertices2[verticesCount - 1] == newVertice)
                return;
            vertices2[verticesCount++] = newVertice;
        }

        /// <summary>
        /// Clips against each side in turn. Returns the vertex count left in vertices1, or 0 when
        /// fewer than two vertices survive a side or an edge yields no intersection. An empty
        /// polygon also gives 0.
        /// </summary>
        int ClipPolygon(Point[] polygon)
        {
            int i;
            int pointsCount = polygon.Length;
            verticesCount = 0;
            for (i = 0; i < pointsCount; i++)
                vertices1[i] = polygon[i];
            foreach (Plane currentSide in frustumSides)
            {
                verticesCount = 0;
                for (i = 0; i < pointsCount; i++)
                {
                    int j = (i + 1) % pointsCount;
                    // A point on the side (distance 0) counts as inside, matching ContainsPoint.
                    bool currentPointIsInside = currentSide.GetSignedDistanceFromPoint(vertices1[i]) >= 0, nextPointIsInside = currentSide.GetSignedDistanceFromPoint(vertices1[j]) >= 0;
                    // Inside to inside keeps the current point; inside to outside keeps it plus
                    // the crossing; outside to inside keeps only the crossing; outside to outside
                    // keeps nothing.
                    if (currentPointIsInside)
                    {
                        if (nextPointIsInside)
                            AddVertice(i);
                        else
                        {
                            AddVertice(i);
                            if (!currentSide.IntersectWithLine(vertices1[i], vertices1[j], out newVertice))
                            {
                                // An edge that crosses the side but yields no intersection drops
                                // the whole polygon; the count check below then returns 0.
                                verticesCount = 0; break;
                            }
                            AddVertice();
                        }
                    }
                    else if (nextPointIsInside)
                    {
                        if (!currentSide.IntersectWithLine(vertices1[i], vertices1[j], out newVertice))
                        {
                            verticesCount = 0; break;
                        }
                        AddVertice();
                    }
                }
                // Fewer than two vertices leaves nothing to clip. Otherwise the buffers swap so
                // the next side reads this side's output, and that output's length becomes the new
                // point count.
                if (verticesCount < 2)
                    return 0;
                (vertices1, vertices2) = (vertices2, vertices1);
                pointsCount = verticesCount;
            }
            // With no sides, this is the original count and vertices1 still holds the copied
            // input.
            return pointsCount;
        }

        /// <summary>
        /// computes the nearest plane of side a point is. signedDistance is negative if point is outside the frustum, zero if on the border and positive if point is inside
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public bool GetNearestPlane(Point point, out Plane nearest)
        {
            // The side chosen is the one the point is furthest outside, the most negative
            // distance. Returns false, with nearest left at default, when the point is inside or
            // on every side.
            nearest = default;
            double signedDistance = double.MaxValue;
            foreach (Plane plane in frustumSides)
            {
                double currentsignedDistance = plane.GetSignedDistanceFromPoint(point);
                if (currentsignedDistance < 0 && currentsignedDistance < signedDistance)
                {
                    nearest = plane;
                    signedDistance = currentsignedDistance;
                }
            }
            return signedDistance != double.MaxValue;
        }

        /// <summary>
        /// Returns true if there is an intesection, t is the smallest positive position where the ray intersects with a side of the frustum. returns false if the ray does not intersect with the frustum
        /// </summary>
        /// <param name="ray"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public bool IntersectWithRay(Ray ray, out double t)
        {
            // NaN marks "no hit yet"; the result is the smallest qualifying t over all sides.
            t = double.NaN;
            foreach (Plane frustumSide in frustumSides)
            {
                if (!frustumSide.IntersectWithRay(ray, out double newT))
                    continue;
                // Hits at or before t = 1e-6 are skipped so a ray starting on a side does not
                // report that side at its own origin.
                if (newT <= 1e-6)
                    continue;
                if (double.IsNaN(t) || newT < t)
                    t = newT;
            }
            return !double.IsNaN(t);
        }

        /// <summary>
        /// returns the point inside the frustum that has the smallest distance to param point
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public Point GetNearestPointInsideFrustum(Point point)
        {
            // Repeatedly moves the point onto the side it is furthest outside, at most once per
            // side. For the sides of rect (0,0,10,10), (-2,-3) first moves onto y = 0, giving
            // (-2,0), then onto x = 0, giving (0,0). The cap ends the loop; it does not by itself
            // prove the result is inside.
            int steps = 0;
            while (steps < Planes.Count && GetNearestPlane(point, out Plane neededPlane))
            {
                double moveToContainIn = neededPlane.GetSignedDistanceFromPoint(point);
                // Moving by the negative distance along the normal lands exactly on the side only
                // when Normal has unit length.
                point += neededPlane.Normal * -moveToContainIn;
                steps++;
            }
            return point;
        }
    }
}
