/*
 * Computes how far a dragged rectangle or point must move so its edges or center line up with
 * guide lines, and holds those guides between a Start and a Stop call. Start fills m_SnapLines
 * with the canvas or backdrop outline as container lines, plus the bounds of each element that is
 * not ignored and whose angle reduces to zero; every rectangle gives three vertical and three
 * horizontal lines. SnapRect runs one FindSnapLines pass per requested edge and for the centers.
 * It merges the passes on each axis with the list-merging overload to keep the nearest, then hands
 * the matched lines to the view's watermark adorner. Reach is limited by ScaledSnapThreshold,
 * which depends on the behavior's zoom, so snapping returns a zero vector until Start has set a
 * behavior.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Calretec.Engine.Tools
{
    public class SnappingEngine : ISnappingEngine
    {
        /// <summary>
        /// Guide lines collected by Start and AddSnapLines and emptied by Stop, which Start also
        /// calls when a session is running. FindSnapLines writes its match tags onto these same
        /// objects.
        /// </summary>
        private List<SnapLine> m_SnapLines = new List<SnapLine>();

        /// <summary>
        /// Gap used when an edge snaps to a line on the opposite side, such as a left edge to a
        /// right-side line or a top edge to a bottom-side line. It is +4 for left or top edges and
        /// -4 for right or bottom edges.
        /// </summary>
        private double m_containerSnapOffset = 4.0;
        /// <summary>
        /// Gap for same-side matches, read in FindSnapLines; at its default of 0, those matches use
        /// the plain distance.
        /// </summary>
        private double m_snapOffset;
        private double m_snapThreshold = 8.0;

        /// <summary>
        /// Snapping starts enabled, but it still returns zero until Start supplies a behavior.
        /// </summary>
        public SnappingEngine()
        {
            IsEnabled = true;
        }

        /// <summary>
        /// Supplies the elements, the view model sizes and the zoom. Its being non-null is exactly
        /// what IsStarted reports.
        /// </summary>
        public Behaviors.IAldeTroBehavior Behavior { get; set; }

        /// <summary>
        /// Gathers no lines: when a behavior is set it calls Stop, and otherwise it returns at
        /// once.
        /// </summary>
        public void Start()
        {
            if (!IsStarted)
            {
                return;
            }

            Stop();
        }

        /// <summary>
        /// Rebuilds the guide set for one drag. Any running session is stopped first so that its
        /// lines do not pile up with the new ones.
        /// </summary>
        public void Start(Behaviors.IAldeTroBehavior behavior,
            Behaviors.IAldeTroElement targetElement,
            IList<Behaviors.IAldeTroElement> ignoredElements)
        {
            if (IsStarted)
            {
                Stop();
            }

            // With no ignore list, only the target element is skipped, so the dragged element does
            // not snap to its own edges.
            if (ignoredElements == null)
            {
                ignoredElements = new List<Behaviors.IAldeTroElement>();
                ignoredElements.Add(targetElement);
            }

            Behavior = behavior;
            if (Behavior != null)
            {
                // A photomontage uses the selected backdrop's size as the outer rectangle, and
                // other behaviors use the view model's pixel size without frame. Either way it
                // becomes container lines on all four sides plus both centers.
                var photomontageBehavior = Behavior as Behaviors.PhotoMontageBehavior;
                if (photomontageBehavior != null)
                {
                    var size = photomontageBehavior.ActiveViewModel.Settings.PhotoMontage.GetBackgroundSize(photomontageBehavior.SelectedBackdrop.FullName);
                    AddSnapLines(new Rect(0, 0, size.Width, size.Height), true, true, true);
                }
                else
                {
                    AddSnapLines(
                        new Rect(0, 0, Behavior.ActiveViewModel.PixelWidthWithoutFrame, Behavior.ActiveViewModel.PixelHeightWithoutFrame),
                        true,
                        true,
                        true);
                }
            }

            foreach (var element in Behavior.GetElements())
            {
                if (ignoredElements != null &&
                    ignoredElements.Contains(element))
                {
                    continue;
                }

                // Reduces the angle modulo 90. For example, 90 or 180 gives 0 and qualifies, 30
                // stays 30, and 135 gives 45, which is not above 45 and so is kept. The step that
                // takes 45 off maps 60 to 15, which is still nonzero, and -90 gives -0, which
                // Math.Abs accepts.
                var angle = element.Angle % 90;
                if (angle > 45)
                {
                    angle -= 45;
                }

                if (Math.Abs(angle).IsZero())
                {
                    // Element bounds become ordinary, non-container lines. FindSnapLines uses a
                    // same-side ordinary line even when its extent does not overlap the dragged
                    // edge.
                    AddSnapLines(element.BoundsInParent, false, true, true);
                }
            }
        }

        /// <summary>
        /// Nulling Behavior makes IsStarted false, so ScaledSnapThreshold returns MaxValue and
        /// SnapRect returns zero.
        /// </summary>
        public void Stop()
        {
            Behavior = null;
            m_SnapLines.Clear();
        }

        public bool IsEnabled { get; set; }

        /// <summary>
        /// Snaps a point on both axes; the two-argument overload turns it into a zero-size rect.
        /// </summary>
        public Vector SnapPoint(Point point)
        {
            return SnapPoint(point, EdgeFlags.Left | EdgeFlags.Right | EdgeFlags.Top | EdgeFlags.Bottom);
        }

        public bool IsStarted
        {
            get { return Behavior != null; }
        }

        /// <summary>
        /// Returns, per axis, the shift that brings the nearest requested edge or center of rect
        /// onto a guide line. An axis with nothing within ScaledSnapThreshold gets 0.
        /// </summary>
        public Vector SnapRect(Rect rect, EdgeFlags edgeFlags)
        {
            if (IsEnabled == false || IsStarted == false)
            {
                return new Vector();
            }

            bool horizontalFound = false;
            bool verticalFound = false;

            var snapLines = new List<SnapLine>();
            // Each axis starts at the threshold, so only a nearer match replaces it in the checks
            // below.
            var offset = new Vector(ScaledSnapThreshold, ScaledSnapThreshold);

            // Note: the offset's field will be biased towards 0 if no snaplines are found.

            double closestOffsetX = double.MaxValue;
            double closestOffsetY = double.MaxValue;
            // The "Container" variables hold right or bottom edge results, and the "Surface"
            // variables hold center results. A pass that does not run leaves its offset at
            // MaxValue and its list empty.
            double closestContainerOffsetX = double.MaxValue;
            double closestContainerOffsetY = double.MaxValue;
            double closestSurfaceOffsetX = double.MaxValue;
            double closestSurfaceOffsetY = double.MaxValue;
            var currentSnapLinesX = new List<SnapLine>();
            var currentContainerSnapLinesX = new List<SnapLine>();
            var currentSurfaceSnapLinesX = new List<SnapLine>();
            var currentSnapLinesY = new List<SnapLine>();
            var currentSnapContainerLinesY = new List<SnapLine>();
            var currentSnapSurfaceLinesY = new List<SnapLine>();

            // Tests the left edge against left-side lines, and against right-side lines with the
            // container gap.
            if ((edgeFlags & EdgeFlags.Left) != EdgeFlags.None)
            {
                currentSnapLinesX = FindSnapLines(
                    rect.TopLeft,
                    rect.BottomLeft,
                    SnapLineOrientation.Vertical,
                    SnapLineLocation.LeftOrTop,
                    out closestOffsetX);
            }

            if ((edgeFlags & EdgeFlags.Right) != EdgeFlags.None)
            {
                currentContainerSnapLinesX = FindSnapLines(
                    rect.TopRight,
                    rect.BottomRight,
                    SnapLineOrientation.Vertical,
                    SnapLineLocation.RightOrBottom,
                    out closestContainerOffsetX);
            }

            if ((edgeFlags & EdgeFlags.Top) != EdgeFlags.None)
            {
                currentSnapLinesY = FindSnapLines(
                    rect.TopLeft,
                    rect.TopRight,
                    SnapLineOrientation.Horizontal,
                    SnapLineLocation.LeftOrTop,
                    out closestOffsetY);
            }

            if ((edgeFlags & EdgeFlags.Bottom) != EdgeFlags.None)
            {
                currentSnapContainerLinesY = FindSnapLines(
                    rect.BottomLeft,
                    rect.BottomRight,
                    SnapLineOrientation.Horizontal,
                    SnapLineLocation.RightOrBottom,
                    out closestContainerOffsetY);
            }

            // The center is tested only when both opposite edges are requested, so a request for a
            // single edge never snaps the center.
            if ((edgeFlags & EdgeFlags.Left) != EdgeFlags.None &&
                (edgeFlags & EdgeFlags.Right) != EdgeFlags.None)
            {
                currentSurfaceSnapLinesX = FindSnapLines(
                    rect.TopCenter(),
                    rect.BottomCenter(),
                    SnapLineOrientation.Vertical,
                    SnapLineLocation.CenterOrMiddle,
                    out closestSurfaceOffsetX);
            }

            if ((edgeFlags & EdgeFlags.Top) != EdgeFlags.None &&
                (edgeFlags & EdgeFlags.Bottom) != EdgeFlags.None)
            {
                currentSnapSurfaceLinesY = FindSnapLines(
                    rect.MiddleLeft(),
                    rect.MiddleRight(),
                    SnapLineOrientation.Horizontal,
                    SnapLineLocation.CenterOrMiddle,
                    out closestSurfaceOffsetY);
            }

            // Picks the nearer of left and center, then the nearer of that and right. Example:
            // left -3, center 5, right 2 gives -3 after the first merge and 2 after the second,
            // keeping only the right-edge lines. Equal distances keep both lists, and an
            // unrequested pass stays at MaxValue, so it never beats a real distance.
            var finalSnapLinesX = FindSnapLines(
                FindSnapLines(currentSnapLinesX, closestOffsetX, currentSurfaceSnapLinesX, closestSurfaceOffsetX, out closestOffsetX),
                closestOffsetX,
                currentContainerSnapLinesX,
                closestContainerOffsetX,
                out closestOffsetX);

            var finalSnapLinesY = FindSnapLines(
                FindSnapLines(currentSnapLinesY, closestOffsetY, currentSnapSurfaceLinesY, closestSurfaceOffsetY, out closestOffsetY),
                closestOffsetY,
                currentSnapContainerLinesY,
                closestContainerOffsetY,
                out closestOffsetY);

            snapLines.AddRange(finalSnapLinesX);
            snapLines.AddRange(finalSnapLinesY);

            // FindSnapLines returns either a distance up to the threshold or MaxValue. This strict
            // check also drops a distance exactly equal to the threshold, such as 20 at zoom 1.
            if (Math.Abs(closestOffsetX) < Math.Abs(offset.X))
            {
                offset.X = closestOffsetX;
                verticalFound = true;
            }

            if (Math.Abs(closestOffsetY) < Math.Abs(offset.Y))
            {
                offset.Y = closestOffsetY;
                horizontalFound = true;
            }

            if (verticalFound == false)
            {
                offset.X = 0;
            }

            if (horizontalFound == false)
            {
                offset.Y = 0;
            }

            // The adorner gets the rect shifted by the result, together with every line that
            // matched on either axis.
            if (Behavior.ActiveView != null && Behavior.ActiveView.WatermarkAdorner != null)
            {
                var r = rect;
                r.Offset(offset.X, offset.Y);
                Behavior.ActiveView.WatermarkAdorner.UpdateSnapLines(r, snapLines);
            }

            return offset;
        }

        /// <summary>
        /// Merges two candidate sets for one axis. If their distances lie within
        /// Tolerances.DistanceTolerance, both lists are returned and the first distance is kept;
        /// otherwise the set with the smaller absolute distance wins and its distance is reported.
        /// Two MaxValue inputs count as equal and give an empty list with MaxValue.
        /// </summary>
        private List<SnapLine> FindSnapLines(
            List<SnapLine> elementSnapLines,
            double elementOffset,
            List<SnapLine> surfaceSnapLines,
            double surfaceOffset,
            out double closestOffset)
        {
            var finalSnapLines = new List<SnapLine>();
            closestOffset = elementOffset;
            if (Math.Abs(elementOffset - surfaceOffset) < Tolerances.DistanceTolerance)
            {
                finalSnapLines.AddRange(elementSnapLines);
                finalSnapLines.AddRange(surfaceSnapLines);
            }
            else
            {
                if (Math.Abs(elementOffset) < Math.Abs(surfaceOffset))
                {
                    finalSnapLines.AddRange(elementSnapLines);
                }
                else
                {
                    finalSnapLines.AddRange(surfaceSnapLines);
                    closestOffset = surfaceOffset;
                }
            }

            return finalSnapLines;
        }

        /// <summary>
        /// Scans the stored lines of one orientation for those nearest the dragged edge from start
        /// to end. It returns every line within tolerance of the smallest distance no larger than
        /// the threshold, and reports that distance through closestOffset, or MaxValue when none
        /// qualifies.
        /// </summary>
        private List<SnapLine> FindSnapLines(Point start, Point end, SnapLineOrientation orientation, SnapLineLocation location,
            out double closestOffset)
        {
            var scaledSnapThreshold = this.ScaledSnapThreshold;
            var snapLines = new List<SnapLine>();

            closestOffset = double.MaxValue;
            foreach (var line in this.m_SnapLines)
            {
                if (line.Orientation == orientation)
                {
                    var shouldUseLine = false;
                    var offset = 0.0;

                    // Same-side lines: ordinary element lines always count, whatever their extent,
                    // while container lines count only when their range overlaps the dragged edge.
                    if (line.Location == location)
                    {
                        if (!line.IsContainerLine)
                        {
                            shouldUseLine = true;
                        }

                        if (line.RangeOverlaps(start, end))
                        {
                            switch (location)
                            {
                                case SnapLineLocation.LeftOrTop:
                                    offset = this.m_snapOffset;
                                    break;

                                case SnapLineLocation.RightOrBottom:
                                    offset = -this.m_snapOffset;
                                    break;

                                default:
                                    offset = 0.0;
                                    break;
                            }

                            shouldUseLine = true;
                        }
                    }
                    else if ((line.Location == SnapLineLocation.LeftOrTop && location == SnapLineLocation.RightOrBottom) ||
                             (line.Location == SnapLineLocation.RightOrBottom && location == SnapLineLocation.LeftOrTop))
                    {
                        // Opposite-side lines, such as a neighbor's right side when testing a left
                        // edge, count only when their ranges overlap, and they take the container
                        // gap. Center lines never match in this branch.
                        if (line.RangeOverlaps(start, end))
                        {
                            switch (location)
                            {
                                case SnapLineLocation.LeftOrTop:
                                    offset = this.m_containerSnapOffset;
                                    break;
                                case SnapLineLocation.RightOrBottom:
                                    offset = -this.m_containerSnapOffset;
                                    break;

                                default:
                                    offset = 0.0;
                                    break;
                            }
                            shouldUseLine = true;
                        }
                    }

                    if (shouldUseLine)
                    {
                        var snapDistance = line.GetSignedDistance(start);
                        // The gap is kept only when it shortens the move. Example: distance -10
                        // with gap +4 gives -6, which is used; distance 2 with gap +4 gives 6, so
                        // the gap is dropped and 2 is used.
                        if (offset != 0.0)
                        {
                            var clampedOffset = line.GetSignedDistance(start) + offset;
                            if (Math.Abs(clampedOffset) >= Math.Abs(snapDistance))
                            {
                                offset = 0.0;
                            }
                            else
                            {
                                snapDistance = clampedOffset;
                            }
                        }

                        // A strictly nearer line within the threshold resets the result, and then
                        // every line that matches the current best within tolerance is collected.
                        if (Math.Abs(snapDistance) <= scaledSnapThreshold &&
                            Math.Abs(snapDistance) < Math.Abs(closestOffset))
                        {
                            closestOffset = snapDistance;
                            snapLines.Clear();
                        }

                        if (Math.Abs(snapDistance - closestOffset) < Tolerances.DistanceTolerance)
                        {
                            // These tags are written onto the stored line object itself, not onto
                            // a copy, so they stay until a later pass tags that line again.
                            line.LocationRelativeToTarget = location;
                            line.OffsetRelativeToTarget = offset;
                            snapLines.Add(line);
                        }
                    }
                }
            }

            return snapLines;
        }

        private double FindSnapLine(Point point, SnapLineLocation sourceLocation, double scaledSnapThreshold, List<SnapLine> snapLines, double closestOffset, SnapLine line, double offset)
        {
            var snapDistance = line.GetSignedDistance(point) + offset;
            var absSnapDistance = Math.Abs(snapDistance);
            if (absSnapDistance <= scaledSnapThreshold)
            {
                if (absSnapDistance < Math.Abs(closestOffset))
                {
                    closestOffset = snapDistance;
                    snapLines.Clear();
                }

                if (Math.Abs(snapDistance - closestOffset) < 1e-06)
                {
                    line.LocationRelativeToTarget = sourceLocation;
                    line.OffsetRelativeToTarget = offset;
                    snapLines.Add(line);
                }
            }
            return closestOffset;
        }

        /// <summary>
        /// A zero-size rect puts all its edges and both centers on the point, so every pass
        /// measures from the same coordinates.
        /// </summary>
        public Vector SnapPoint(Point point, EdgeFlags edgeFlags)
        {
            return this.SnapRect(new Rect(point, new Size(0, 0)), edgeFlags);
        }

        /// <summary>
        /// Adds one guide, which lasts until the next Stop or Start.
        /// </summary>
        public void AddSnapLine(Point start, Point end, SnapLineOrientation orientation, SnapLineLocation location, bool isContainer)
        {
            this.m_SnapLines.Add(new SnapLine(start, end, orientation, location, isContainer));
        }

        /// <summary>
        /// Adds up to six guides for rect, all with the same container flag. It adds left, center
        /// and right vertical lines when leftRight is set, and top, middle and bottom horizontal
        /// lines when topBottom is set.
        /// </summary>
        public void AddSnapLines(Rect rect, bool isContainer, bool leftRight, bool topBottom)
        {
            if (leftRight)
            {
                this.m_SnapLines.Add(new SnapLine(rect.TopLeft, rect.BottomLeft, SnapLineOrientation.Vertical, SnapLineLocation.LeftOrTop, isContainer));
                this.m_SnapLines.Add(new SnapLine(rect.TopCenter(), rect.BottomCenter(), SnapLineOrientation.Vertical, SnapLineLocation.CenterOrMiddle, isContainer));
                this.m_SnapLines.Add(new SnapLine(rect.TopRight, rect.BottomRight, SnapLineOrientation.Vertical, SnapLineLocation.RightOrBottom, isContainer));
            }

            if (!topBottom)
            {
                return;
            }

            this.m_SnapLines.Add(new SnapLine(rect.TopLeft, rect.TopRight, SnapLineOrientation.Horizontal, SnapLineLocation.LeftOrTop, isContainer));
            this.m_SnapLines.Add(new SnapLine(rect.MiddleLeft(), rect.MiddleRight(), SnapLineOrientation.Horizontal, SnapLineLocation.CenterOrMiddle, isContainer));
            this.m_SnapLines.Add(new SnapLine(rect.BottomLeft, rect.BottomRight, SnapLineOrientation.Horizontal, SnapLineLocation.RightOrBottom, isContainer));
        }

        /// <summary>
        /// Snap reach: MaxValue without a behavior, otherwise 20 divided by the view's zoom. For
        /// example, zoom 2 gives 10 and zoom 0.5 gives 40.
        /// </summary>
        public double ScaledSnapThreshold
        {
            get
            {
                if (Behavior == null)
                {
                    return Double.MaxValue;
                }

                return 20.0 / this.Behavior.ActiveView.ZoomFactor;
            }
            set { this.m_snapThreshold = value; }
        }
    }
}
