/*
 * Describes one circular region by center, radius, rotation angle, feather width, inversion flag
 * and a stored darken amount. Evaluate gives a falloff weight for a point, and Bounds gives the
 * integer square around the circle that RedEyeCorrectedBitmap uses to select and clip regions.
 */
using System;
using System.Windows;

namespace Calretec.Imaging.BitmapSources;

public class RedEyeCorrectionModel
{
	private double _feather = 0.5;

	private Point _center;

	private double _radius;

	private double _darken;

	private double _angle;

	private bool _invertMask;

	public double Darken
	{
		get
		{
			return _darken;
		}
		set
		{
			_darken = value;
		}
	}

	public Point Center
	{
		get
		{
			return _center;
		}
		set
		{
			_center = value;
		}
	}

	public double Radius
	{
		get
		{
			return _radius;
		}
		set
		{
			_radius = value;
		}
	}

	public double Angle
	{
		get
		{
			return _angle;
		}
		set
		{
			_angle = value;
		}
	}

	public bool InvertMask
	{
		get
		{
			return _invertMask;
		}
		set
		{
			_invertMask = value;
		}
	}

	public double Feather
	{
		get
		{
			return _feather;
		}
		set
		{
			_feather = value;
		}
	}

	public RedEyeCorrectionModel(Point center, double radius)
	{
		_center = center;
		_radius = radius;
	}

	public double Evaluate(Point point)
	{
		// The offset is rotated by −angle and scaled by the radius. The result is 1 within 1 −
		// feather, 0 at distance 1 or beyond, and linear in between; for feather 0.5, a distance
		// of 0.75 gives 0.5. InvertMask flips the result.
		Vector offset = (point - _center).Rotated(-_angle);
		double x = offset.X / Radius;
		double y = offset.Y / Radius;
		double distance = Math.Sqrt(x * x + y * y);
		double inner = 1.0 - _feather;
		double value = distance <= inner ? 1.0 : distance >= 1.0 ? 0.0 : 1.0 - (distance - inner) / _feather;
		if (!_invertMask)
		{
			return value;
		}
		return 1.0 - value;
	}

	public Int32Rect Bounds
	{
		get
		{
			return new Rect(Center.X - Radius, Center.Y - Radius, Radius * 2.0, Radius * 2.0).AsInt32RectRoundOut();
		}
	}
}
