/*
 * Presents a wrapped BitmapSource turned by a quarter, half or three-quarter turn, or flipped,
 * with pixels computed whenever a region is requested. CopyPixelsCore takes a rectangle in output
 * coordinates and maps it back to the matching rectangle of Source. It copies that region, then
 * transposes and/or mirrors it with IPP routines chosen by channel count and bytes per channel.
 * PixelWidth and PixelHeight swap the source dimensions for quarter turns, so callers size the
 * output to match.
 */
using System.Numerics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

/// <summary>
/// rotate is in degrees and may be any integer, negative or above 360; it is normalized only when
/// pixels are copied.
/// </summary>
public class RotateFlipBitmap(BitmapSource source, int rotate, bool flipX, bool flipY) : ChainedBitmap(source)
{
	int _rotate = rotate;
	bool _flipX = flipX;
	bool _flipY = flipY;

	protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
	{
		// % keeps the sign of _rotate, so -90 stays -90 and is lifted to 270, while 450 gives 90;
		// r ends up in 0..359.
		int r = _rotate % 360;
		if (r < 0)
		{
			r += 360;
		}

		var t = new RotateTransform(r);

		switch (r)
		{
		case 90:
			{
				// Clockwise quarter-turn: output column x comes from source row PixelHeight-1-x
				// and output row y from source column y. Example: source 400 wide and 300 high,
				// request X=10, Y=20, width 50, height 30 gives source X=20, Y=300-60=240, width
				// 30, height 50.
				var s = new Int32Rect(sourceRect.Y, Source.PixelHeight - sourceRect.Right(), sourceRect.Height, sourceRect.Width);
				// Holds a copy of the mapped source region for the transpose to read; using frees
				// it when the case returns.
				using var image = new IppImage(Source, s, 0);
				// Size of the transposed result in buffer, equal to the requested width and
				// height; image.Bounds keeps the untransposed source size.
				var currRect = new Int32Rect(0, 0, image.Height, image.Width);
				var channelCount = IPP.GetChannelCount(image.Format);
				var bytesPerChannel = IPP.GetBytesPerChannel(image.Format);

				// Channel counts other than 1 and 3 fall to the four-channel routines, and channel
				// widths other than 1 or 2 bytes fall to the 32-bit float ones, here and in every
				// later switch.
				switch (channelCount)
				{
				case 1:
					if (bytesPerChannel == 1)
					{
						// The transpose writes straight into the caller's buffer with the caller's
						// stride. The in-place mirror about the vertical axis then reverses the
						// column order, and transpose followed by that reversal is the clockwise
						// turn.
						IPP.Transpose_8u_C1R(image.Buffer, image.Stride, buffer, stride, image.Bounds);
						IPP.Mirror_8u_C1IR(buffer, stride, currRect, IppiAxis.ippAxsVertical);
					}
					else if (bytesPerChannel == 2)
					{
						IPP.Transpose_16u_C1R(image.Buffer, image.Stride, buffer, stride, image.Bounds);
						IPP.Mirror_16u_C1IR(buffer, stride, currRect, IppiAxis.ippAxsVertical);
					}
					else
					{
						IPP.Transpose_32f_C1R(image.Buffer, image.Stride, buffer, stride, image.Bounds);
						IPP.Mirror_32f_C1IR(buffer, stride, currRect, IppiAxis.ippAxsVertical);
					}
					break;

				case 3:
					if (bytesPerChannel == 1)
					{
						IPP.Transpose_8u_C3R(image.Buffer, image.Stride, buffer, stride, image.Bounds);
						IPP.Mirror_8u_C3IR(buffer, stride, currRect, IppiAxis.ippAxsVertical);
					}
					else if (bytesPerChannel == 2)
					{
						IPP.Transpose_16u_C3R(image.Buffer, image.Stride, buffer, stride, image.Bounds);
						IPP.Mirror_16u_C3IR(buffer, stride, currRect, IppiAxis.ippAxsVertical);
					}
					else
					{
						IPP.Transpose_32f_C3R(image.Buffer, image.Stride, buffer, stride, image.Bounds);
						IPP.Mirror_32f_C3IR(buffer, stride, currRect, IppiAxis.ippAxsVertical);
					}
					break;

				default:
					if (bytesPerChannel == 1)
					{
						IPP.Transpose_8u_C4R(image.Buffer, image.Stride, buffer, stride, image.Bounds);
						IPP.Mirror_8u_C4IR(buffer, stride, currRect, IppiAxis.ippAxsVertical);
					}
					else if (bytesPerChannel == 2)
					{
						IPP.Transpose_16u_C4R(image.Buffer, image.Stride, buffer, stride, image.Bounds);
						IPP.Mirror_16u_C4IR(buffer, stride, currRect, IppiAxis.ippAxsVertical);
					}
					else
					{
						IPP.Transpose_32f_C4R(image.Buffer, image.Stride, buffer, stride, image.Bounds);
						IPP.Mirror_32f_C4IR(buffer, stride, currRect, IppiAxis.ippAxsVertical);
					}
					break;
				}
				return;
			}

		case 180:
			{
				// Both origins are reflected. Example: source 400 by 300, request X=10, Y=20, 50
				// by 30 gives X=400-60=340, Y=300-50=250, with the same size.
				var s = new Int32Rect(Source.PixelWidth - sourceRect.Right(), Source.PixelHeight - sourceRect.Bottom(), sourceRect.Width, sourceRect.Height);
				var currRect = new Int32Rect(0, 0, s.Width, s.Height);
				// No transpose is needed, so the region goes straight into buffer and is mirrored
				// in place about both axes, without a temporary IppImage.
				Source.CopyPixels(s, buffer, bufferSize, stride);
				var channelCount = Format.ChannelCount();
				var bytesPerChannel = Format.BytesPerChannel();

				switch (channelCount)
				{
				case 1:
					if (bytesPerChannel == 1)
					{
						IPP.Mirror_8u_C1IR(buffer, stride, currRect, IppiAxis.ippAxsBoth);
					}
					else if (bytesPerChannel == 2)
					{
						IPP.Mirror_16u_C1IR(buffer, stride, currRect, IppiAxis.ippAxsBoth);
					}
					else
					{
						IPP.Mirror_32f_C1IR(buffer, stride, currRect, IppiAxis.ippAxsBoth);
					}
					break;

				case 3:
					if (bytesPerChannel == 1)
					{
						IPP.Mirror_8u_C3IR(buffer, stride, currRect, IppiAxis.ippAxsBoth);
					}
					else if (bytesPerChannel == 2)
					{
						IPP.Mirror_16u_C3IR(buffer, stride, currRect, IppiAxis.ippAxsBoth);
					}
					else
					{
						IPP.Mirror_32f_C3IR(buffer, stride, currRect, IppiAxis.ippAxsBoth);
					}
					break;

				default:
					if (bytesPerChannel == 1)
					{
						IPP.Mirror_8u_C4IR(buffer, stride, currRect, IppiAxis.ippAxsBoth);
					}
					else if (bytesPerChannel == 2)
					{
						IPP.Mirror_16u_C4IR(buffer, stride, currRect, IppiAxis.ippAxsBoth);
					}
					else
					{
						IPP.Mirror_32f_C4IR(buffer, stride, currRect, IppiAxis.ippAxsBoth);
					}
					break;
				}
				return;
			}

		case 270:
			{
				// Counterclockwise quarter-turn: output column x comes from source row x, and
				// output row y from source column PixelWidth-1-y. Example: source 400 by 300,
				// request X=10, Y=20, 50 by 30 gives X=400-50=350, Y=10, width 30, height 50.
				var s = new Int32Rect(Source.PixelWidth - sourceRect.Bottom(), sourceRect.X, sourceRect.Height, sourceRect.Width);
				using var image = new IppImage(Source, s, 0);
				var currRect = new Int32Rect(0, 0, image.Height, image.Width);
				var channelCount = IPP.GetChannelCount(image.Format);
				var bytesPerChannel = IPP.GetBytesPerChannel(image.Format);

				switch (channelCount)
				{
				case 1:
					if (bytesPerChannel == 1)
					{
						// Transpose followed by reversing the row order about the horizontal axis
						// yields the counterclockwise turn.
						IPP.Transpose_8u_C1R(image.Buffer, image.Stride, buffer, stride, image.Bounds);
						IPP.Mirror_8u_C1IR(buffer, stride, currRect, IppiAxis.ippAxsHorizontal);
					}
					else if (bytesPerChannel == 2)
					{
						IPP.Transpose_16u_C1R(image.Buffer, image.Stride, buffer, stride, image.Bounds);
						IPP.Mirror_16u_C1IR(buffer, stride, currRect, IppiAxis.ippAxsHorizontal);
					}
					else
					{
						IPP.Transpose_32f_C1R(image.Buffer, image.Stride, buffer, stride, image.Bounds);
						IPP.Mirror_32f_C1IR(buffer, stride, currRect, IppiAxis.ippAxsHorizontal);
					}
					break;

				case 3:
					if (bytesPerChannel == 1)
					{
						IPP.Transpose_8u_C3R(image.Buffer, image.Stride, buffer, stride, image.Bounds);
						IPP.Mirror_8u_C3IR(buffer, stride, currRect, IppiAxis.ippAxsHorizontal);
					}
					else if (bytesPerChannel == 2)
					{
						IPP.Transpose_16u_C3R(image.Buffer, image.Stride, buffer, stride, image.Bounds);
						IPP.Mirror_16u_C3IR(buffer, stride, currRect, IppiAxis.ippAxsHorizontal);
					}
					else
					{
						IPP.Transpose_32f_C3R(image.Buffer, image.Stride, buffer, stride, image.Bounds);
						IPP.Mirror_32f_C3IR(buffer, stride, currRect, IppiAxis.ippAxsHorizontal);
					}
					break;

				default:
					if (bytesPerChannel == 1)
					{
						IPP.Transpose_8u_C4R(image.Buffer, image.Stride, buffer, stride, image.Bounds);
						IPP.Mirror_8u_C4IR(buffer, stride, currRect, IppiAxis.ippAxsHorizontal);
					}
					else if (bytesPerChannel == 2)
					{
						IPP.Transpose_16u_C4R(image.Buffer, image.Stride, buffer, stride, image.Bounds);
						IPP.Mirror_16u_C4IR(buffer, stride, currRect, IppiAxis.ippAxsHorizontal);
					}
					else
					{
						IPP.Transpose_32f_C4R(image.Buffer, image.Stride, buffer, stride, image.Bounds);
						IPP.Mirror_32f_C4IR(buffer, stride, currRect, IppiAxis.ippAxsHorizontal);
					}
					break;
				}
				return;
			}

		// Reached for 0 and every angle other than 90, 180 and 270, none of which rotate the
		// pixels; only this branch applies the flip flags.
		default:
			if (_flipX || _flipY)
			{
				// Each origin is reflected only when the mirror below reverses that direction:
				// flipX mirrors about the horizontal axis (rows), flipY about the vertical axis (columns).
				var s = new Int32Rect(_flipY ? Source.PixelWidth - sourceRect.Right() : sourceRect.X, _flipX ? Source.PixelHeight - sourceRect.Bottom() : sourceRect.Y, sourceRect.Width, sourceRect.Height);
				var currRect = new Int32Rect(0, 0, s.Width, s.Height);
				Source.CopyPixels(s, buffer, bufferSize, stride);
				var bytesPerChannel = Format.BytesPerChannel();
				// Both flips keep ippAxsBoth, which gives the same pixels as the 180 case; a
				// single flip narrows the axis.
				var axis = IppiAxis.ippAxsBoth;
				if (_flipX && !_flipY)
				{
					axis = IppiAxis.ippAxsHorizontal;
				}
				if (!_flipX && _flipY)
				{
					axis = IppiAxis.ippAxsVertical;
				}

				switch (Format.ChannelCount())
				{
				case 1:
					if (bytesPerChannel == 1)
					{
						IPP.Mirror_8u_C1IR(buffer, stride, currRect, axis);
					}
					else if (bytesPerChannel == 2)
					{
						IPP.Mirror_16u_C1IR(buffer, stride, currRect, axis);
					}
					else
					{
						IPP.Mirror_32f_C1IR(buffer, stride, currRect, axis);
					}
					break;

				case 3:
					if (bytesPerChannel == 1)
					{
						IPP.Mirror_8u_C3IR(buffer, stride, currRect, axis);
					}
					else if (bytesPerChannel == 2)
					{
						IPP.Mirror_16u_C3IR(buffer, stride, currRect, axis);
					}
					else
					{
						IPP.Mirror_32f_C3IR(buffer, stride, currRect, axis);
					}
					break;

				default:
					if (bytesPerChannel == 1)
					{
						IPP.Mirror_8u_C4IR(buffer, stride, currRect, axis);
					}
					else if (bytesPerChannel == 2)
					{
						IPP.Mirror_16u_C4IR(buffer, stride, currRect, axis);
					}
					else
					{
						IPP.Mirror_32f_C4IR(buffer, stride, currRect, axis);
					}
					break;
				}
				return;
			}
			break;
		}
		// Only reached from the default branch with neither flip set, since every other path
		// returns earlier.
		base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
	}
	/// <summary>
	/// An odd number of quarter turns swaps the source dimensions. % keeps the sign, so -90 gives
	/// -90 and swaps, while 180 and -180 do not.
	/// </summary>
	public override int PixelWidth => (_rotate % 180 == 0) ? base.PixelWidth : base.PixelHeight;
	public override int PixelHeight => (_rotate % 180 == 0) ? base.PixelHeight : base.PixelWidth;
#region Freezable

	/// <summary>
	/// Shadows inherited <see cref="Freezable.Clone"/>.
	/// </summary>
	/// <returns>The modifiable clone of current instance.</returns>
	public new RotateFlipBitmap Clone()
	{
		return (RotateFlipBitmap)base.Clone();
	}

	/// <summary>
	/// Shadows inherited <see cref="Freezable.CloneCurrentValue"/>.
	/// </summary>
	/// <returns>The modifiable clone of current instance.</returns>
	public new RotateFlipBitmap CloneCurrentValue()
	{
		return (RotateFlipBitmap)base.CloneCurrentValue();
	}

	/// <summary>
	/// Makes this instance a clone of the specified <see cref="RotateFlipBitmap"/> object.
	/// </summary>
	/// <param name="sourceBitmap">The <see cref="CustomBitmap"/> object to clone.</param>
	protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
	{
		base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
	}

	#endregion
}
