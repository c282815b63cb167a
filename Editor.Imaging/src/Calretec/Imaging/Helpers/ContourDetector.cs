/*
 * Finds the boundaries of bright regions (values above 127) in an 8-bit, one-byte-per-pixel buffer
 * and turns them into WPF geometry. GetAllContours scans rows and gives each newly met region a
 * 16-bit id in a scratch label image. It traces each new region's outer boundary and each unmarked
 * hole. The tracer labels boundary pixels with the id and marks the dark neighbours it inspects
 * with ushort.MaxValue, so later scan steps don't start the same contour twice. GetGeometry
 * gathers both lists into one PathGeometry.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Calretec.Imaging.Helpers
{
	public class ContourDetector
	{
		private System.Windows.Int32Size m_size;
        private nint m_pixels;
        private int m_stride;
        

		/// <summary>
		/// Keeps the pointer without copying, so the buffer must stay allocated and unchanged while
		/// contours are read.
		/// </summary>
		public ContourDetector(Int32Size size, IntPtr buffer, int stride)
		{
			this.m_size = size;
			this.m_pixels = buffer;
			this.m_stride = stride;
		}
		
		/// <summary>
		/// Eight neighbour offsets in clockwise order, with y pointing down and east first; each
		/// index step of +1 turns 45 degrees clockwise.
		/// </summary>
		private Int32Point[] directions_ = new System.Windows.Int32Point[]{
			new System.Windows.Int32Point(1, 0),
			new System.Windows.Int32Point(1, 1),
			new System.Windows.Int32Point(0, 1),
			new System.Windows.Int32Point(-1, 1),
			new System.Windows.Int32Point(-1, 0),
			new System.Windows.Int32Point(-1, -1),
			new System.Windows.Int32Point(0, -1),
			new System.Windows.Int32Point(1, -1)
		};
        
		private unsafe byte Get8u(int x, int y)
		{
			// Row-major addressing: y rows of stride bytes, plus x bytes.
			return *((byte*)this.m_pixels + y * this.m_stride + x);
		}

		private unsafe void Set16u(IppImage image, int x, int y, ushort value)
		{
			*((short*)image.GetBuffer(x, y)) = (short)value;
		}

		private unsafe ushort Get16u(IppImage image, int x, int y)
		{
			return *((ushort*)image.GetBuffer(x, y));
		}
		
		/// <summary>
		/// Checks up to seven neighbours of curPoint, starting at direction and turning clockwise.
		/// Out-of-range and dark neighbours are skipped, and the dark ones are marked
		/// ushort.MaxValue. At the first bright neighbour, curPoint moves there and that direction
		/// is returned; if none is found, curPoint stays put.
		/// </summary>
		private int ScanContour(ref Int32Point curPoint, int direction, IppImage blobImage)
		{
			for (int count = 0; count < 7; ++count) {
				Int32Point point = curPoint + directions_[direction];
				if (point.X < 0 || point.Y < 0 || point.X >= this.m_size.Width || point.Y >= this.m_size.Height) {
					direction = (direction + 1) % 8;
				} else if (this.Get8u(point.X, point.Y) <= 127) {
					Set16u(blobImage, point.X, point.Y, ushort.MaxValue);
					direction = (direction + 1) % 8;
				} else {
					curPoint = point;
					break;
				}
			}
			return direction;
		}

		private Contour ScanContour(Int32Point startPoint, int direction, ushort id, IppImage blobImage)
		{
			Int32Point curPoint = startPoint;
			// The first move fixes the second boundary point, which the stopping test compares
			// against. An isolated pixel stays at startPoint, so finished is true at once and the
			// contour has no points.
			direction = this.ScanContour(ref curPoint, direction, blobImage);
			
			Contour contour = new Contour(curPoint, direction);
			Int32Point prevPoint = curPoint;
			Int32Point oldStartPoint = curPoint;
			bool finished = startPoint == oldStartPoint;

			while (!finished) {
				Set16u(blobImage, prevPoint.X, prevPoint.Y, id);
				Int32Point nextPoint = prevPoint;
				// Restarts the search two steps counterclockwise from the arrival direction (+6
				// mod 8), so the tracer follows the edge of the region.
				direction = (direction + 6) % 8;
				direction = this.ScanContour(ref nextPoint, direction, blobImage);
				
				// Tracing ends only when the start is left again toward the same second point, not
				// at the first return to the start. This lets a boundary that passes through the
				// start pixel twice be followed completely.
				finished = prevPoint == startPoint && nextPoint == oldStartPoint;
				
				prevPoint = nextPoint;
				if (!finished)
					contour.Add(nextPoint, direction);
			}
			return contour;
		}

		unsafe public void GetAllContours(out System.Collections.Generic.List<Contour> innerContours, out System.Collections.Generic.List<Contour> outerContours, int minPoints = 1)
		{
			ushort id;
			int y;
			ushort* pBlobImage;
			int x;
			
			IppImage blobImage = new IppImage(m_size.Width, m_size.Height, IppFormat.ippFormat_16u_C1, new System.Windows.Int32Thickness(), true);

			innerContours = new System.Collections.Generic.List<Contour>();
			outerContours = new System.Collections.Generic.List<Contour>();

			ushort lastId = 0;

			for (y = 0; y < m_size.Height; y++)
			{
				// obtain current line pointers
				byte* cur = (byte*)this.m_pixels + y * this.m_stride;
				pBlobImage = (ushort*)blobImage.GetBuffer(0, y);

				id = 0; // assume that there is no mark

				for (x = 0; x < this.m_size.Width; x++)
				{
					// A bright pixel inside a run copies the run's id. A dark pixel that ends a
					// labelled run and still holds 0 in the label image has not been touched by
					// any trace, so it lies on an unseen hole; the inner trace then starts from
					// the last bright pixel (x − 1), facing south-east.
					if (*cur > 127)
					{
						// there is luma
						if (id != 0)
						{
							// there is mark
							// assign already found value
							*pBlobImage = id;
						}
						else
						{
							// there is no mark
							// check whether we have value already
							id = *pBlobImage;

							// An unlabelled bright pixel with no run in progress is the first
							// pixel met of a new region in top-to-bottom, left-to-right order, so
							// its outer trace starts facing east (direction 0).
							if (id == 0)
							{
								// no, we need new one
								++lastId;
								id = lastId;

								Contour outerContour = this.ScanContour(new System.Windows.Int32Point(x, y), 0, id, blobImage);

								// Keeps contours with at least minPoints points; at 1,
								// single-pixel regions, whose contours are empty, are dropped.
								if (outerContour.Points.Count > minPoints - 1) {
									outerContours.Add(outerContour);
								}
								
								// save the found value
								*pBlobImage = id;
							}
						}
					}
					else
					{
						// no luma
						if (id != 0)
						{
							// there is mark
							if (*pBlobImage == 0)
							{
								// there is no mark in blobImage
								// recognize inner contour
								Contour innerContour = this.ScanContour(new System.Windows.Int32Point(x - 1, y), 1, id, blobImage);
								if (innerContour.Points.Count > minPoints - 1)
									innerContours.Add(innerContour);
							}

							// clear the flag
							id = 0;
						}
					}
					cur++;
					pBlobImage++;
				}
			}

			// The label image is scratch only and is freed before returning.
			blobImage.Dispose();
		}

		public System.Windows.Media.Geometry GetGeometry(bool normalize = false)
		{
			System.Collections.Generic.List<Contour> outerContours, innerContours;

			// Outer and inner figures go into one PathGeometry, whose default FillRule is EvenOdd,
			// so an inner contour inside an outer one renders as a hole.
			GetAllContours(out innerContours, out outerContours, 1);
			System.Windows.Media.PathGeometry pathGeometry = new System.Windows.Media.PathGeometry();

			foreach (Contour contour in outerContours)
			{
				pathGeometry.Figures.Add(new System.Windows.Media.PathFigure() {
					StartPoint = contour.StartPoint,
					Segments = { new System.Windows.Media.PolyLineSegment(contour.Points, true) },
					IsClosed = true
				});
			}

			foreach (Contour contour in innerContours)
			{
				pathGeometry.Figures.Add(new System.Windows.Media.PathFigure()
				{
					StartPoint = contour.StartPoint,
					Segments = { new System.Windows.Media.PolyLineSegment(contour.Points, true) },
					IsClosed = true
				});
			}
			System.Windows.Media.TransformGroup tfGroup = new System.Windows.Media.TransformGroup();

			// Without normalize the transform group is empty. With it, coordinates are divided by
			// width − 1 and height − 1, so in a 101-pixel-wide image x 100 maps to 1.
			if (normalize)
				tfGroup.Children.Add(new System.Windows.Media.ScaleTransform(1.0 / (this.m_size.Width - 1), 1.0 / (this.m_size.Height - 1)));
			return pathGeometry.TransformGeometry(tfGroup);
		}

	}
}
