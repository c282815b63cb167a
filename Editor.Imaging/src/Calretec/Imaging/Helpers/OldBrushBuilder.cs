/*
 * Turns a pointer path into evenly spaced brush dab positions and renders a round, feathered Gray8
 * brush image. Begin seeds two envelopes that map cumulative path distance to x and y. Append
 * extends them and emits a dab each time the travelled distance passes another BrushSize *
 * Spacing. BrushImage builds the bitmap lazily, and size, feather and opacity changes discard the
 * cached image.
 */
using Calretec.Core;
using Calretec.Imaging.BitmapSources;
using System.Windows;
using System.Windows.Media;

namespace Calretec.Imaging.Helpers;

public class OldBrushBuilder : DisposableObject
{
	private Envelope envelopeX;

	private Envelope envelopeY;

	private Point prev;

	private double leftOver;

	private int countPushed;

	/// <summary>
	/// Static, so every instance shares one brush size; setting it clears only the image of the
	/// instance it was set on.
	/// </summary>
	private static int brushSize = 30;

	private IppMemoryBitmap bitmap;

	private double spacing;

	private double feather = 1.0;

	private double opacity = 1.0;

	private double flow = 1.0;

	private EnvelopeShape shape = EnvelopeShape.Linear;

	protected override void DisposeManagedResources()
	{
		if (bitmap != null)
		{
			bitmap.Dispose();
			bitmap = null;
		}
	}

	public double Spacing
	{
		get
		{
			return spacing;
		}
		set
		{
			spacing = value;
		}
	}

	public int BrushSize
	{
		get
		{
			return brushSize;
		}
		set
		{
			if (brushSize != value)
			{
				brushSize = value;
				ClearBrushImage();
			}
		}
	}

	public double Feather
	{
		get
		{
			return feather;
		}
		set
		{
			if (feather != value)
			{
				feather = value;
				ClearBrushImage();
			}
		}
	}

	public double Opacity
	{
		get
		{
			return opacity;
		}
		set
		{
			if (opacity != value)
			{
				opacity = value;
				ClearBrushImage();
			}
		}
	}

	/// <summary>
	/// Flow does not clear the brush image because it is not baked into the brush pixels.
	/// </summary>
	public double Flow
	{
		get
		{
			return flow;
		}
		set
		{
			if (flow != value)
			{
				flow = value;
			}
		}
	}

	public OldBrushBuilder()
	{
		Spacing = 0.25;
	}

	public void Begin(Point startPoint)
	{
		envelopeX = new Envelope();
		envelopeY = new Envelope();
		envelopeX.AddKeyFrame(new EnvelopeKey(startPoint.X, 0.0, shape));
		envelopeY.AddKeyFrame(new EnvelopeKey(startPoint.Y, 0.0, shape));
		prev = startPoint;
		countPushed = 0;
		leftOver = 0.0;
	}

	/// <summary>
	/// Begin must run first. With BrushSize 30 and Spacing 0.25 the step is 7.5, so moving 20 units
	/// emits dabs at distances 7.5 and 15 and carries 5 over. A further 10 units then emits dabs at
	/// 22.5 and 30.
	/// </summary>
	public List<Point> Append(Point point)
	{
		List<Point> dabs = new List<Point>();
		double step = BrushSize * Spacing;
		double distance = point.Distance(prev);
		envelopeX.AddKeyFrame(new EnvelopeKey(point.X, envelopeX.EndTime + distance, shape));
		envelopeY.AddKeyFrame(new EnvelopeKey(point.Y, envelopeY.EndTime + distance, shape));
		leftOver += distance;
		while (leftOver >= step)
		{
			countPushed++;
			leftOver -= step;
			dabs.Add(new Point(envelopeX.Evaluate(countPushed * step), envelopeY.Evaluate(countPushed * step)));
		}
		prev = point;
		return dabs;
	}

	public IppMemoryBitmap BrushImage
	{
		get
		{
			EnsureBrushImage();
			return bitmap;
		}
	}

	private void ClearBrushImage()
	{
		if (bitmap != null)
		{
			bitmap = null;
		}
	}

	/// <summary>
	/// With BrushSize 30 and Feather 1 this is ceil(30 * 2 + 1) = 61 pixels.
	/// </summary>
	public int ActualBrushSize => (int)Math.Ceiling(BrushSize * (1.0 + Feather) + 1.0);

	public unsafe void EnsureBrushImage()
	{
		if (bitmap != null)
		{
			return;
		}
		bitmap = new IppMemoryBitmap(ActualBrushSize, ActualBrushSize, PixelFormats.Gray8);
		Point center = new Point(bitmap.PixelWidth * 0.5, bitmap.PixelHeight * 0.5);
		double radius = BrushSize * 0.5;
		// The smoothstep band spans radius plus and minus radius * Feather + 0.5. For BrushSize 30
		// and Feather 1 that is -0.5 to 30.5 around a center at 30.5. Coverage is scaled by
		// Opacity and rounded to a byte.
		double innerRadius = radius - (radius * Feather + 0.5);
		double outerRadius = radius + (radius * Feather + 0.5);
		int stride = bitmap.Stride;
		for (int i = 0; i < bitmap.PixelHeight; i++)
		{
			byte* pixel = (byte*)IntPtr.Add(bitmap.Buffer, i * stride);
			for (int j = 0; j < bitmap.PixelWidth; j++)
			{
				double coverage = (1.0 - MathHelper.Smoothstep(center.Distance(new Point(j, i)), innerRadius, outerRadius)) * Opacity;
				*pixel++ = (byte)Math.Min(255.0, coverage * 255.0 + 0.5);
			}
		}
	}
}
