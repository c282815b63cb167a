/*
 * Finds the boundaries of foreground regions in a grayscale mask and returns them as traced point
 * lists, split into outer boundaries and hole boundaries. GetAllContours scans the mask row by row
 * and keeps a same-sized 16-bit label image. A scan that enters an unlabeled foreground pixel, or
 * leaves a run into an unmarked background pixel, calls GetContour, which walks the boundary one
 * step at a time through GetNextContour. Tracing writes the region's label onto boundary pixels
 * and a marker onto the background pixels it touches, and the scan reads those marks so that each
 * boundary is traced once.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Calretec.Imaging.Helpers
{
    /// <summary>
    /// Represents a set of methods to help manipulation with contours.
    /// </summary>
    public class ContourHelper
    {
        private LocalAdjustmentsMask mask;

        /// <summary>
        /// Eight neighbour offsets indexed 0 to 7: east, south-east, south, south-west, west,
        /// north-west, north, north-east, with y growing downward. Adding 1 mod 8 therefore turns
        /// clockwise by 45 degrees.
        /// </summary>
        private Int32Point[] MooreNeighbourhoodPixels = new Int32Point[] {
            new Int32Point (1, 0), new Int32Point (1, 1), new Int32Point (0, 1), new Int32Point (-1, 1),
            new Int32Point (-1, 0), new Int32Point (-1, -1), new Int32Point (0, -1), new Int32Point (1, -1) };

        /// <summary>
        /// Constructs as an instance of the image.
        /// </summary>
        /// <param name="mask"></param>
        public ContourHelper(LocalAdjustmentsMask mask)
        {
            this.mask = mask;
        }

        /// <summary>
        /// Rotates clockwise from direction curBelonging until it finds a foreground neighbour of
        /// contourPoint, moves contourPoint there and returns that neighbour's index. Out-of-bounds
        /// neighbours are skipped, and background neighbours are marked in contours with
        /// contours.Foreground. At most 7 directions are tried; if none is foreground, contourPoint
        /// is unchanged and the result is the start plus 7, mod 8, as for an isolated pixel.
        /// </summary>
        private int GetNextContour(ref Int32Point contourPoint, int curBelonging, LocalAdjustmentsMask contours)
        {
            for (int i = 0; i < 7; i++)
            {
                Int32Point neighbourPoint = contourPoint + MooreNeighbourhoodPixels[curBelonging];
                if (neighbourPoint.X < 0 || neighbourPoint.Y < 0 || neighbourPoint.X >= mask.PixelWidth || neighbourPoint.Y >= mask.PixelHeight)
                {
                    curBelonging = (curBelonging + 1) % 8;
                    continue;
                }

                if (mask.Get(neighbourPoint.X, neighbourPoint.Y) <= mask.BackgroundPixel)
                {
                    contours.Set(neighbourPoint.X, neighbourPoint.Y, contours.Foreground);
                    curBelonging = (curBelonging + 1) % 8;
                    continue;
                }
                contourPoint = neighbourPoint;
                break;
            }
            return curBelonging;
        }

        /// <summary>
        /// Traces one closed boundary from pixel updatedPoint and returns its points with the
        /// direction each was reached by. Every boundary pixel visited is labeled markColor in
        /// contours.
        /// </summary>
        private Contour GetContour(Int32Point updatedPoint, int direction, ushort markColor, LocalAdjustmentsMask contours)
        {
            Int32Point startPoint = updatedPoint;

            direction = GetNextContour(ref startPoint, direction, contours);

            var contour = new Contour(startPoint, direction);

            Int32Point currentPoint = startPoint;
            Int32Point point = startPoint;
            // If the first search did not move, the start pixel has no foreground neighbour and
            // the loop is skipped.
            bool isComplete = updatedPoint == point;
            while (!isComplete)
            {
                contours.Set(currentPoint, markColor);
                Int32Point tempCurrentPoint = currentPoint;
                // Backs off two directions (90 degrees counter-clockwise) from the last move
                // before searching clockwise. For example, after a move east (0) the search starts
                // north (6); after a move south-west (3) it starts south-east (1).
                int tempDirection = (direction + 6) % 8;
                direction = GetNextContour(ref tempCurrentPoint, tempDirection, contours);
                Int32Point tempCurrentPoint2 = currentPoint;
                currentPoint = tempCurrentPoint;
                Int32Point tempPoint = updatedPoint;
                // Stops only when the step just taken went from the start pixel to the first
                // neighbour found from it, so a boundary passing through the start pixel more than
                // once is not closed early.
                isComplete = tempCurrentPoint2 == tempPoint && currentPoint == point;
                if (!isComplete)
                {
                    contour.Add(tempCurrentPoint, direction);
                }
            }

            return contour;
        }

        /// <summary>
        /// Retrieves all contours of mask and stores them in outerContours and innerContours parameters.
        /// </summary>
        public unsafe void GetAllContours(out List<Contour> innerContours, out List<Contour> outerContours, int minPoints = 1)
        {
            ushort currentColor, colorCurrent;

            // Label image: 0 means untouched, and region labels start at 1. Tracing also writes
            // the marker from GetNextContour onto background pixels next to a boundary.
            LocalAdjustmentsMask contours = new LocalAdjustmentsMask(mask.PixelWidth, mask.PixelHeight, GrayBitDepth.SixteenBit);
            innerContours = new List<Contour>();
            outerContours = new List<Contour>();

            int i, j;
            ushort color = 0;

            // The two branches differ only in pixel size and threshold: a 16-bit pixel is
            // foreground above 32767, an 8-bit one above 127.
            if (mask.Format.Is16Bit())
            {
                ushort* basePixel, currentCoord16;
                for (i = 0; i < mask.PixelHeight; i++)
                {
                    basePixel = (ushort*)IntPtr.Add(mask.Buffer, i * mask.Stride);
                    currentCoord16 = (ushort*)IntPtr.Add(contours.Buffer, i * contours.Stride);
                    // colorCurrent is the label of the foreground run being scanned, or 0 between
                    // runs. It is reset per row.
                    colorCurrent = 0;
                    for (j = 0; j < mask.PixelWidth; j++)
                    {
                        if (*basePixel > short.MaxValue)
                        {
                            // Inside a run each pixel inherits the run's label, filling the region
                            // left to right.
                            if (colorCurrent != 0)
                            {
                                *currentCoord16 = colorCurrent;
                            }
                            else
                            {
                                // On entering a run, a nonzero label means this pixel is already
                                // on a traced boundary, so the run continues that region.
                                colorCurrent = *currentCoord16;
                                if (colorCurrent == 0)
                                {
                                    // A zero label means a region not seen yet, so it gets the
                                    // next label and its outer contour is traced starting eastward
                                    // (direction 0).
                                    color++;
                                    colorCurrent = color;
                                    Contour currentContour = GetContour(new Int32Point(j, i), 0, colorCurrent, contours);
                                    // Count > minPoints - 1 means Count >= minPoints; with
                                    // minPoints 5, a 5-point contour is kept and a 4-point one
                                    // dropped.
                                    if (currentContour.Points.Count > minPoints - 1)
                                    {
                                        outerContours.Add(currentContour);
                                    }
                                    *currentCoord16 = colorCurrent;
                                }
                            }
                        }
                        else
                        {
                            if (colorCurrent != 0)
                            {
                                // A background pixel still labeled 0 after a run has not been
                                // touched by any trace, so a new hole contour is traced from the
                                // last foreground pixel (j - 1), searching first south-east
                                // (direction 1). Marked pixels are skipped, so each hole is traced
                                // once.
                                if (*currentCoord16 == 0)
                                {
                                    Contour currentMask = GetContour(new Int32Point(j - 1, i), 1, colorCurrent, contours);
                                    if (currentMask.Points.Count > minPoints - 1)
                                    {
                                        innerContours.Add(currentMask);
                                    }
                                }
                                colorCurrent = 0;
                            }
                        }
                        basePixel++;
                        currentCoord16++;
                    }
                }
            }
            else
            {
                byte* basePixel;
                ushort* currentCoord16;
                for (i = 0; i < mask.PixelHeight; i++)
                {
                    basePixel = (byte*)IntPtr.Add(mask.Buffer, i * mask.Stride);
                    currentCoord16 = (ushort*)IntPtr.Add(contours.Buffer, i * contours.Stride);
                    colorCurrent = 0;
                    for (j = 0; j < mask.PixelWidth; j++)
                    {
                        if (*basePixel > byte.MaxValue / 2)
                        {
                            if (colorCurrent != 0)
                            {
                                *currentCoord16 = colorCurrent;
                            }
                            else
                            {
                                colorCurrent = *currentCoord16;
                                if (colorCurrent == 0)
                                {
                                    color++;
                                    colorCurrent = color;
                                    Contour currentContour = GetContour(new Int32Point(j, i), 0, colorCurrent, contours);
                                    if (currentContour.Points.Count > minPoints - 1)
                                    {
                                        outerContours.Add(currentContour);
                                    }
                                    *currentCoord16 = colorCurrent;
                                }
                            }
                        }
                        else
                        {
                            if (colorCurrent != 0)
                            {
                                if (*currentCoord16 == 0)
                                {
                                    Contour currentMask = GetContour(new Int32Point(j - 1, i), 1, colorCurrent, contours);
                                    if (currentMask.Points.Count > minPoints - 1)
                                    {
                                        innerContours.Add(currentMask);
                                    }
                                }
                                colorCurrent = 0;
                            }
                        }
                        basePixel++;
                        currentCoord16++;
                    }
                }
            }
        }
    }
}
