/*
 * Produces a blurred view of a base bitmap, with the blur either uniform from one sigma or scaled
 * per pixel by a mask. CopyPixelsCore chooses the route. Zero sigma and 32-bit pixels pass through
 * unchanged. Aligned 128-bit float buffers go to native SSE blurs guided by the blur mask from
 * MaskHelper. 64-bit pixels go to a managed separable Gaussian, which copies the rectangle plus up
 * to one kernel radius of neighbours into scratch memory, filters rows horizontally into a ring of
 * float rows, then combines them vertically.
 */
using System;
using System.Numerics;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources
{
	/// <summary>
	/// RGBA128F
	/// </summary>
	public class TiltShiftedBitmap : MaskedBitmapEx
	{
		#region Fields

		/// <summary>
		/// Base standard deviation of the blur; zero makes CopyPixelsCore return unfiltered pixels.
		/// </summary>
		float _sigma;
		/// <summary>
		/// One-dimensional Gaussian weights; the managed kernels take their radius from its length,
		/// as (length - 1) / 2.
		/// </summary>
		float[] _kernelFloat;
		/// <summary>
		/// Evaluated at image coordinates and multiplied into sigma by the 64-bit path, which reads
		/// it without a null check, so it must be set before such pixels are copied.
		/// </summary>
		MaskEvaluator _mask;
		CodePath _codePath;
		List<GraduatedFilterModel> _graduatedFilters;
		List<RadialFilterModel> _radialFilters;
		List<PaintFilterModel> _paintFilters;
		int _radius;

		#endregion

		#region Constructors

		/// <summary>
		/// Leaves every field at its default, including a null kernel, until CopyCore fills them.
		/// </summary>
		protected TiltShiftedBitmap() { }

		public TiltShiftedBitmap(BitmapSource source, float sigma)
			: base(source)
		{
			_sigma = sigma;
			// Built once here; later calls to PrepareKernel keep this kernel because they return
			// early when one exists.
			PrepareKernel();
		}

		#endregion

		#region Properties

		public MaskEvaluator Mask
		{
			get { return _mask; }
			set { _mask = value; }
		}

		void PrepareKernel()
		{
			if (_kernelFloat != null)
			{
				return;
			}
			Gaussian gaussian = new Gaussian(_sigma);
			// Size is 1 + 2 * max(ceil(3 * sigma), 1): sigma 1.5 gives ceil(4.5) = 5, so size 11
			// and radius 5; sigma 0 still gives size 3.
			int size = 1 + (int)Math.Ceiling(_sigma * 3).Max(1) * 2;
			_kernelFloat = gaussian.KernelFloat(size, false);
		}

		public CodePath CodePath
		{
			get { return _codePath; }
			set { _codePath = value; }
		}

		public int Radius
		{
			get { return _radius; }
			set { _radius = value; }
		}

		public IEnumerable<GraduatedFilterModel> GraduatedFilters
		{
			get { return _graduatedFilters; }
			// Copies the sequence into a new list, so later changes to the caller's collection do
			// not reach this bitmap; a null value makes the List constructor throw.
			set { _graduatedFilters = new List<GraduatedFilterModel>(value); }
		}

		public IEnumerable<RadialFilterModel> RadialFilters
		{
			get { return _radialFilters; }
			set { _radialFilters = new List<RadialFilterModel>(value); }
		}

		public IEnumerable<PaintFilterModel> PaintFilters
		{
			get { return _paintFilters; }
			set { _paintFilters = new List<PaintFilterModel>(value); }
		}

		#endregion

		#region Methods

		#region TiltShiftKernel_8BPP

		/// <summary>
		/// A separable box average: every pixel in the window counts equally, and the kernel
		/// supplies only the window size. For each output row, every row in the window is averaged
		/// horizontally again, then those averages are averaged column by column into four 16-bit
		/// channels per pixel.
		/// </summary>
		unsafe void TiltShiftKernel_8BPP(Int32Rect sourceRect, IntPtr buffer, int stride)
		{
			int x, radius, col, row, r, c, top, end;
			ushort* src;
			int dstSumStride;

			int windowSize = _kernelFloat.Length;

			radius = (windowSize - 1) / 2;

			// Neighbours are used only where the image has them: with radius 5 and sourceRect.X =
			// 3, xWidth is 3; with PixelWidth 100 and Right 98, xEndWidth is 2.
			int xWidth = sourceRect.X.Min(radius);
			int yWidth = sourceRect.Y.Min(radius);
			int xEndWidth = (PixelWidth - sourceRect.Right()).Min(radius);
			int yEndWidth = (PixelHeight - sourceRect.Bottom()).Min(radius);

			Int32Rect inflatedRect = sourceRect.Inflate(xWidth, yWidth, xEndWidth, yEndWidth);

			float oneDivWeightSum;

			var srcStride = inflatedRect.Width * 8;
			int inflatedBufferSize = srcStride * inflatedRect.Height;
			var srcBuffer = new AlignedMemory(inflatedBufferSize).DangerousGetHandle();
			// The inflated area comes from the unfiltered base pixels, eight bytes per pixel, so
			// the blur never reads its own output.
			base.CopyPixelsCore(inflatedRect, srcBuffer, inflatedBufferSize, srcStride);

			// Points at sourceRect's origin, so offsets down to -xWidth and -yWidth stay inside
			// the scratch copy.
			var startBuffer = srcBuffer + (yWidth * srcStride + xWidth * 8);

			dstSumStride = sourceRect.Width * sizeof(float) * 4;
			IntPtr pWeightSum = new AlignedMemory(dstSumStride * windowSize).DangerousGetHandle();
			float*[] weightSumPtr = new float*[windowSize];

			int bottom = sourceRect.Height + yEndWidth - 1;
			int right = sourceRect.Width + xEndWidth - 1;

			for (col = 0; col < sourceRect.Height; col++)
			{
				src = (ushort*)(buffer + (col * stride));
				// top and end count the existing rows above and below, so the window shrinks at
				// image edges.
				top = radius.Min(col + yWidth);
				end = radius.Min(bottom - col);
				for (int i = -top; i <= end; i++)
				{
					int idx = (col + i + windowSize) % windowSize;
					var pLine = (ushort*)(startBuffer + (col + i) * srcStride);
					var weightSumLine = (float*)(pWeightSum + idx * dstSumStride);
					weightSumPtr[i + radius] = weightSumLine;
					for (row = 0; row < sourceRect.Width; row++)
					{
						x = radius.Min(row + xWidth);
						c = radius.Min(right - row);
						float bSum = 0, gSum = 0, rSum = 0, aSum = 0;
						for (r = -x; r <= c; r++)
						{
							bSum += pLine[r * 4];
							gSum += pLine[r * 4 + 1];
							rSum += pLine[r * 4 + 2];
							aSum += pLine[r * 4 + 3];
						}

						// Divides by the number of pixels actually summed: with radius 2 at the
						// left image edge, x is 0 and c is 2, so three pixels are averaged.
						oneDivWeightSum = 1.0f / (c + x + 1);
						*weightSumLine++ = ((float)(bSum * oneDivWeightSum));
						*weightSumLine++ = ((float)(gSum * oneDivWeightSum));
						*weightSumLine++ = ((float)(rSum * oneDivWeightSum));
						*weightSumLine++ = ((float)(aSum * oneDivWeightSum));
						pLine = pLine + 4;
					}
				}
				for (row = 0; row < sourceRect.Width; row++)
				{
					float bSum = 0, gSum = 0, rSum = 0, aSum = 0;
					for (c = -top; c <= end; c++)
					{
						bSum += *weightSumPtr[c + radius]++;
						gSum += *weightSumPtr[c + radius]++;
						rSum += *weightSumPtr[c + radius]++;
						aSum += *weightSumPtr[c + radius]++;
					}
					oneDivWeightSum = 1.0f / (top + end + 1);
					*src++ = ((ushort)(bSum * oneDivWeightSum));
					*src++ = ((ushort)(gSum * oneDivWeightSum));
					*src++ = ((ushort)(rSum * oneDivWeightSum));
					*src++ = ((ushort)(aSum * oneDivWeightSum));
				}
			}
		}

		#endregion

		#region TiltShiftKernel_16BPP

		/// <summary>
		/// Separable Gaussian over four 16-bit channels. srcData maps each row offset from the
		/// current output row to a cached horizontally filtered float row, so each source row is
		/// filtered once and reused by the following output rows.
		/// </summary>
		unsafe void TiltShiftKernel_16BPP(Int32Rect sourceRect, IntPtr buffer, int stride)
		{
			int j, k, n, r;

			int kernelLength = _kernelFloat.Length;
			int radius = (kernelLength - 1) / 2;
			int windowSize;

			float weightSum;
			float oneDivWeightSum;

			int xWidth = sourceRect.X.Min(radius);
			int yWidth = sourceRect.Y.Min(radius);
			int xEndWidth = (PixelWidth - sourceRect.Right()).Min(radius);
			int yEndWidth = (PixelHeight - sourceRect.Bottom()).Min(radius);

			Int32Rect inflatedRect = sourceRect.Inflate(xWidth, yWidth, xEndWidth, yEndWidth);

			var srcStride = inflatedRect.Width * 8;
			int inflatedBufferSize = srcStride * inflatedRect.Height;
			var srcBuffer = new AlignedMemory(inflatedBufferSize).DangerousGetHandle();
			base.CopyPixelsCore(inflatedRect, srcBuffer, inflatedBufferSize, srcStride);

			var startBuffer = srcBuffer + (yWidth * srcStride + xWidth * 8);

			var lineBufferSize = sourceRect.Width * 16;

			IntPtr rowBuffer = new AlignedMemory(lineBufferSize * kernelLength).DangerousGetHandle();
			float*[] srcData = new float*[kernelLength];

			// The vertical pass advances each used pointer by four floats per pixel; adding shift
			// returns it to its row start.
			int shift = -sourceRect.Width * 4;

			int bottom = sourceRect.Height + yEndWidth - 1;
			int right = sourceRect.Width + xEndWidth - 1;

			for (n = 0; n < sourceRect.Height; n++)
			{
				var src = (ushort*)(buffer + (n * stride));
				windowSize = radius.Min(n + yWidth);
				j = radius.Min(bottom - n);
				for (k = -windowSize; k <= j; k++)
				{
					// A non-null slot already holds this row, so after the first output row only
					// the row newly entering the window is filtered.
					if (srcData[k + radius] == null)
					{
						// A window spans at most kernelLength consecutive rows, so the modulo
						// gives each row a distinct slot; adding kernelLength keeps it
						// non-negative: with kernelLength 5, n 0 and k -2, the slot is 3.
						int idx = (n + k + kernelLength) % kernelLength;
						var ptr = (ushort*)(startBuffer + (n + k) * srcStride);
						var array = (float*)(rowBuffer + idx * lineBufferSize);
						srcData[k + radius] = array;
						for (int i = 0; i < sourceRect.Width; i++)
						{
							int wSize = radius.Min(i + xWidth);
							int x = radius.Min(right - i);

							float bSum = 0, gSum = 0, rSum = 0, aSum = 0;
							weightSum = 0.0f;

							for (r = -wSize; r <= x; r++)
							{
								var wgt = _kernelFloat[r + radius];
								weightSum += wgt;
								bSum += ptr[r * 4] * wgt;
								gSum += ptr[r * 4 + 1] * wgt;
								rSum += ptr[r * 4 + 2] * wgt;
								aSum += ptr[r * 4 + 3] * wgt;
							}

							// Dividing by the weights actually used renormalises the kernel where
							// image edges truncate it, so edge pixels keep their brightness.
							oneDivWeightSum = 1.0f / weightSum;
							*array++ = (float)(bSum * oneDivWeightSum);
							*array++ = (float)(gSum * oneDivWeightSum);
							*array++ = (float)(rSum * oneDivWeightSum);
							*array++ = (float)(aSum * oneDivWeightSum);
							ptr += 4;
						}
					}
				}

				for (int i = 0; i < sourceRect.Width; i++)
				{
					float bSum = 0, gSum = 0, rSum = 0, aSum = 0;
					weightSum = 0.0f;
					for (k = -windowSize; k <= j; k++)
					{
						var wgt = _kernelFloat[k + radius];
						weightSum += wgt;
						bSum += *srcData[k + radius]++ * wgt;
						gSum += *srcData[k + radius]++ * wgt;
						rSum += *srcData[k + radius]++ * wgt;
						aSum += *srcData[k + radius]++ * wgt;
					}

					oneDivWeightSum = 1.0f / weightSum;

					*src++ = ((ushort)(bSum * oneDivWeightSum));
					*src++ = ((ushort)(gSum * oneDivWeightSum));
					*src++ = ((ushort)(rSum * oneDivWeightSum));
					*src++ = ((ushort)(aSum * oneDivWeightSum));
				}

				for (k = -windowSize; k <= j; k++)
				{
					srcData[k + radius] += shift;
				}
				// Shifting by one turns offset k into offset k - 1 for the next row; clearing the
				// last slot forces the new bottom row to be filtered.
				for (int i = 1; i < kernelLength; i++)
				{
					srcData[i - 1] = srcData[i];
				}
				srcData[kernelLength - 1] = null;
			}
		}

		#endregion

		#region TiltShiftKernel_32BPP

		/// <summary>
		/// Same ring scheme as TiltShiftKernel_16BPP, reached for 64-bit pixels, but only the first
		/// three channels are blurred, and the Gaussian is rebuilt for every pixel from sigma times
		/// the mask value at that image position.
		/// </summary>
		unsafe void TiltShiftKernel_32BPP(Int32Rect sourceRect, IntPtr buffer, int stride)
		{
			int j, k, n, r, c;

			int kernelLength = _kernelFloat.Length;
			int radius = (kernelLength - 1) / 2;
			int windowSize;

			float weightSum;
			float oneDivWeightSum;

			int xWidth = sourceRect.X.Min(radius);
			int yWidth = sourceRect.Y.Min(radius);
			int xEndWidth = (PixelWidth - sourceRect.Right()).Min(radius);
			int yEndWidth = (PixelHeight - sourceRect.Bottom()).Min(radius);

			Int32Rect inflatedRect = sourceRect.Inflate(xWidth, yWidth, xEndWidth, yEndWidth);

			var srcStride = inflatedRect.Width * 8;
			int inflatedBufferSize = srcStride * inflatedRect.Height;
			using var srcMemory = new AlignedMemory(inflatedBufferSize);
			var srcBuffer = srcMemory.DangerousGetHandle();
			base.CopyPixelsCore(inflatedRect, srcBuffer, inflatedBufferSize, srcStride);

			var startBuffer = srcBuffer + (yWidth * srcStride + xWidth * 8);

			// Three floats per cached pixel, since the fourth channel is not blurred.
			var lineBufferSize = sourceRect.Width * 12;

			using var rowMemory = new AlignedMemory(lineBufferSize * kernelLength);
			IntPtr rowBuffer = rowMemory.DangerousGetHandle();
			float*[] srcData = new float*[kernelLength];

			int shift = -sourceRect.Width * 3;

			int bottom = sourceRect.Height + yEndWidth - 1;
			int right = sourceRect.Width + xEndWidth - 1;

			for (n = 0; n < sourceRect.Height; n++)
			{
				var src = (ushort*)(buffer + (n * stride));
				windowSize = radius.Min(n + yWidth);
				j = radius.Min(bottom - n);
				for (k = -windowSize; k <= j; k++)
				{
					if (srcData[k + radius] == null)
					{
						int idx = (n + k + kernelLength) % kernelLength;
						var ptr = (ushort*)(startBuffer + (n + k) * srcStride);
						var array = (float*)(rowBuffer + idx * lineBufferSize);
						srcData[k + radius] = array;
						for (int i = 0; i < sourceRect.Width; i++)
						{
							// The rebuilt kernel keeps kernelLength, so radius and ring size stay
							// fixed while the weights change. The mask is read at output row n,
							// and a cached row keeps the weights of the output row that first
							// filtered it. The field is left holding the last pixel's kernel.
							_kernelFloat = (new Gaussian(_mask.Evaluate(i + sourceRect.X, n + sourceRect.Y) * _sigma)).KernelFloat(kernelLength, false);

							int wSize = radius.Min(i + xWidth);
							int x = radius.Min(right - i);

							float bSum = 0, gSum = 0, rSum = 0;

							weightSum = 0.0f;
							for (c = -wSize; c <= x; c++)
							{
								var wgt = _kernelFloat[c + radius];
								weightSum += wgt;
								bSum += ptr[c * 4] * wgt;
								gSum += ptr[c * 4 + 1] * wgt;
								rSum += ptr[c * 4 + 2] * wgt;
							}

							oneDivWeightSum = 1.0f / weightSum;
							*array++ = (float)(bSum * oneDivWeightSum);
							*array++ = (float)(gSum * oneDivWeightSum);
							*array++ = (float)(rSum * oneDivWeightSum);
							ptr += 4;
						}
					}
				}

				// Walks the unfiltered copy of output row n; each pixel's fourth channel is
				// written out unchanged.
				var alphaPtr = (ushort*)(startBuffer + n * srcStride);

				for (int i = 0; i < sourceRect.Width; i++)
				{
					_kernelFloat = (new Gaussian(_mask.Evaluate(i + sourceRect.X, n + sourceRect.Y) * _sigma)).KernelFloat(kernelLength, false);

					float bSum = 0, gSum = 0, rSum = 0;
					weightSum = 0.0f;
					for (k = -windowSize; k <= j; k++)
					{
						var wgt = _kernelFloat[k + radius];
						weightSum += wgt;
						bSum += *srcData[k + radius]++ * wgt;
						gSum += *srcData[k + radius]++ * wgt;
						rSum += *srcData[k + radius]++ * wgt;
					}

					oneDivWeightSum = 1.0f / weightSum;

					*src++ = ((ushort)(bSum * oneDivWeightSum));
					*src++ = ((ushort)(gSum * oneDivWeightSum));
					*src++ = ((ushort)(rSum * oneDivWeightSum));
					*src++ = alphaPtr[3];

					alphaPtr += 4;
				}

				// Rewind and shift as in the 16-bit kernel, by width * 3 because each pixel holds
				// three floats.
				for (k = -windowSize; k <= j; k++)
				{
					srcData[k + radius] += shift;
				}
				for (r = 1; r < kernelLength; r++)
				{
					srcData[r - 1] = srcData[r];
				}
				srcData[kernelLength - 1] = null;
			}
		}

		#endregion

		/// <summary>
		/// Returns one blur adjustment covering the whole rectangle when a mask helper exists and
		/// its blur mask is not identity there; otherwise the list is empty.
		/// </summary>
		public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
		{
			List<LocalAdjustment> adjustments = new List<LocalAdjustment>();
			if (MaskHelper != null && !MaskHelper.IsIdentity(sourceRect, MaskSemantic.Blur))
			{
				adjustments.Add(new LocalAdjustment { Region = sourceRect, Semantics = MaskSemantic.Blur });
			}
			return adjustments;
		}

		public override int DesiredBorder
		{
			// Rounded-up sigma plus one: sigma 2.3 gives 4, the radius Sgb_Rgba128Float inflates
			// by.
			get { return (int)Math.Ceiling(_sigma) + 1; }
		}

		/// <summary>
		/// Variable blur of 128-bit float pixels by a native routine, with a border of three times
		/// the rounded-up sigma; with no mask helper, or an identity mask, the buffer is not
		/// written.
		/// </summary>
		unsafe void Vsgb_Rgba128Float(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
		{
			int border = (int)Math.Ceiling(_sigma);
			var btmp = border * 3;
			MemoryBitmap replication = new MemoryBitmap(Source, sourceRect, 16, new System.Windows.Int32Size(32, 32), new System.Windows.Int32Size(btmp, btmp));
			Int32Rect inflatedSourceRect = sourceRect.Inflate(btmp);
			if (MaskHelper != null && !MaskHelper.IsIdentity(sourceRect, MaskSemantic.Blur))
			{
				IntPtr maskBuffer;
				int maskStride;
				MaskHelper.GetMaskRoi(inflatedSourceRect, MaskSemantic.Blur, out maskBuffer, out maskStride);
				var periphery = new System.Windows.Int32Size(sourceRect.Width, sourceRect.Height);
				// Moves the mask pointer btmp rows down and btmp four-byte entries across, to
				// sourceRect's origin within the inflated mask region.
				var col = (4 + maskStride) * (border * 3);
				SSE.VariableGaussianBlur_Rgba128F_SSE2(replication.Buffer, replication.Stride, buffer, stride, maskBuffer + col, maskStride, ref periphery, border);
			}
			replication.Dispose();
		}

		/// <summary>
		/// Hexa blur of 128-bit float pixels weighted by the blur mask, or an unfiltered copy when
		/// no mask helper exists or the mask is identity over the rectangle.
		/// </summary>
		unsafe void Sgb_Rgba128Float(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
		{
			int border = (int)Math.Ceiling(_sigma);
			int radius = border + 1;
			MemoryBitmap replication = new MemoryBitmap(Source, sourceRect, 16, new System.Windows.Int32Size(1, 1), new System.Windows.Int32Size(radius, radius));
			Int32Rect inflatedSourceRect = sourceRect.Inflate(radius);

			int sX, sY, sW, sH;
			inflatedSourceRect.Intersect(new Int32Rect(0, 0, PixelWidth, PixelHeight), out sX, out sY, out sW, out sH);
			// Built from the Intersect results against the image bounds and passed to the native
			// blur with the replicated pixels.
			var borderInImage = new XMThickness(radius - sX, radius - sY, radius - sW, radius - sH);

			if (MaskHelper != null && !MaskHelper.IsIdentity(sourceRect, MaskSemantic.Blur))
			{
				IntPtr maskBuffer;
				int maskStride;
				MaskHelper.GetMaskRoi(inflatedSourceRect, MaskSemantic.Blur, out maskBuffer, out maskStride);
				var periphery = new System.Windows.Int32Size(sourceRect.Width, sourceRect.Height);
				var col = (4 + maskStride) * radius;
				// A non-positive mask stride skips the blur and leaves the buffer unwritten.
				if (maskStride > 0)
				{
					SSE.HexaBlur_Rgba128F_SSE2(replication.Buffer, replication.Stride, buffer, stride, maskBuffer + col, maskStride, ref periphery, border, ref borderInImage);
				}
			}
			else
			{
				base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
			}
			replication.Dispose();
		}

		/// <summary>
		/// 128-bit pixels reach the SSE blur only when SSE.CheckSupportAndAlignments accepts the
		/// buffer address and stride; otherwise they, like 32-bit pixels, are copied unfiltered.
		/// 64-bit pixels take the managed mask-scaled Gaussian, and any other depth leaves the
		/// buffer unwritten.
		/// </summary>
		protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
		{
			if (_sigma.IsZero())
			{
				base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
				return;
			}

			if (Format.BitsPerPixel == 128 && SSE.CheckSupportAndAlignments(buffer.ToInt64(), stride))
			{
				Sgb_Rgba128Float(sourceRect, buffer, bufferSize, stride);
			}
			else
			{
				if (Format.BitsPerPixel == 32)
				{
					base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
				}
				else if (Format.BitsPerPixel == 64)
				{
					TiltShiftKernel_32BPP(sourceRect, buffer, stride);
				}
				else if (Format.BitsPerPixel == 128)
				{
					base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
				}
			}
		}

		#endregion

		public new TiltShiftedBitmap Clone()
		{
			return (TiltShiftedBitmap)base.Clone();
		}

		public new TiltShiftedBitmap CloneCurrentValue()
		{
			return (TiltShiftedBitmap)base.CloneCurrentValue();
		}

		/// <summary>
		/// After the base state, copies the blur settings. The filter lists become new lists of the
		/// same elements, while the mask is assigned directly. PrepareKernel then builds the kernel
		/// from the copied sigma if this instance has none.
		/// </summary>
		protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
		{
			base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
			TiltShiftedBitmap strongBitmap = (TiltShiftedBitmap)sourceBitmap;

			_sigma = strongBitmap._sigma;
			_mask = strongBitmap._mask;
			_codePath = strongBitmap._codePath;
			_radius = strongBitmap._radius;
			_graduatedFilters = strongBitmap._graduatedFilters == null ? null : new List<GraduatedFilterModel>(strongBitmap._graduatedFilters);
			_radialFilters = strongBitmap._radialFilters == null ? null : new List<RadialFilterModel>(strongBitmap._radialFilters);
			_paintFilters = strongBitmap._paintFilters == null ? null : new List<PaintFilterModel>(strongBitmap._paintFilters);

			PrepareKernel();
		}
	}
}
