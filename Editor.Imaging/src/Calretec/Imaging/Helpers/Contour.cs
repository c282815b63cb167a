/*
 * Holds one traced boundary as a start point plus a list of corner points. Consecutive steps in
 * the same direction are merged, so a straight run of pixels is stored as a single point.
 */
using System.Collections.Generic;
using System.Windows;

namespace Calretec.Imaging.Helpers
{
    public class Contour
    {
    	private System.Collections.Generic.List<System.Windows.Point> m_points = new System.Collections.Generic.List<System.Windows.Point>();
		private System.Windows.Point m_contourStartPoint;
		
		private System.Windows.Int32Point[] directions_ = new System.Windows.Int32Point[]{
			new System.Windows.Int32Point(1, 0),
			new System.Windows.Int32Point(1, 1),
			new System.Windows.Int32Point(0, 1),
			new System.Windows.Int32Point(-1, 1),
			new System.Windows.Int32Point(-1, 0),
			new System.Windows.Int32Point(-1, -1),
			new System.Windows.Int32Point(0, -1),
			new System.Windows.Int32Point(1, -1)
		};
    	private Int32Point m_startPoint;
    	private int m_lastDirection;

		public Contour(Int32Point startPoint, int direction)
		{
			this.m_startPoint = startPoint;
			this.m_contourStartPoint = new System.Windows.Point(startPoint.X, startPoint.Y);
			this.m_lastDirection = direction;
		}

		public void Add(Int32Point point, int direction)
		{
			// A point is appended only when the direction changes; otherwise it replaces the last
			// point. Adding (1,0), (2,0), (3,0) with direction 0 and then (3,1) with direction 2
			// leaves [(3,0), (3,1)]. The first Add always appends, whatever direction the
			// constructor was given.
			if (this.m_points.Count == 0 || direction != this.m_lastDirection)
			{
				this.m_points.Add(new System.Windows.Point(point.X, point.Y));
				this.m_lastDirection = direction;
			}
			else this.m_points[this.m_points.Count - 1] = (new System.Windows.Point(point.X, point.Y));
		}

		public System.Windows.Point StartPoint
		{
			get { return this.m_contourStartPoint; }
		}

		/// <summary>
		/// Returns the stored list itself, so changes through it alter the contour.
		/// </summary>
		public System.Collections.Generic.IList<System.Windows.Point> Points
		{
			get { return this.m_points; }
		}
	}
}
