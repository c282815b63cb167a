/*
 * Returns a copy of a source bitmap in which pixels inside the given eye regions are pulled toward
 * gray by a per-pixel color mask. CopyPixelsCore first lets the chained base fill the caller's
 * buffer. Then, for each eye whose Bounds meet the requested rectangle, it reads that region plus
 * a border as three-channel floats and builds a one-channel mask with the algorithm chosen by
 * _algo. It may then median-filter and morphologically close that mask before writing the result
 * over the buffer's four-float pixels. Settings are fixed at construction and carried into clones
 * by CopyCore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class RedEyeCorrectedBitmap : ChainedBitmap
{
	/// <summary>
	/// Filled by ToArray in the constructor, so the given sequence is enumerated only once, there.
	/// </summary>
	private RedEyeCorrectionModel[] _eyes;

	private int _medianRadius;

	private int _closeRadius;

	private RedEyeAlgo _algo;

	/// <summary>
	/// Depending on the algorithm, this is added to the red weight, subtracted from the score, or
	/// both.
	/// </summary>
	private float _threshold;

	private bool _showRedness;

	/// <summary>
	/// These two limits drive the purple-fringing tests, and when positive they also divide the
	/// differences in PurpleBrown2 and PurpleBrown3.
	/// </summary>
	private float _r_b_thresh;

	private float _b_g_thresh;

	private float _red_thresh;

	protected RedEyeCorrectedBitmap()
	{
	}

	public RedEyeCorrectedBitmap(BitmapSource source, IEnumerable<RedEyeCorrectionModel> eyes, int medianRadius = 0, int closeRadius = 0, double threshold = 0.0, RedEyeAlgo algo = RedEyeAlgo.Redness, bool showRedness = false, double r_b_thresh = 0.0980392172932625, double b_g_thresh = 0.0980392172932625, double red_thresh = 0.0)
		: base(source)
	{
		_threshold = (float)threshold;
		_eyes = eyes.ToArray();
		_medianRadius = medianRadius;
		_closeRadius = closeRadius;
		_algo = algo;
		_showRedness = showRedness;
		_r_b_thresh = (float)r_b_thresh;
		_b_g_thresh = (float)b_g_thresh;
		_red_thresh = (float)red_thresh;
	}

	protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
	{
		// The base call must run first, because the blend below reads these pixels back and
		// everything outside the eye regions stays as the base wrote it.
		base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
		// The dot product gives (1 + threshold)·X − Y − Z. For X = 0.8, Y = Z = 0.2 and threshold
		// 0 that is 0.4, and the Redness branch divides by X to give 0.5.
		float3 rednessWeights = new float3(1f + _threshold, -1f, -1f);
		float3 plainRednessWeights = new float3(1f, -1f, -1f);
		float3 newRednessWeights = new float3(4f, -1f, -1f);
		float3 r0Weights = new float3(204f, -153f, 51f);
		// The border gives the median and closing filters real neighbours at the edges of each eye
		// rectangle.
		int borderSize = _medianRadius + _closeRadius;
		foreach (RedEyeCorrectionModel eye in _eyes.Where((RedEyeCorrectionModel e) => e.Bounds.IntersectsWith(sourceRect)))
		{
			// Work is clipped to the part of the eye inside the request, and the offsets place it
			// within the caller's buffer. For example, an eye at (120, 80) and a request at (100,
			// 50) give offsets 20 and 30.
			Int32Rect bounds = Int32RectExtensions.Intersect(eye.Bounds, sourceRect);
			int offsetX = bounds.X - sourceRect.X;
			int offsetY = bounds.Y - sourceRect.Y;
			IppImage sourceImage = new IppImage(Source, bounds, borderSize, IppFormat.ippFormat_32f_C3, true);
			IppImage mask = new IppImage(sourceImage.Width, sourceImage.Height, IppFormat.ippFormat_32f_C1, sourceImage.BorderInMem, true);
			IppImage temp = new IppImage(sourceImage.Width, sourceImage.Height, IppFormat.ippFormat_32f_C1, sourceImage.BorderInMem, true);
			// The mask is computed over the bounds grown by the allocated border, so the filters
			// below find computed scores around the edge pixels.
			Int32Rect area = sourceImage.Bounds.Inflate(sourceImage.BorderInMem);
			for (int row = 0; row < area.Height; row++)
			{
				// Negative coordinates start each row pointer at the left edge of the border.
				float3* pixel = (float3*)sourceImage.GetBuffer(-sourceImage.BorderInMem.Left, -sourceImage.BorderInMem.Top + row);
				float* maskPtr = (float*)mask.GetBuffer(-sourceImage.BorderInMem.Left, -sourceImage.BorderInMem.Top + row);
				// One branch handles each row and ends with continue. An _algo value matched by
				// none of them writes nothing into that mask row.
				if (_algo == RedEyeAlgo.Redness0)
				{
					for (int x = 0; x < area.Width; x++)
					{
						float redness = Math.Max(0f, pixel->Dot(rednessWeights));
						*maskPtr++ = redness - _threshold;
						pixel++;
					}
					continue;
				}
				if (_algo == RedEyeAlgo.PurpleFringing)
				{
					for (int x = 0; x < area.Width; x++)
					{
						// This is a binary mask: it is 1 only when X − Z ≤ _r_b_thresh, Z − Y ≥
						// _b_g_thresh and the normalised redness ≥ _red_thresh, and 0 otherwise.
						float redness = pixel->X < 1E-06f ? 0f : Math.Max(0f, pixel->Dot(rednessWeights) / pixel->X);
						float redBlue = pixel->X - pixel->Z;
						float blueGreen = pixel->Z - pixel->Y;
						*maskPtr++ = (redBlue > _r_b_thresh || blueGreen < _b_g_thresh || redness < _red_thresh) ? 0f : 1f;
						pixel++;
					}
					continue;
				}
				if (_algo == RedEyeAlgo.R0)
				{
					for (int x = 0; x < area.Width; x++)
					{
						float3 scaled = pixel->XYZ * 255f;
						// This works on the 0–255 scale, and the +1 in the denominator stops an
						// all-black pixel from dividing by zero.
						float value = scaled.Dot(r0Weights) / (float)((double)scaled.X + scaled.Y + scaled.Z + 1.0) / 255f;
						*maskPtr++ = value - _threshold;
						pixel++;
					}
					continue;
				}
				if (_algo == RedEyeAlgo.R1)
				{
					for (int x = 0; x < area.Width; x++)
					{
						float3 scaled = pixel->XYZ * 255f;
						float value = scaled.X * scaled.X / ((float)((double)scaled.X + scaled.Y + scaled.Z + 1.0)).Square() / 255f;
						*maskPtr++ = value - _threshold;
						pixel++;
					}
					continue;
				}
				if (_algo == RedEyeAlgo.R2)
				{
					for (int x = 0; x < area.Width; x++)
					{
						float3 scaled = pixel->XYZ * 255f;
						float value = (scaled.X + scaled.Y) / ((float)((double)scaled.X + scaled.Y + scaled.Z + 1.0)).Square() / 255f;
						*maskPtr++ = value - _threshold;
						pixel++;
					}
					continue;
				}
				if (_algo == RedEyeAlgo.R3)
				{
					for (int x = 0; x < area.Width; x++)
					{
						float3 scaled = pixel->XYZ * 255f;
						// The added constant keeps the denominator above zero when Y and Z are
						// both zero.
						float value = scaled.X * scaled.X / ((float)((double)scaled.Y * scaled.Y + (double)scaled.Z * scaled.Z + 14.0)).Square() / 255f;
						*maskPtr++ = value - _threshold;
						pixel++;
					}
					continue;
				}
				if (_algo == RedEyeAlgo.Redness1)
				{
					for (int x = 0; x < area.Width; x++)
					{
						float redness = pixel->X < 1E-06f ? 0f : Math.Max(0f, pixel->Dot(plainRednessWeights) / pixel->X);
						*maskPtr++ = redness - _threshold;
						pixel++;
					}
					continue;
				}
				if (_algo == RedEyeAlgo.Redness)
				{
					for (int x = 0; x < area.Width; x++)
					{
						// A pixel with X below 1e-6 scores 0 instead of dividing by nearly zero.
						// Here the threshold acts only through the weights and is not subtracted.
						float redness = pixel->X < 1E-06f ? 0f : Math.Max(0f, pixel->Dot(rednessWeights) / pixel->X);
						*maskPtr++ = redness;
						pixel++;
					}
					continue;
				}
				if (_algo == RedEyeAlgo.RednessSquared)
				{
					for (int x = 0; x < area.Width; x++)
					{
						float redness = pixel->X < 1E-06f ? 0f : Math.Max(0f, pixel->Dot(rednessWeights) / pixel->X);
						*maskPtr++ = redness * redness;
						pixel++;
					}
					continue;
				}
				if (_algo == RedEyeAlgo.NewRedness)
				{
					for (int x = 0; x < area.Width; x++)
					{
						// This computes (4X − Y − Z − 1) / X. For X = 0.5 and Y = Z = 0.1 that is
						// (2 − 0.2 − 1) / 0.5 = 1.6.
						float redness = pixel->X < 1E-06f ? 0f : Math.Max(0f, (pixel->Dot(newRednessWeights) - 1f) / pixel->X);
						*maskPtr++ = redness;
						pixel++;
					}
					continue;
				}
				if (_algo == RedEyeAlgo.NewRednessSq)
				{
					for (int x = 0; x < area.Width; x++)
					{
						float redness = pixel->X < 1E-06f ? 0f : Math.Max(0f, (pixel->Dot(newRednessWeights) - 1f) / pixel->X);
						*maskPtr++ = redness * redness;
						pixel++;
					}
					continue;
				}
				if (_algo == RedEyeAlgo.PurpleBrown)
				{
					for (int x = 0; x < area.Width; x++)
					{
						float purple = pixel->Z < 1E-06f ? 0f : Math.Max(0f, pixel->Z - pixel->Y);
						*maskPtr++ = purple;
						pixel++;
					}
					continue;
				}
				if (_algo == RedEyeAlgo.PurpleBrown2)
				{
					for (int x = 0; x < area.Width; x++)
					{
						float purple = Math.Max(0f, pixel->Z - pixel->Y);
						// A positive _b_g_thresh normalises the difference, so a difference equal
						// to it scores 1 after squaring; zero or a negative value leaves it
						// unscaled.
						if (_b_g_thresh > 0f)
						{
							purple /= _b_g_thresh;
						}
						*maskPtr++ = purple * purple;
						pixel++;
					}
					continue;
				}
				if (_algo == RedEyeAlgo.PurpleBrown3)
				{
					for (int x = 0; x < area.Width; x++)
					{
						float blueGreen = Math.Max(0f, pixel->Z - pixel->Y);
						if (_b_g_thresh > 0f)
						{
							blueGreen /= _b_g_thresh;
						}
						// The product is non-zero only where Z exceeds both Y and X.
						float blueRed = Math.Max(0f, pixel->Z - pixel->X);
						if (_r_b_thresh > 0f)
						{
							blueRed /= _r_b_thresh;
						}
						*maskPtr++ = blueGreen * blueRed;
						pixel++;
					}
					continue;
				}
				if (_algo == RedEyeAlgo.PurpleBrownSquared)
				{
					for (int x = 0; x < area.Width; x++)
					{
						float purple = pixel->Z < 1E-06f ? 0f : Math.Max(0f, pixel->Z - pixel->Y);
						*maskPtr++ = purple * purple;
						pixel++;
					}
					continue;
				}
				if (_algo == RedEyeAlgo.RednessOrPurpleBrown)
				{
					for (int x = 0; x < area.Width; x++)
					{
						float redness = pixel->X < 1E-06f ? 0f : Math.Max(0f, pixel->Dot(rednessWeights) / pixel->X);
						float purple = pixel->Z < 1E-06f ? 0f : Math.Max(0f, pixel->Z - pixel->Y);
						*maskPtr++ = Math.Max(redness - _threshold, purple);
						pixel++;
					}
					continue;
				}
				if (_algo == RedEyeAlgo.RednessSquaredOrPurpleBrown)
				{
					for (int x = 0; x < area.Width; x++)
					{
						float redness = pixel->X < 1E-06f ? 0f : Math.Max(0f, pixel->Dot(rednessWeights) / pixel->X);
						float shifted = redness - _threshold;
						float purple = pixel->Z < 1E-06f ? 0f : Math.Max(0f, pixel->Z - pixel->Y);
						*maskPtr++ = Math.Max(shifted * shifted, purple);
						pixel++;
					}
					continue;
				}
				if (_algo == RedEyeAlgo.RednessOrPurpleFringing)
				{
					for (int x = 0; x < area.Width; x++)
					{
						float redness = pixel->X < 1E-06f ? 0f : Math.Max(0f, pixel->Dot(rednessWeights) / pixel->X);
						// The fringe term is not clamped and can be negative, but taking Max with
						// the non-negative redness keeps the mask at 0 or more.
						float fringe = (float)((double)(pixel->Z - pixel->Y) / 0.5);
						*maskPtr++ = Math.Max(redness, fringe);
						pixel++;
					}
					continue;
				}
				if (_algo == RedEyeAlgo.RednessSquaredOrPurpleFringing)
				{
					for (int x = 0; x < area.Width; x++)
					{
						float redness = pixel->X < 1E-06f ? 0f : Math.Max(0f, pixel->Dot(rednessWeights) / pixel->X);
						float shifted = redness - _threshold;
						// This is the same binary test as PurpleFringing but applied to the
						// shifted redness, so the mask is either the squared shift or at least 1.
						float fringe = (pixel->X - pixel->Z > _r_b_thresh || pixel->Z - pixel->Y < _b_g_thresh || shifted < _red_thresh) ? 0f : 1f;
						*maskPtr++ = Math.Max(shifted * shifted, fringe);
						pixel++;
					}
					continue;
				}
				if (_algo == RedEyeAlgo.RednessSquaredOrPurpleBrownSquared)
				{
					for (int x = 0; x < area.Width; x++)
					{
						float redness = pixel->X < 1E-06f ? 0f : Math.Max(0f, pixel->Dot(rednessWeights) / pixel->X);
						float shifted = redness - _threshold;
						float purple = pixel->Z < 1E-06f ? 0f : Math.Max(0f, pixel->Z - pixel->Y);
						*maskPtr++ = Math.Max(shifted * shifted, purple * purple);
						pixel++;
					}
					continue;
				}
				if (_algo == RedEyeAlgo.RednessSquaredOrPurpleBrownSquared2)
				{
					for (int x = 0; x < area.Width; x++)
					{
						float redness = pixel->X < 1E-06f ? 0f : Math.Max(0f, pixel->Dot(rednessWeights) / pixel->X);
						// The purple term is never negative, so taking Max before squaring stops a
						// negative shifted redness from producing a large square, which the
						// previous branch allows.
						float combined = Math.Max(redness - _threshold, pixel->Z < 1E-06f ? 0f : Math.Max(0f, pixel->Z - pixel->Y));
						*maskPtr++ = combined * combined;
						pixel++;
					}
					continue;
				}
				if (_algo == RedEyeAlgo.New)
				{
					for (int x = 0; x < area.Width; x++)
					{
						float sum = pixel->X + pixel->Y + pixel->Z;
						*maskPtr++ = (pixel->X > 0.19607843f && pixel->X / sum > 0.4f && pixel->Y / sum < 0.31f && pixel->Z / sum < 0.36f) ? 1f : 0f;
						pixel++;
					}
					continue;
				}
				if (_algo == RedEyeAlgo.New2)
				{
					for (int x = 0; x < area.Width; x++)
					{
						float sum = pixel->X + pixel->Y + pixel->Z;
						// This is a soft version of New: each comparison becomes a ratio passed
						// through Saturate, the four factors are multiplied, and the product is
						// scaled by 4 (New3 below uses 5).
						float bright = (pixel->X / 0.1960784f).Saturate();
						float redShare = (pixel->X / sum / 0.4f).Saturate();
						float greenShare = (1f - pixel->Y / sum / 0.31f).Saturate();
						float blueShare = (1f - pixel->Z / sum / 0.36f).Saturate();
						*maskPtr++ = bright * redShare * greenShare * blueShare * 4f;
						pixel++;
					}
					continue;
				}
				if (_algo != RedEyeAlgo.New3)
				{
					continue;
				}
				for (int x = 0; x < area.Width; x++)
				{
					float sum = pixel->X + pixel->Y + pixel->Z;
					float bright = (pixel->X / 0.1960784f).Saturate();
					float redShare = (pixel->X / sum / 0.4f).Saturate();
					float greenShare = (1f - pixel->Y / sum / 0.31f).Saturate();
					float blueShare = (1f - pixel->Z / sum / 0.36f).Saturate();
					*maskPtr++ = bright * redShare * greenShare * blueShare * 5f;
					pixel++;
				}
			}
			if (_medianRadius > 0)
			{
				// The window side is 2·radius + 1, so radius 2 gives a 5×5 median with replicated
				// edges.
				int medianSize = _medianRadius * 2 + 1;
				// The filter writes to temp. On status 0 the two images swap so that mask always
				// names the latest result; on failure the previous mask is kept.
				if (IPP.FilterMedianBorder_32f_C1R((nint)mask, mask.Stride, (nint)temp, temp.Stride, area, new Int32Size(medianSize, medianSize), IppiBorderType.ippBorderRepl, 0f) == 0)
				{
					IppImage swap = mask;
					mask = temp;
					temp = swap;
				}
			}
			if (_closeRadius > 0)
			{
				int closeSize = _closeRadius * 2 + 1;
				// Closing runs after the median, on whichever image currently holds the mask.
				if (IPP.MorphClose_32f_C1R((nint)mask, mask.Stride, (nint)temp, temp.Stride, area, new Int32Size(closeSize, closeSize), IppiBorderType.ippBorderRepl, 0f) == 0)
				{
					IppImage swap = mask;
					mask = temp;
					temp = swap;
				}
			}
			// After the swaps, temp may be either allocated image, but it is always the one not
			// holding the mask.
			temp.Dispose();
			// Only the unbordered rows and columns are written back.
			for (int row = 0; row < sourceImage.Height; row++)
			{
				float* maskRow = (float*)mask.GetBuffer(0, row);
				// The buffer holds four floats (16 bytes) per pixel. Each row start uses stride
				// plus the offsets of the clipped eye rectangle.
				float4* target = (float4*)(buffer + (row + offsetY) * stride + offsetX * 16);
				if (_showRedness)
				{
					for (int x = 0; x < sourceImage.Width; x++)
					{
						// Writes the mask value, capped at 1, into all four components so that the
						// score itself becomes visible.
						float value = Math.Min(1f, *maskRow++);
						*target = new float4(value);
						target++;
					}
					continue;
				}
				for (int x = 0; x < sourceImage.Width; x++)
				{
					float amount = Math.Min(1f, *maskRow++);
					// Blends toward the mean of the pixel's Y and Z components, weighted by the
					// capped mask. For Y = 0.2 and Z = 0.3 the target is 0.25, reached fully at
					// amount 1; amount 0 leaves the pixel unchanged.
					float gray = (float)(((double)target->Y + (double)target->Z) * 0.5);
					*target = target->Lerp(new float4(gray, gray, gray), amount);
					target++;
				}
			}
			mask.Dispose();
			sourceImage.Dispose();
		}
	}

	public new RedEyeCorrectedBitmap Clone()
	{
		// The cast holds because the base clone routes through CopyCore below.
		return (RedEyeCorrectedBitmap)base.Clone();
	}

	public new RedEyeCorrectedBitmap CloneCurrentValue()
	{
		return (RedEyeCorrectedBitmap)base.CloneCurrentValue();
	}

	/// <summary>
	/// Copies every setting from the source. _eyes is assigned by reference, so the copy shares the
	/// same array.
	/// </summary>
	protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
	{
		base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
		RedEyeCorrectedBitmap other = (RedEyeCorrectedBitmap)sourceBitmap;
		_eyes = other._eyes;
		_medianRadius = other._medianRadius;
		_closeRadius = other._closeRadius;
		_algo = other._algo;
		_threshold = other._threshold;
		_showRedness = other._showRedness;
		_r_b_thresh = other._r_b_thresh;
		_b_g_thresh = other._b_g_thresh;
		_red_thresh = other._red_thresh;
	}
}
