/*
 * Produces the pixels of a wrapped BitmapSource under a rotation in degrees combined with two flip
 * flags, computed per requested region. CopyPixelsCore normalizes the angle and picks a branch for
 * the angle and flag combination. That branch maps the requested rectangle back to a region of
 * Source and fills the caller's buffer by mirroring or transposing it, sometimes followed by an
 * in-place mirror. The private Mirror and Transpose helpers choose the IPP routine from this
 * bitmap's Format. They return ippStsErr when the channel count or channel width has no matching
 * routine.
 */
using System.Numerics;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class RotateFlipBitmapOld(BitmapSource source, int rotate, bool flipX, bool flipY) : ChainedBitmap(source)
{
	int _rotate = rotate;
	bool _flipX = flipX;
	bool _flipY = flipY;

	/// <summary>
	/// An odd number of quarter turns swaps the source dimensions; -90 % 180 is -90, so negative
	/// quarter turns swap too.
	/// </summary>
	public override int PixelHeight => (_rotate % 180 == 0) ? base.PixelHeight : base.PixelWidth;
	public override int PixelWidth => (_rotate % 180 == 0) ? base.PixelWidth : base.PixelHeight;

	/// <summary>
	/// Each branch pairs a source rectangle with pixel operations so that the result lands on
	/// sourceRect, which is in output coordinates. Normalized angles other than 0, 90, 180 and 270
	/// are copied unchanged.
	/// </summary>
	protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
	{
		// % keeps the sign, so -90 becomes 270 after the correction below and 450 becomes 90.
		var r = _rotate % 360;
		if (r < 0)
		{
			r += 360;
		}

		// Temporary copy of the source region for the out-of-place operations. It stays null where
		// pixels go straight into buffer, and is released at the end.
		IppImage? image = null;

		if (r == 0)
		{
			// In this class flipX alone reverses column order, with the origin reflected in X, and
			// flipY alone reverses row order, with the origin reflected in Y.
			if (_flipX)
			{
				if (!_flipY)
				{
					// 反转
					var s = new Int32Rect(Source.PixelWidth - sourceRect.Right(), sourceRect.Y, sourceRect.Width, sourceRect.Height);
					image = new IppImage(Source, s, 0);
					// The out-of-place mirror reads image and writes buffer directly, so no
					// separate copy into buffer is needed. Example: source 400 wide, request X=10
					// width 50 reads from source column 400-60=340.
					Mirror(image.Buffer, image.Stride, buffer, stride, image.Size, IppiAxis.ippAxsVertical);
				}
				else
				{
					// 对称
					var s = new Int32Rect(Source.PixelWidth - sourceRect.Right(), Source.PixelHeight - sourceRect.Bottom(), 
						sourceRect.Width, sourceRect.Height);
					image = new IppImage(Source, s, 0);
					Mirror(image.Buffer, image.Stride, buffer, stride, image.Size, IppiAxis.ippAxsBoth);
				}
			}
			else
			{
				if (!_flipY)
				{
					// 不变
					base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
				}
				else
				{
					// 水平翻转
					var s = new Int32Rect(sourceRect.X, Source.PixelHeight - sourceRect.Bottom(), sourceRect.Width, sourceRect.Height);
					image = new IppImage(Source, s, 0);
					Mirror(image.Buffer, image.Stride, buffer, stride, image.Size, IppiAxis.ippAxsHorizontal);
				}
			}
		}
		else if (r == 90)
		{
			if (_flipX)
			{
				if (!_flipY)
				{
					// 转置
					var s = new Int32Rect(sourceRect.Y, sourceRect.X, sourceRect.Height, sourceRect.Width);
					image = new IppImage(Source, s, 0);
					Transpose(image.Buffer, image.Stride, buffer, stride, image.Size);
				}
				else
				{
					// 转置 → 水平翻转
					var s = new Int32Rect(Source.PixelWidth - sourceRect.Bottom(), sourceRect.X, sourceRect.Height, sourceRect.Width);
					image = new IppImage(Source, s, 0);
					Transpose(image.Buffer, image.Stride, buffer, stride, image.Size);
					// After the transpose, buffer holds image.Height columns by image.Width rows,
					// so the in-place mirror is given the swapped size.
					Mirror(buffer, stride, new Int32Size(image.Height, image.Width), IppiAxis.ippAxsHorizontal);
				}
			}
			else
			{
				if (!_flipY)
				{
					// 转置 → 垂直翻转
					var s = new Int32Rect(sourceRect.Y, Source.PixelHeight - sourceRect.Right(), sourceRect.Height, sourceRect.Width);
					image = new IppImage(Source, s, 0);
					Transpose(image.Buffer, image.Stride, buffer, stride, image.Size);
					Mirror(buffer, stride, new Int32Size(image.Height, image.Width), IppiAxis.ippAxsVertical);
				}
				else
				{
					// 转置 → 水平垂直翻转
					var s = new Int32Rect(Source.PixelWidth - sourceRect.Bottom(), Source.PixelHeight - sourceRect.Right(), sourceRect.Height, sourceRect.Width);
					image = new IppImage(Source, s, 0);
					Transpose(image.Buffer, image.Stride, buffer, stride, image.Size);
					Mirror(buffer, stride, new Int32Size(image.Height, image.Width), IppiAxis.ippAxsBoth);
				}
			}
		}
		else if (r == 180)
		{
			if (_flipX)
			{
				if (!_flipY)
				{
                }
                else
				{
                }
            }
			else
			{
				if (!_flipY)
				{
					// 水平垂直翻转
					var s = new Int32Rect(Source.PixelWidth - sourceRect.Right(), Source.PixelHeight - sourceRect.Bottom(), sourceRect.Width, sourceRect.Height);
					// With no transpose, the reflected region is copied straight into buffer and
					// mirrored in place about both axes; image stays null.
					Source.CopyPixels(s, buffer, bufferSize, stride);
					Mirror(buffer, stride, s.Size(), IppiAxis.ippAxsBoth);
				}
			}
		}
		else if (r == 270)
		{
			if (_flipX)
			{
				if (!_flipY)
				{
                }
                else
				{
                }
            }
			else
			{
				if (!_flipY)
				{
					// 转置 → 水平翻转
					var s = new Int32Rect(Source.PixelWidth - sourceRect.Bottom(), sourceRect.X, sourceRect.Height, sourceRect.Width);
					image = new IppImage(Source, s, 0);
					Transpose(image.Buffer, image.Stride, buffer, stride, image.Size);
					Mirror(buffer, stride, new Int32Size(image.Height, image.Width), IppiAxis.ippAxsHorizontal);
				}
			}
		}
		else
		{
			base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
		}
		// Releases the temporary copy once buffer is filled; branches that made none leave it
		// null.
		image?.Dispose();
	}

	/// <summary>
	/// In-place mirror over the top-left size pixels of buffer. The routine is chosen by this
	/// bitmap's Format, so buffer must hold pixels in that format.
	/// </summary>
	private IppStatus Mirror(nint buffer, int stride, Int32Size size, IppiAxis axis)
	{
		int channelCount = Format.ChannelCount();
		int bytesPerChannel = Format.BytesPerChannel();
		Int32Rect bounds = new(0, 0, size.Width, size.Height);
		if (channelCount == 1)
		{
			if (bytesPerChannel == 1)
			{
				return IPP.Mirror_8u_C1IR(buffer, stride, bounds, axis);
			}
			else if (bytesPerChannel == 2)
			{
				return IPP.Mirror_16u_C1IR(buffer, stride, bounds, axis);
			}
			else if (bytesPerChannel == 4)
			{
				return IPP.Mirror_32f_C1IR(buffer, stride, bounds, axis);
			}
		}
		else if (channelCount == 3)
		{
			if (bytesPerChannel == 1)
			{
				return IPP.Mirror_8u_C3IR(buffer, stride, bounds, axis);
			}
			else if (bytesPerChannel == 2)
			{
				return IPP.Mirror_16u_C3IR(buffer, stride, bounds, axis);
			}
			else if (bytesPerChannel == 4)
			{
				return IPP.Mirror_32f_C3IR(buffer, stride, bounds, axis);
			}
		}
		else if (channelCount == 4)
		{
			if (bytesPerChannel == 1)
			{
				return IPP.Mirror_8u_C4IR(buffer, stride, bounds, axis);
			}
			else if (bytesPerChannel == 2)
			{
				return IPP.Mirror_16u_C4IR(buffer, stride, bounds, axis);
			}
			else if (bytesPerChannel == 4)
			{
				return IPP.Mirror_32f_C4IR(buffer, stride, bounds, axis);
			}
		}
		// Reached for channel counts other than 1, 3 or 4, or channel widths other than 1, 2 or 4
		// bytes; buffer is then left untouched.
		return IppStatus.ippStsErr;
	}

	/// <summary>
	/// Out-of-place mirror from srcBuffer to dstBuffer. size describes both, since a mirror keeps
	/// dimensions, and the same ippStsErr fallback applies.
	/// </summary>
	private IppStatus Mirror(nint srcBuffer, int srcStride, nint dstBuffer, int dstStride, Int32Size size, IppiAxis axis)
	{
		int channelCount = Format.ChannelCount();
		int bytesPerChannel = Format.BytesPerChannel();
		Int32Rect bounds = new(0, 0, size.Width, size.Height);
		if (channelCount == 1)
		{
			if (bytesPerChannel == 1)
			{
				return IPP.Mirror_8u_C1R(srcBuffer, srcStride, dstBuffer, dstStride, bounds, axis);
			}
			else if (bytesPerChannel == 2)
			{
				return IPP.Mirror_16u_C1R(srcBuffer, srcStride, dstBuffer, dstStride, bounds, axis);
			}
			else if (bytesPerChannel == 4)
			{
				return IPP.Mirror_32f_C1R(srcBuffer, srcStride, dstBuffer, dstStride, bounds, axis);
			}
		}
		else if (channelCount == 3)
		{
			if (bytesPerChannel == 1)
			{
				return IPP.Mirror_8u_C3R(srcBuffer, srcStride, dstBuffer, dstStride, bounds, axis);
			}
			else if (bytesPerChannel == 2)
			{
				return IPP.Mirror_16u_C3R(srcBuffer, srcStride, dstBuffer, dstStride, bounds, axis);
			}
			else if (bytesPerChannel == 4)
			{
				return IPP.Mirror_32f_C3R(srcBuffer, srcStride, dstBuffer, dstStride, bounds, axis);
			}
		}
		else if (channelCount == 4)
		{
			if (bytesPerChannel == 1)
			{
				return IPP.Mirror_8u_C4R(srcBuffer, srcStride, dstBuffer, dstStride, bounds, axis);
			}
			else if (bytesPerChannel == 2)
			{
				return IPP.Mirror_16u_C4R(srcBuffer, srcStride, dstBuffer, dstStride, bounds, axis);
			}
			else if (bytesPerChannel == 4)
			{
				return IPP.Mirror_32f_C4R(srcBuffer, srcStride, dstBuffer, dstStride, bounds, axis);
			}
		}
		return IppStatus.ippStsErr;
	}

	private IppStatus Transpose(nint buffer, int stride, Int32Size size)
	{
		int channelCount = Format.ChannelCount();
		int bytesPerChannel = Format.BytesPerChannel();
		Int32Rect bounds = new(0, 0, size.Width, size.Height);
		if (channelCount == 1)
		{
			if (bytesPerChannel == 1)
			{
				return IPP.Transpose_8u_C1R(buffer, stride, buffer, stride, bounds);
			}
			else if (bytesPerChannel == 2)
			{
				return IPP.Transpose_16u_C1R(buffer, stride, buffer, stride, bounds);
			}
			else if (bytesPerChannel == 4)
			{
				return IPP.Transpose_32f_C1R(buffer, stride, buffer, stride, bounds);
			}
		}
		else if (channelCount == 3)
		{
			if (bytesPerChannel == 1)
			{
				return IPP.Transpose_8u_C3R(buffer, stride, buffer, stride, bounds);
			}
			else if (bytesPerChannel == 2)
			{
				return IPP.Transpose_16u_C3R(buffer, stride, buffer, stride, bounds);
			}
			else if (bytesPerChannel == 4)
			{
				return IPP.Transpose_32f_C3R(buffer, stride, buffer, stride, bounds);
			}
		}
		else if (channelCount == 4)
		{
			if (bytesPerChannel == 1)
			{
				return IPP.Transpose_8u_C4R(buffer, stride, buffer, stride, bounds);
			}
			else if (bytesPerChannel == 2)
			{
				return IPP.Transpose_16u_C4R(buffer, stride, buffer, stride, bounds);
			}
			else if (bytesPerChannel == 4)
			{
				return IPP.Transpose_32f_C4R(buffer, stride, buffer, stride, bounds);
			}
		}
		return IppStatus.ippStsErr;
	}

	/// <summary>
	/// Out-of-place transpose: size is the source region, and dstBuffer receives size.Height
	/// columns by size.Width rows, so dstStride must fit the swapped width.
	/// </summary>
	private IppStatus Transpose(nint srcBuffer, int srcStride, nint dstBuffer, int dstStride, Int32Size size)
	{
		int channelCount = Format.ChannelCount();
		int bytesPerChannel = Format.BytesPerChannel();
		Int32Rect bounds = new(0, 0, size.Width, size.Height);
		if (channelCount == 1)
		{
			if (bytesPerChannel == 1)
			{
				return IPP.Transpose_8u_C1R(srcBuffer, srcStride, dstBuffer, dstStride, bounds);
			}
			else if (bytesPerChannel == 2)
			{
				return IPP.Transpose_16u_C1R(srcBuffer, srcStride, dstBuffer, dstStride, bounds);
			}
			else if (bytesPerChannel == 4)
			{
				return IPP.Transpose_32f_C1R(srcBuffer, srcStride, dstBuffer, dstStride, bounds);
			}
		}
		else if (channelCount == 3)
		{
			if (bytesPerChannel == 1)
			{
				return IPP.Transpose_8u_C3R(srcBuffer, srcStride, dstBuffer, dstStride, bounds);
			}
			else if (bytesPerChannel == 2)
			{
				return IPP.Transpose_16u_C3R(srcBuffer, srcStride, dstBuffer, dstStride, bounds);
			}
			else if (bytesPerChannel == 4)
			{
				return IPP.Transpose_32f_C3R(srcBuffer, srcStride, dstBuffer, dstStride, bounds);
			}
		}
		else if (channelCount == 4)
		{
			if (bytesPerChannel == 1)
			{
				return IPP.Transpose_8u_C4R(srcBuffer, srcStride, dstBuffer, dstStride, bounds);
			}
			else if (bytesPerChannel == 2)
			{
				return IPP.Transpose_16u_C4R(srcBuffer, srcStride, dstBuffer, dstStride, bounds);
			}
			else if (bytesPerChannel == 4)
			{
				return IPP.Transpose_32f_C4R(srcBuffer, srcStride, dstBuffer, dstStride, bounds);
			}
		}
		return IppStatus.ippStsErr;
	}
}
