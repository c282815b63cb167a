/*
 * Describes one mask shape as a path of points. The point constructor starts the path with a
 * single point and a radius, and LineTo appends further points. Radius, Feather, IsClosed and
 * IsFilled describe how the shape is drawn, and each property raises change notifications through
 * the base class.
 */
using System;
using System.Windows;

namespace Calretec.Engine.Models
{
	public class GeometryFilterInfo : AdjustmentsLayerInfo
	{
		//Private Members Region Start
		private double _feather = 0.5;

		private Point[] _points;

		private double _radius;

		private bool _isClosed;

		private bool isFilled = true;

		//Private Members Region End

		public GeometryFilterInfo()
		{
		}
		/// <summary>
		/// Only this constructor creates the points array. LineTo and LastPoint index into it, so
		/// they need at least one point.
		/// </summary>
		public GeometryFilterInfo(Point startPoint, double radius)
		{
			this._points = new Point[] { startPoint };
			this._radius = radius;
		}

		public void LineTo(Point point)
		{
		    // A point IsClose to the last one is skipped, so repeated input doesn't add
		    // near-duplicates.
		    if (point.IsClose(LastPoint))
		    {
		        return;
		    }
            // Builds a new array one element longer and assigns it through Points, so the setter
            // raises the change rather than the existing array being edited in place.
            var arr = new Point[this._points.Length + 1];
            Array.Copy(this._points, arr, this._points.Length);
            arr[arr.Length - 1] = point;
			this.Points = arr;
		}

		public Point LastPoint
		{
			get
			{
				return this._points[this._points.Length - 1];
			}
		}

		public Point[] Points
		{
			get
			{
				return this._points;
			}
			set
			{
				base.SetAndRaisePropertyChanged<Point[]>(ref this._points, value, "Points");
			}
		}

		public double Radius
		{
			get
			{
				return this._radius;
			}
			set
			{
				base.SetAndRaisePropertyChanged<double>(ref this._radius, value, "Radius");
			}
		}

		public double Feather
		{
			get
			{
				return this._feather;
			}
			set
			{
				base.SetAndRaisePropertyChanged<double>(ref this._feather, value, "Feather");
			}
		}

		public bool IsClosed
		{
			get
			{
				return this._isClosed;
			}
			set
			{
				base.SetAndRaisePropertyChanged<bool>(ref this._isClosed, value, "IsClosed");
			}
		}

		public bool IsFilled
		{
			get
			{
				return this.isFilled;
			}
			set
			{
				base.SetAndRaisePropertyChanged<bool>(ref this.isFilled, value, "IsFilled");
			}
		}
	}
}
