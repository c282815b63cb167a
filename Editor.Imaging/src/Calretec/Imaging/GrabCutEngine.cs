/*
 * Computes a foreground alpha for an Rgb24 image from a per-pixel label mask, using native GrabCut
 * init and eval calls on colour models. When the image is larger than Quality allows, the
 * constructor builds a smaller working copy. Process runs GrabCut on that copy, scales the result
 * up, and reruns GrabCut tile by tile at full resolution inside the tight bounds of the alpha. It
 * then runs an edge pass and caches a 1-bit copy of the alpha, which RefineEdges later expands.
 * Progress goes out through ProgressNotification, and any handler can stop the work by setting
 * Cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging
{
	public partial class GrabCutEngine : INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// GrabCut returns Cancelled when the token fires, Optimal when the label counts let it
		/// fill or convert the region directly, and Partial after fitting the models; Process
		/// starts from BadResult before its first call.
		/// </summary>
		public enum GrabCutStatus
		{
			Cancelled = 0,
			Optimal,
			Partial,
			BadInput,
			BadResult
		}

		/// <summary>
		/// Mask labels: hard background, hard foreground, probable background, probable foreground;
		/// both foreground labels are odd, which the EVERY_OTHER_PIXEL table relies on.
		/// </summary>
		public const byte GC_BGD = 0;
		public const byte GC_FGD = 1;
		public const byte GC_PR_BGD = 2;
		public const byte GC_PR_FGD = 3;

		private static byte[] EVERY_OTHER_PIXEL;
		private static byte[] BINARIZE_VALUES;
		private static byte[] FOREGROUND_ERASE_MASK;
		private static byte[] BACKGROUND_ERASE_MASK;

		static GrabCutEngine()
		{
			EVERY_OTHER_PIXEL = new byte[256];
			BINARIZE_VALUES = new byte[256];
			FOREGROUND_ERASE_MASK = new byte[256];
			BACKGROUND_ERASE_MASK = new byte[256];
			for (int i = 0; i < 256; ++i)
			{
				// Odd bytes map to 255 and even bytes to 0, so labels 1 and 3 become opaque alpha
				// and 0 and 2 become transparent.
				EVERY_OTHER_PIXEL[i] = (i & 0x01) != 0 ? (byte)255 : (byte)0;
				BINARIZE_VALUES[i] = i >= 128 ? (i == 255 ? GC_FGD : GC_PR_FGD)
						   : i == 0 ? GC_BGD : GC_PR_BGD;
				// Labels 0..3 pass through unchanged, while any byte of 4 or more becomes probable
				// foreground (3) here or probable background (2) in the next table; for example
				// 200 becomes 3 or 2.
				FOREGROUND_ERASE_MASK[i] = i < 4 ? (byte)i : GC_PR_FGD;
				BACKGROUND_ERASE_MASK[i] = i < 4 ? (byte)i : GC_PR_BGD;
			}
		}

		private int _sourceSize = 1024;
		private int _tileSize = 256;
		private double _quality;
		private int _radius;

		/// <summary>
		/// _source is built over the pointer and stride that TryGetBuffer returns; _sourceResized
		/// is either a separate smaller image or the same object as _source, which IsResized tests
		/// by reference; _originalBinAlpha is the 1-bit alpha cached at the end of Process.
		/// </summary>
		private IppImage _source;
		private IppImage _sourceResized;
		private IppImage _originalBinAlpha;

		private AlphaProgressNotificationEventHandler _evtAlphaUpdated;
		private PropertyChangedEventHandler _evtPropertyChanged;
		private GrabCutProgressNotificationEventHandler _evtProgressNotification;

		private int[] _processedCountIn = new int[256];

		public GrabCutEngine(BitmapSource source, double quality = 0.25, int radius = 0)
		{
			if (source is null) throw new ArgumentNullException(nameof(source));
			// Both working images are three-channel 8-bit, so only Rgb24 input is accepted.
			if (source.Format != PixelFormats.Rgb24) throw new ArgumentOutOfRangeException($"{nameof(source)}.{nameof(source.Format)}");
			_quality = quality;
			_radius = radius;

			if (source.TryGetBuffer(out nint pSource, out int stride))
				_source = new IppImage(source.PixelWidth, source.PixelHeight, IppFormat.ippFormat_8u_C3, pSource, stride);

			// The ratio scales the area to about 0.25 + 0.75 × Quality megapixels. For example,
			// Quality 0.25 on a 4000×3000 image gives sqrt(0.4375 / 12) ≈ 0.191, so the working
			// image is 764×573.
			double resizeRatio = Math.Min(1.0, Math.Sqrt((0.25d + 0.75d * this.Quality) / this.Megapixels));
			// Ratios of 0.9 or more keep full resolution and share _source rather than allocating
			// a near-identical copy.
			if (resizeRatio < 0.9d)
			{
				_sourceResized = new IppImage((int)Math.Ceiling(this.PixelWidth * resizeRatio), (int)Math.Ceiling(this.PixelHeight * resizeRatio), IppFormat.ippFormat_8u_C3);
				IPP.ResizeSuper_8u_C3R(_source, _source.Size, _source.Stride, _sourceResized, _sourceResized.Size, _sourceResized.Stride);
			}
			else _sourceResized = _source;
		}

		bool IsResized()
		{
			return _sourceResized != _source;
		}

		public int PixelWidth { get { return _source.Width; } }
		public int PixelHeight { get { return _source.Height; } }
		public double Megapixels { get { return _source.Width * _source.Height / (double)1e6; } }
		public Int32Size Size { get { return new Int32Size(_source.Width, _source.Height); } }
		public Int32Rect Bounds { get { return new Int32Rect(0, 0, _source.Width, _source.Height); } }

		public void Process(CancellationToken token, nint pMask, int maskStride, nint pAlpha, int alphaStride)
		{
			// Both caller buffers are wrapped at full source size as 8-bit single-channel images;
			// pMask holds labels and pAlpha receives the result.
			IppImage mask = new IppImage(_source.Width, _source.Height, IppFormat.ippFormat_8u_C1, pMask, maskStride);
			IppImage alpha = new IppImage(_source.Width, _source.Height, IppFormat.ippFormat_8u_C1, pAlpha, alphaStride);
			Process(token, mask, alpha);
		}

		public IppImage CreateGMM()
		{
			// Each call allocates a fresh colour model; GrabCut makes one for background and one
			// for foreground, and disposes both after iterating.
			return new IppImage(1, 65, IppFormat.ippFormat_32f_C2);
		}

		/// <summary>
		/// Rewrites the label mask inside roiRect in place into 0/255 alpha, using shortcuts when
		/// the label counts already decide the result.
		/// </summary>
		private GrabCutStatus GrabCut(CancellationToken token, IppImage image, IppImage mask, Int32Rect roiRect, int iterCount, double cur, double step)
		{
			int[] counts = new int[4];
			GCHandle hCounts = GCHandle.Alloc(counts, GCHandleType.Pinned);
			// Counts how many pixels in the region carry each of the four labels.
			IPP.Histogram_8u_C1R(mask, mask.Stride, roiRect, hCounts.AddrOfPinnedObject(), IntPtr.Zero, 5, 0f, 4f, true);
			hCounts.Free();

			if (token.IsCancellationRequested) return GrabCutStatus.Cancelled;

			int maskPixelCount = roiRect.Width * roiRect.Height;

			// A sum below the region area means that some bytes lie outside 0..3, for example 255s
			// from a scaled-up alpha.
			if (counts.Sum() != maskPixelCount)
			{
				// With no hard label at all, nothing anchors background, so the whole region
				// becomes foreground.
				if (counts[GC_BGD] == 0 && counts[GC_FGD] == 0)
				{
					IPP.Set_8u_C1R(0xFF, mask, mask.Stride, roiRect);
					return GrabCutStatus.Optimal;
				}
				else
				{
					// Out-of-range bytes become the probable label of the less common hard side.
					// For example, 60 zeros, no ones and 40 bytes of 255 give 40 pixels of label
					// 3. A recount follows because the shortcuts below read counts.
					if (counts[GC_BGD] > counts[GC_FGD]) MapMaskValues(mask, FOREGROUND_ERASE_MASK, roiRect);
					else MapMaskValues(mask, BACKGROUND_ERASE_MASK, roiRect);
					counts = new int[4];
					GCHandle h = GCHandle.Alloc(counts, GCHandleType.Pinned);
					IPP.Histogram_8u_C1R(mask, mask.Stride, roiRect, h.AddrOfPinnedObject(), IntPtr.Zero, 5, 0f, 4f, true);
					h.Free();
				}
			}

			// Up to five pixels of the other side are tolerated. For example, 9,996
			// background-type pixels in a 10,000-pixel region fill the region with 0 without
			// fitting models. When no probable label is present, the mask is left as it is.
			if (counts[GC_BGD] + counts[GC_PR_BGD] >= maskPixelCount - 5)
			{
				if (counts[GC_PR_BGD] != 0 || counts[GC_PR_FGD] != 0)
					IPP.Set_8u_C1R(0x00, mask, mask.Stride, roiRect);
				return GrabCutStatus.Optimal;
			}
			else if (counts[GC_FGD] + counts[GC_PR_FGD] >= maskPixelCount - 5)
			{
				// The same five-pixel tolerance on the foreground side fills the region with 255.
				IPP.Set_8u_C1R(0xFF, mask, mask.Stride, roiRect);
				return GrabCutStatus.Optimal;
			}
			else if (counts[GC_BGD] + counts[GC_FGD] == maskPixelCount)
			{
				// With only hard labels there is nothing to estimate, so the labels are converted
				// straight to alpha.
				MapMaskValues(mask, EVERY_OTHER_PIXEL, roiRect);
				return GrabCutStatus.Optimal;
			}

			if (token.IsCancellationRequested) return GrabCutStatus.Cancelled;

			IppImage bgdModel = CreateGMM();
			IppImage fgdModel = CreateGMM();

			// Init builds both models from the mask, then each loop pass calls Eval once; an
			// iterCount of 5 gives one init and four evaluations, with fewer if the token fires.
			GrabCutInit(image, mask, roiRect, bgdModel, fgdModel);

			for (int n = 1; n < iterCount && !token.IsCancellationRequested; n++)
			{
				cur += step;
				GrabCutEval(image, mask, roiRect, bgdModel, fgdModel);
			}
			bgdModel.Dispose();
			fgdModel.Dispose();

			if (token.IsCancellationRequested) return GrabCutStatus.Cancelled;

			// The final labels become 0/255 alpha, so callers receive alpha rather than labels.
			MapMaskValues(mask, EVERY_OTHER_PIXEL, roiRect);

			if (token.IsCancellationRequested) return GrabCutStatus.Cancelled;

			return GrabCutStatus.Partial;
		}

		public void GrabCutInit(IppImage image, IppImage mask, Int32Rect roiRect, IppImage bgdModel, IppImage fgdModel)
		{
			CV.GrabCutInit_8u_C3C1R(image, image.Stride, mask, mask.Stride, roiRect, bgdModel, fgdModel, 1);
		}

		public void GrabCutEval(IppImage image, IppImage mask, Int32Rect roiRect, IppImage bgdModel, IppImage fgdModel)
		{
			CV.GrabCutEval_8u_C3C1R(image, image.Stride, mask, mask.Stride, roiRect, bgdModel, fgdModel, 1);
		}

		public void Process(CancellationToken token, IppImage originalMask, IppImage alpha)
		{
			// The previous cache is dropped first, so HasCachedAlpha stays false while the work
			// runs and after an early Cancelled return.
			_originalBinAlpha?.Dispose();
			_originalBinAlpha = null;

			int gmmCount = 5;
			// One pass each for mask preparation and GrabCut, plus one for the edge pass when
			// Radius > 0 and one when the image was downsampled; for example Radius 3 on a resized
			// image gives 4.
			int totalProgressPasses = 2 + (Radius > 0 ? 1 : 0) + (this.IsResized() ? 1 : 0);

			IppImage resizedMask = null;

			this.RaiseProgressNotification(GrabCutProgressOperation.PrepareMask, totalProgressPasses);

			GrabCutStatus ret = GrabCutStatus.BadResult;

			if (!this.IsResized())
			{
				// The labels are copied into alpha so that GrabCut can work on alpha in place and
				// originalMask stays unchanged.
				IPP.Copy_8u_C1R(originalMask, originalMask.Stride, alpha, alpha.Stride, alpha.Bounds);
				ret = GrabCut(token, _sourceResized, alpha, alpha.Bounds, gmmCount, 0d, 1d / (gmmCount - 1d));
			}
			else
			{
				int sourceResizedWidth = _sourceResized.Width;
				int sourceResizedHeight = _sourceResized.Height;
				resizedMask = new IppImage(sourceResizedWidth, sourceResizedHeight, IppFormat.ippFormat_8u_C1);
				// Nearest-neighbour sampling keeps every byte an exact label; blending would
				// create values outside 0..3.
				IPP.ResizeNearest_8u_C1R(originalMask, this.Size, originalMask.Stride, resizedMask, resizedMask.Size, resizedMask.Stride);

				ret = GrabCut(token, _sourceResized, resizedMask, resizedMask.Bounds, gmmCount, 0d, 1d / (gmmCount - 1d));
			}

			// RaiseProgressNotification returns true when a handler set Cancel; that skips every
			// later step but still caches whatever alpha holds.
			if (!this.RaiseProgressNotification(GrabCutProgressOperation.GrabCut, totalProgressPasses))
			{
				// Optimal means the coarse result is already final, so it is only scaled up and the
				// tile pass and edge pass are skipped. Cancelled stops all work.
				if (ret == GrabCutStatus.Cancelled)
				{
					// On a token cancel, the method leaves without caching the binary alpha.
					resizedMask?.Dispose();

					return;
				}

				if (ret == GrabCutStatus.Optimal)
				{
					// An Optimal result is already final, so it is only scaled up to full size
					// when a smaller working image was used.
					if (this.IsResized())
						IPP.ResizeLinear_8u_C1R(resizedMask, resizedMask.Size, resizedMask.Stride, alpha, alpha.Size, alpha.Stride);
				}
				else if (!this.RaiseProgressNotification(GrabCutProgressOperation.GrabCut, totalProgressPasses, 1d))
				{
					// At full resolution, alpha already holds the result of the single GrabCut
					// run.
					if (!this.IsResized())
					{
						resizedMask?.Dispose();
						resizedMask = null;
					}
					else
					{
						// Linear scaling produces 0..255 ramps. At the tile stage, GrabCut keeps
						// the exact zeros as hard background and turns other bytes above 3 into
						// probable labels, so the full-resolution pass refines the coarse edges.
						IPP.ResizeLinear_8u_C1R(resizedMask, resizedMask.Size, resizedMask.Stride, alpha, alpha.Size, alpha.Stride);
						resizedMask?.Dispose();
						resizedMask = null;

						// Tiles cover only the box around nonzero alpha, so fully transparent
						// margins are not processed.
						Int32Rect bounds = GetTightAlphaBounds(alpha);
						// For example, a 3000×2000 alpha with TileSize 256 gives round(11.72) = 12
						// by round(7.81) = 8, that is 96 tiles.
						int tileCountX = (int)Math.Max(1.0, Math.Round(alpha.Width / (double)TileSize));
						int tileCountY = (int)Math.Max(1.0, Math.Round(alpha.Height / (double)TileSize));
						// A single tile is split in two along the longer side.
						if (tileCountX == 1 && tileCountY == 1)
						{
							if (alpha.Width <= alpha.Height) tileCountY = 2;
							else tileCountX = 2;
						}
						int processed = 0;
						// Tile size is the ceiling of the bounds divided by the tile count; for
						// example, bounds 1001 wide over 4 tiles gives 251.
						int h = (bounds.Height + tileCountY - 1) / tileCountY;
						int w = (bounds.Width + tileCountX - 1) / tileCountX;
						int total = tileCountX * tileCountY;
						// With a degree of one, tiles run one after another, so overlapping
						// inflated tiles writing alpha and the shared ret are never used at the
						// same time.
						Parallel.For(0, total, new ParallelOptions { MaxDegreeOfParallelism = 1 }, (index, state) =>
						{
							if (token.IsCancellationRequested) { state.Stop(); return; }

							int localProcessed = Interlocked.Increment(ref processed);

							// The tile index is row-major; for example, index 13 with 12 columns
							// is row 1, column 1.
							int ty = index / tileCountX;
							int tx = index % tileCountX;
							Int32Rect rect = new Int32Rect(bounds.X + tx * w, bounds.Y + ty * h, w, h);
							// Inflating gives each tile context across its seams, and clipping
							// keeps the rectangle inside alpha, which the pointer loops in
							// MapMaskValues need.
							rect = rect.Inflate(GrabCutEngine.EdgeInflation(TileSize)).Intersect(alpha.Bounds);
							// The tile pass uses the full-resolution _source, unlike the coarse
							// pass.
							ret = GrabCut(token, _source, alpha, rect, gmmCount, 0d, 1d / (gmmCount - 1d));
							if (ret == GrabCutStatus.Cancelled) { state.Stop(); return; }

							if (Radius > 0)
							{
								RefineAlphaEdges(alpha, Radius, rect);
							}

							// The view is refreshed once, either after the last tile or when the
							// loop is stopping.
							if (localProcessed >= total || state.ShouldExitCurrentIteration)
							{
								alpha.Invalidate();
								this.RaiseAlphaUpdated();
							}
						});
					}

					// A fresh notification lets a handler cancel before the whole-image edge pass.
					if (!this.RaiseProgressNotification(GrabCutProgressOperation.GrabCut, totalProgressPasses, 1d))
					{
						// RefineAlphaEdges returns at once when Radius is 0 or less.
						RefineAlphaEdges(alpha, Radius);
					}
				}
			}

			resizedMask?.Dispose();

			// Width is in bytes for one bit per pixel; for example, 1001 pixels need 126 bytes.
			int cw = (alpha.Width + 7) / 8;
			int ch = alpha.Height;
			IppFormat f = alpha.Format;

			_originalBinAlpha = new IppImage(cw, ch, f);
			// Alpha is thresholded at 128, so the cache keeps only a hard mask, which RefineEdges
			// expands back to 0/255.
			IPP.GrayToBin_8u1u_C1R(alpha, alpha.Stride, _originalBinAlpha, _originalBinAlpha.Stride, 0, alpha.Bounds, 128);
		}

		/// <summary>
		/// Expands the cached binary alpha into a new full-size 0/255 image owned by the caller,
		/// and runs the edge pass with visibleRect as the priority region. It needs HasCachedAlpha
		/// to be true.
		/// </summary>
		public IppImage RefineEdges(int radius, Int32Rect visibleRect = default)
		{
			IppImage alpha = new IppImage(_source.Width, _source.Height, IppFormat.ippFormat_8u_C1);
			IPP.BinToGray_1u8u_C1R(_originalBinAlpha, _originalBinAlpha.Stride, 0, alpha, alpha.Stride, alpha.Bounds, 0, 255);
			RefineAlphaEdges(alpha, radius, visibleRect);
			return alpha;
		}

		public bool HasCachedAlpha { get { return _originalBinAlpha != null; } }

		public event AlphaProgressNotificationEventHandler AlphaUpdated
		{
			add
			{
				// Lock-free subscribe: the current delegate is combined with the new one and
				// stored only if the field has not changed in between; otherwise the loop retries
				// with the newer value. Remove works the same way.
				var h = this._evtAlphaUpdated;
				AlphaProgressNotificationEventHandler a;
				do
				{
					a = h;
					var b = (AlphaProgressNotificationEventHandler)Delegate.Combine(a, value);
					h = Interlocked.CompareExchange(ref this._evtAlphaUpdated, b, a);
				} while (h != a);
			}
			remove
			{
				var h = this._evtAlphaUpdated;
				AlphaProgressNotificationEventHandler a;
				do
				{
					a = h;
					var b = (AlphaProgressNotificationEventHandler)Delegate.Remove(a, value);
					h = Interlocked.CompareExchange(ref this._evtAlphaUpdated, b, a);
				} while (h != a);
			}
		}

		private void RefineAlphaEdges(IppImage alpha, int radius, Int32Rect maskRect = default)
		{
			int totalPasses = 1;
			// A radius of 0 or less means no edge pass and no notifications.
			if (radius <= 0) return;

			int tileCountX;
			int tileCountY;

			Int32Rect imageRect = alpha.Bounds;

			int processed = 0;
			int total;
			int tileSize = 512;
			// For example, a 3000×2000 alpha gives 6 by 4 tiles of 500×500 before each is inflated
			// by radius.
			tileCountX = (int)Math.Max(1.0, Math.Round(alpha.Width / (double)tileSize));
			tileCountY = (int)Math.Max(1.0, Math.Round(alpha.Height / (double)tileSize));
			int tileWidth = (imageRect.Width + tileCountX - 1) / tileCountX;
			int tileHeight = (imageRect.Height + tileCountY - 1) / tileCountY;
			total = tileCountX * tileCountY;

			//Enqueue tiles that have the ROI first, to improve the preview responsiveness of the app.
			List<Int32Rect> intersecting = new List<Int32Rect>();
			List<Int32Rect> notIntersecting = new List<Int32Rect>();

			// Both the default rectangle and Empty mean that no priority region was given.
			bool hasROI = maskRect != default && maskRect != Int32Rect.Empty;

			for (int n = 0; n < total; n++)
			{
				int ty = n / tileCountX;
				int tx = n % tileCountX;

				Int32Rect rect = new Int32Rect(imageRect.X + tx * tileWidth, imageRect.Y + ty * tileHeight, tileWidth, tileHeight);
				// Inflating by the radius keeps each tile's edge work from stopping at its seams;
				// clipping keeps it inside the image.
				rect = rect.Inflate(radius);
				rect = rect.Intersect(alpha.Bounds);

				if (hasROI && rect.IntersectsWith(maskRect))
					intersecting.Add(rect);
				else notIntersecting.Add(rect);
			}

			int prioritizedTileCount = intersecting.Count;
			intersecting.AddRange(notIntersecting);
			if (hasROI) notIntersecting.Sort((first, second) => ReductionTargetDistanceFromMask(first, maskRect) - ReductionTargetDistanceFromMask(second, maskRect));

			// A cancel at 0% ends the pass before any tile runs.
			if (this.RaiseProgressNotification(GrabCutProgressOperation.RefineEdges, totalPasses, 0d)) return;
			float lastReported = 0.01f;
			Parallel.For(0, total, (n, state) =>
			{
				int localProcessed = Interlocked.Increment(ref processed);

				// The view is refreshed when the last tile completes or the loop is stopping.
				if (localProcessed >= total || state.ShouldExitCurrentIteration)
				{
					alpha.Invalidate();
					this.RaiseAlphaUpdated();
				}

				float progress = (float)localProcessed / total;
				// A report goes out only when progress has moved more than 1% since the last one;
				// with 24 tiles each step is about 4.2%, so every completion reports. A cancel
				// stops the loop.
				if (progress - lastReported > 0.01f)
				{
					if (this.RaiseProgressNotification(GrabCutProgressOperation.RefineEdges, totalPasses, progress))
					{
						state.Stop();
					}
					else lastReported = progress;
				}
			});
		}

		/// <summary>
		/// Scans every byte for nonzero alpha and returns the box around it; for example, nonzero
		/// pixels only at (10,5) and (20,8) give (10,5,11,4).
		/// </summary>
		private unsafe Int32Rect GetTightAlphaBounds(IppImage alpha)
		{
			int x;
			int y;

			int tightX1 = alpha.Width - 1;
			int tightY1 = alpha.Height - 1;
			int tightX2 = 0;
			int tightY2 = 0;

			for (y = 0; y < alpha.Height; ++y)
			{
				var rowToLightUp = (byte*)alpha.GetBuffer(0, y);
				bool hasColumn = false;
				for (x = 0; x < alpha.Width; ++x)
				{
					if (*rowToLightUp++ != 0)
					{
						if (x < tightX1) tightX1 = x;
						if (x > tightX2) tightX2 = x;
						hasColumn = true;
					}
				}
				if (hasColumn)
				{
					if (y < tightY1) tightY1 = y;
					if (y > tightY2) tightY2 = y;
				}
			}
			return new Int32Rect(tightX1, tightY1, tightX2 - tightX1 + 1, tightY2 - tightY1 + 1);
		}

		private unsafe void MapMaskValues(IppImage alphaMask, byte[] valueMap, Int32Rect maskRect = default)
		{
			// A default rectangle means the whole image; any other rectangle must lie inside the
			// image because rows are read through raw pointers.
			if (maskRect == default) maskRect = alphaMask.Bounds;

			for (int y = 0; y < maskRect.Height; ++y)
			{
				byte* rowToErase = (byte*)alphaMask.GetBuffer(maskRect.X, maskRect.Y + y);
				for (int x = 0; x < maskRect.Width; ++x)
				{
					*rowToErase = valueMap[*rowToErase];
					++rowToErase;
				}
			}
		}

		private unsafe void HandleForegroundErase(IppImage alphaMask, IppImage maskChanges, byte[] binaryPixelToErase, Int32Rect maskRect = default)
		{
			if (maskRect == default) maskRect = alphaMask.Bounds;

			for (int y = 0; y < maskRect.Height; ++y)
			{
				byte* rowToErase = (byte*)alphaMask.GetBuffer(maskRect.X, maskRect.Y + y);
				byte* rowToStore = (byte*)maskChanges.GetBuffer(maskRect.X, maskRect.Y + y);
				for (int x = 0; x < maskRect.Width; ++x)
				{
					*rowToStore++ = binaryPixelToErase[*rowToErase++];
				}
			}
		}

		public bool CanErase => true;
		public bool CanForeground => true;
		public bool CanBackground => true;
		/// <summary>
		/// These setters raise only on a real change, and listeners receive keys such as
		/// GRABCUT_QUALITY as PropertyName, not the property names.
		/// </summary>
		public double Quality
		{
			get => this._quality;
			set
			{
				if (value == this._quality) return;
				this._quality = value;
				this.RaiseQualityChanged();
			}
		}
		public int Radius
		{
			get => this._radius;
			set
			{
				if (value == this._radius) return;
				this._radius = value;
				this.RaiseRadiusChanged();
			}
		}
		public int TileSize
		{
			get => this._tileSize;
			set
			{
				if (value == this._tileSize) return;
				this._tileSize = value;
				this.RaiseTileSizeChanged();
			}
		}
		public int WorkingSize
		{
			get => this._sourceSize;
			set
			{
				if (value == this._sourceSize) return;
				this._sourceSize = value;
				this.RaiseWorkingSizeChanged();
			}
		}

		void RaiseWorkingSizeChanged()
		{
			this.RaisePropertyChanged("GRABCUT_SOURCE_SIZE");
		}

		void RaiseTileSizeChanged()
		{
			this.RaisePropertyChanged("GRABCUT_TILE_SIZE");
		}

		void RaiseQualityChanged()
		{
			this.RaisePropertyChanged("GRABCUT_QUALITY");
		}

		void RaiseRadiusChanged()
		{
			this.RaisePropertyChanged("GRABCUT_EDGE_RADIUS");
		}

		void RaiseAlphaUpdated()
		{
		}

		private bool RaiseProgressNotification(GrabCutProgressOperation operation, int totalPasses, double? progress = null)
		{
			// The handlers share one args object, so any of them can set Cancel; with no
			// subscriber the result is false.
			var args = new GrabCutProgressNotificationEventArgs(operation, totalPasses, progress);
			var evt = this._evtProgressNotification;
			evt?.Invoke(this, args);
			return args.Cancel;
		}

		private unsafe Int32Rect HandleAdaptiveErase(nint maskHandle, int maskStride, Int32Rect bounds)
		{
			maskHandle += bounds.Y * maskStride + bounds.X;

			const int BG = 0;

			int x;
			int y;

			int tightX1 = bounds.Width - 1;
			int tightY1 = bounds.Height - 1;
			int tightX2 = 0;
			int tightY2 = 0;

			for (y = 0; y < bounds.Height; ++y)
			{
				byte* rowToLightUp = (byte*)(maskHandle + y * maskStride);
				bool hasColumn = false;
				for (x = 0; x < bounds.Width; ++x)
				{
					if (*rowToLightUp++ != BG)
					{
						if (x < tightX1) tightX1 = x;
						if (x > tightX2) tightX2 = x;
						hasColumn = true;
					}
				}
				if (hasColumn)
				{
					if (y < tightY1) tightY1 = y;
					if (y > tightY2) tightY2 = y;
				}
			}

			return new Int32Rect(bounds.X + tightX1, bounds.Y + tightY1, tightX2 - tightX1 + 1, tightY2 - tightY1 + 1);
		}

		#region PropertyChanged
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				// Same compare-and-swap retry as AlphaUpdated.
				var h = this._evtPropertyChanged;
				PropertyChangedEventHandler a;
				do
				{
					a = h;
					var b = (PropertyChangedEventHandler)Delegate.Combine(a, value);
					h = Interlocked.CompareExchange(ref this._evtPropertyChanged, b, a);
				} while (h != a);
			}
			remove
			{
				var h = this._evtPropertyChanged;
				PropertyChangedEventHandler a;
				do
				{
					a = h;
					var b = (PropertyChangedEventHandler)Delegate.Remove(a, value);
					h = Interlocked.CompareExchange(ref this._evtPropertyChanged, b, a);
				} while (h != a);
			}
		}
		protected void RaisePropertyChanged(string propertyName)
		{
			// Reading the field once means a handler removed concurrently cannot leave a null
			// between the check and the call.
			var evt = this._evtPropertyChanged;
			if (evt == null) return;
			evt(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion

		public void Dispose()
		{
		}

		public event GrabCutProgressNotificationEventHandler ProgressNotification
		{
			add
			{
				// Same compare-and-swap retry as the other events.
				GrabCutProgressNotificationEventHandler prevHandler = this._evtProgressNotification;
				GrabCutProgressNotificationEventHandler newHandler;
				do
				{
					newHandler = prevHandler;
					var added = (GrabCutProgressNotificationEventHandler)Delegate.Combine(newHandler, value);
					prevHandler = Interlocked.CompareExchange(ref this._evtProgressNotification, added, newHandler);
				} while (prevHandler != newHandler);
			}
			remove
			{
				GrabCutProgressNotificationEventHandler prevHandler = this._evtProgressNotification;
				GrabCutProgressNotificationEventHandler newHandler;
				do
				{
					newHandler = prevHandler;
					var added = (GrabCutProgressNotificationEventHandler)Delegate.Remove(newHandler, value);
					prevHandler = Interlocked.CompareExchange(ref this._evtProgressNotification, added, newHandler);
				} while (prevHandler != newHandler);
			}
		}
	}
}
