/*
 * Loads a source image, builds a pyramid of successively halved levels from it, and renders
 * settings into a tiled multi-scale bitmap. InitializePyramid caps the source so its Rgba64 buffer
 * fits below int.MaxValue bytes and converts it to ProPhoto RGB. It then measures the image into
 * analizeData, writes a bilateral-grid result into the alpha channel, and stores halvings with the
 * smallest level at index 0. Render calls CreateMultiScaleBitmap, which walks the pyramid from the
 * largest level down and sends each level through CreateRenderChain or RenderOriginalImage with a
 * matching scale. In this engine both paths only orient, crop and convert to the destination
 * format.
 */
using Calretec.Imaging;
using Calretec.Imaging.BitmapSources;
using Calretec.Imaging.Crop;
using Calretec.Imaging.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;

namespace Calretec.Engine.Models
{
	public class RenderingEngine : BaseRenderingEngine
	{
		/// <summary>
		/// Tile geometry for every MultiScaleBitmap built here: 512-pixel tiles overlapping by one
		/// pixel on each axis.
		/// </summary>
		public const int TileOverlap = 1;
		public const int TileSize = 512;
		public const double WorkingInvGamma = 1.8d;
		/// <summary>
		/// Written only by InitializePyramid, from the largest pyramid level before its alpha
		/// channel is rewritten.
		/// </summary>
		internal AnalizeData analizeData;

		/// <summary>Channel and luminance ranges of the source, measured when the pyramid is built.</summary>
		public AnalizeData Model => analizeData;
		protected double _surfaceBlurRadius;
		BitmapSource sources = new MemoryBitmap(1, 1, 96, 96, PixelFormats.Rgb128Float, null);

		/// <summary>
		/// Source dimensions are read from _SourceImage after the base constructor runs, so the
		/// base class must have loaded it by then. A thumbnail that fails to decode is shown in a
		/// message box and construction still completes.
		/// </summary>
		public RenderingEngine(String path, EventHandler<List<Exception>> readyDelegate)
			: base(path, readyDelegate)
		{
			DestinationPixelFormat = PixelFormats.Rgba64;

			// サムネイル画像が存在すれば読み込む
			string filename = PhotoFixHelper.GetThumbnailFileName(Path);
			if (File.Exists(filename))
			{
				try
				{
					// OnLoad caching reads the whole file during Create, so the thumbnail file is
					// not kept open afterwards.
					var decoder = BitmapDecoder.Create(new Uri(filename), BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.OnLoad);
					Thumbnail = new IppMemoryBitmap(decoder.Frames[0]);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.ToDebugString());
				}
			}
			SourcePixelWidth = _SourceImage.PixelWidth;
			SourcePixelHeight = _SourceImage.PixelHeight;
		}

		public byte[] AirlightEstimation { get; set; }

		public bool HasTransparency { get; set; }

		public bool IsConvertedToProPhotoRGB { get; set; }

		protected virtual MultiScaleBitmap CreateMultiScaleBitmap(Settings settings, ColorContext destinationColorContext, PixelFormat destinationFormat, bool before)
		{
			int maximumScale = ImagePyramid.Count - 1;
			double scale = 1.0;
			List<BitmapSource> sources = new List<BitmapSource>(maximumScale + 1);
			// Index 0 holds the smallest level, so the loop starts at the largest level with scale
			// 1 and halves the scale each step; inserting at 0 keeps the result ordered smallest
			// first. Example: three levels are rendered at scales 1, 0.5 and 0.25.
			for (int i = maximumScale; i >= 0; i--)
			{
				BitmapSource source = null;
				if (!before)
				{
					source = CreateRenderChain(ImagePyramid[i], settings, scale, null, destinationFormat, false);
				}
				else
				{
					source = RenderOriginalImage(ImagePyramid[i], settings, scale, null, destinationFormat);
				}

				// A level that renders to null or to zero size stops the walk, so all smaller
				// levels are left out and the bitmap holds only the larger ones already collected.
				if (source == null || source.PixelWidth == 0 || source.PixelHeight == 0)
					break;

				// Freezing makes each rendered level read-only and usable across threads.
				source.Freeze();
				sources.Insert(0, source);
				scale *= 0.5;
			}
			MultiScaleBitmap bitmap = new MultiScaleBitmap(sources, TileSize, TileSize, TileOverlap, TileOverlap);
			bitmap.Freeze();
			return bitmap;
		}

		ColorMatrixBitmap ApplyColorMatrix(BitmapSource source, ref ColorMatrix transform, CodePath codePath, bool saturate)
		{
			// An existing ColorMatrixBitmap is reused: its matrix is multiplied by the new
			// transform and its code path and saturate flag are overwritten, so consecutive matrix
			// steps collapse into a single stage instead of stacking bitmaps.
			if (source is ColorMatrixBitmap)
			{
				((ColorMatrixBitmap)source).Transform *= transform;
				((ColorMatrixBitmap)source).CodePath = codePath;
				((ColorMatrixBitmap)source).Saturate = saturate;
				return (ColorMatrixBitmap)source;					
			}
			else
			{
				return new ColorMatrixBitmap(source, transform, codePath, saturate);
			}
		}

		/// <summary>
		/// The render chain for one pyramid level. This engine only orients, crops and converts the
		/// source (as for the before image); the editor engines override it with the full chain
		/// of adjustments.
		/// </summary>
		public virtual BitmapSource CreateRenderChain(BitmapSource source, Settings settings, double scale, ColorContext destinationColorContext, PixelFormat destinationFormat, bool renderTexts, bool applyWatermark = false)
		{
			return RenderOriginalImage(source, settings, scale, destinationColorContext, destinationFormat);
		}

		public override BitmapSource CreateThumbnailChain(BitmapSource source, Settings settings, double scale, ColorContext destinationColorContext, PixelFormat destinationFormat, bool renderTexts, bool applyWatermark = false)
		{
			source = CreateRenderChain(source, settings, scale, destinationColorContext, destinationFormat, renderTexts, applyWatermark);
			// A chroma-key stage at the end of the chain is removed, so the thumbnail shows that
			// stage's input.
			if (source is ChromaKeyBitmap)
			{
				return ((ChromaKeyBitmap)source).Source;
			}
			return source;
		}

		protected override void DisposeManagedResources()
		{
			base.DisposeManagedResources();
			// Each level is cast to IDisposable by the foreach, so every entry placed in
			// ImagePyramid must implement it.
			foreach (IDisposable source in ImagePyramid)
				source.Dispose();
			if (CropImage != null)
			{
				var cropDisposable = CropImage as IDisposable;
				cropDisposable.Dispose();
				CropImage = null;
			}
			if (OriginalCropImage != null)
			{
				var originalCropDisposable = OriginalCropImage as IDisposable;
				originalCropDisposable.Dispose();
				OriginalCropImage = null;
			}

			// Clearing and nulling after disposal keeps later calls from reaching disposed bitmaps
			// through these properties.
			ImagePyramid.Clear();
			SourceImage = null;
			RenderedImage = null;
			RenderedImage2 = null;

			if (_stream != null)
			{
				_stream.Close();
				_stream.Dispose();
			}
		}

		protected override void InitializePyramid(CancellationToken token)
		{
			token.ThrowIfCancellationRequested();

			BitmapSource source = _SourceImage;
			// Rgba64 uses 8 bytes per pixel, and halving repeats until the whole buffer is below
			// int.MaxValue bytes. Example: 20000 x 15000 needs 2.4e9 bytes, so one halving to
			// 10000 x 7500 (6e8 bytes) is enough.
			while (((long)source.PixelWidth * (long)source.PixelHeight * 8L >= int.MaxValue))
			{
				source = new TransformedBitmap(source, new ScaleTransform(0.5, 0.5));
			}

			source = (source.Format == PixelFormats.Cmyk32
				? new FormatConvertedBitmap(source, PixelFormats.Rgba64, null, 0.0)
				: new FormatConvertedBitmap(source, PixelFormats.Rgba64, null, 0.0));

			// The level count comes from the capped size, so a halved source also yields fewer
			// pyramid levels.
			int maximumScale = MultiScaleBitmap.GetMaximumLevel(source.PixelWidth, source.PixelHeight);

			ImagePyramid = new List<BitmapSource>(maximumScale + 1);
			// Converts from the source's ICC profile into ProPhoto RGB at Rgba64; the pyramid data
			// is ProPhoto from here on.
			source = new ColorTransformedBitmap(source, _sourceICCProfile, ColorSpaces.ProPhotoRGB, PixelFormats.Rgba64);

			MemoryBitmap srcBitmap = null;
			try
			{
				// Builds the chain into memory. An out-of-memory failure propagates without being
				// recorded, while any other failure is first added to Errors; both abort the
				// build.
				srcBitmap = new MemoryBitmap(source, 64, new Int32Size(32, 32));
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception ex)
			{
				Errors.Add(ex);
				throw;
			}

			if (srcBitmap == null)
				return;

			srcBitmap.Freeze();
			Int32Size size = new Int32Size(srcBitmap.PixelWidth, srcBitmap.PixelHeight);
			unsafe
			{
				// Statistics come from the full-resolution level only and are taken before the
				// alpha pass below changes the buffer.
				SSE.ImageAnalyze_Rgba64_SSE2(srcBitmap.Buffer, srcBitmap.Stride, ref size, out AnalizeData _analizeData);
				analizeData = _analizeData;
			}

			// Spacing is 2% of what Diagonal() returns, rounded, with a floor of 2. Example: 5000
			// gives 100, while 60 gives 1.2, which rounds to 1 and is raised to 2.
			double space = Math.Max(2, Math.Round(source.Diagonal() * 0.02));

			var dstSize = new Int32Size(source.PixelWidth, source.PixelHeight);
			unsafe
			{
				// Rewrites the alpha channel of the in-memory buffer in place, so the stored
				// full-size level carries the bilateral-grid result in alpha.
				SSE.ImageBilateralGridToAlpha_Rgba64_ProPhotoRGB(srcBitmap.Buffer, srcBitmap.Stride, ref dstSize, (float)space, 0.15f);
			}
			srcBitmap.Freeze();
			this.ImagePyramid.Insert(0, srcBitmap);

			double cropScale = 1.0;
			// Each pass halves the current smallest level and puts it in front, so index 0 stays
			// the smallest and the full-size level ends at index maximumScale. When maximumScale
			// is 0 the loop does not run and OriginalCropImage is not set here.
			for (int level = maximumScale - 1; level >= 0; level--)
			{
				token.ThrowIfCancellationRequested();

				srcBitmap = new MemoryBitmap(new SuperResizedBitmap(this.ImagePyramid[0], 0.5), 64, new Int32Size(32, 32));
				srcBitmap.Freeze();
				// OriginalCropImage comes from the first level whose long edge is at most 1600,
				// checked before that level is halved, and CropScale records that level's scale
				// relative to full size. Example: a 6000-pixel edge is checked at 6000, 3000 and
				// then 1500, which is the first to qualify, so CropScale is 0.25.
				if (OriginalCropImage == null && this.ImagePyramid[0].LongEdge() <= 1600)
				{
					var initBmp = new MemoryBitmap(this.ImagePyramid[0], 16);
					initBmp.Freeze();
					CropScale = cropScale;
					OriginalCropImage = initBmp;
				}
				cropScale *= 0.5;

				this.ImagePyramid.Insert(0, srcBitmap);
			}
			IsConvertedToProPhotoRGB = false;
		}

		protected override BitmapSource Render(Settings settings, CancellationToken ct, bool before)
		{
			try
			{
				ct.ThrowIfCancellationRequested();
				return CreateMultiScaleBitmap(settings, null, PixelFormats.Default, before);
			}
			catch (Exception ex)
			{
				// Cancellation is rethrown as OperationCanceledException; any other failure is
				// swallowed and the render yields null.
				if (ex != null && ct.IsCancellationRequested)
				{
					ct.ThrowIfCancellationRequested();
				}
				return null;
			}
		}

		public virtual BitmapSource RenderOriginalImage_old(BitmapSource source, Settings settings, double scale, ColorContext destinationColorContext, PixelFormat destinationFormat)
		{
			// Differs from RenderOriginalImage by unwrapping the float conversion when its input
			// was Rgba64, and by converting with ColorSpaceConvertedBitmap. It picks the output
			// profile by whether the destination profile URI contains "2198".
			bool swap = settings.Orientation.IsActive && (settings.Orientation.Rotate % 180) != 0;
			int w = swap ? this.SourcePixelHeight : this.SourcePixelWidth;
			int h = !swap ? this.SourcePixelHeight : this.SourcePixelWidth;

			if (destinationColorContext == null)
			{
				destinationColorContext = ColorContextHelper.sRgbColorContext;
			}
			if (destinationFormat == PixelFormats.Default)
			{
				destinationFormat = PixelFormats.Bgr32;
			}

			if (settings.Orientation.IsActive && !settings.Orientation.IsIdentity)
			{
				source = new RotateFlipBitmapOld(source, settings.Orientation.Rotate, settings.Orientation.FlipX, settings.Orientation.FlipY);
			}

			source = new IppFormatConvertedBitmap(source, PixelFormats.Rgba128Float);

			if (settings.Crop.IsActive && !settings.Crop.IsIdentity)
			{
				Matrix transform = Matrix.Identity;
				transform.Scale(w * scale, h * scale);
				var rect = settings.Crop.CropRect;
				System.Windows.Point p0 = transform.Transform(settings.Crop.CropRect.TopLeft);
				Rect cropRect = new Rect(p0, transform.Transform(settings.Crop.CropRect.BottomRight));
				try
				{
					var ch = new CropHelper(source.PixelWidth, source.PixelHeight, (settings.Crop.Angle), cropRect);
					if (!settings.Crop.Angle.IsZero())
					{
						double angle = settings.Crop.Angle;
						source = new RotatedBitmap2(source, angle, new System.Windows.Int32Rect()) { CodePath = CodePath.ReferenceC, };
					}
					source = new CroppedBitmapEx(source, ch.CropRectInTransformedBoundsCoordinates);
					if (source is IppFormatConvertedBitmap)
					{
						IppFormatConvertedBitmap ipp = (IppFormatConvertedBitmap)source;
						if (ipp.Source.Format == PixelFormats.Rgba64)
							source = ipp.Source;
					}
					var isAdobeRGB = (destinationColorContext == null) || (destinationColorContext.ProfileUri != null && destinationColorContext.ProfileUri.OriginalString != null && destinationColorContext.ProfileUri.OriginalString.Contains("2198"));
					if (!isAdobeRGB)
					{
						source = new ColorSpaceConvertedBitmap(source, dng_space_sRGB.Instance, ColorSpaceConvertedBitmap.GetICCProfile(destinationColorContext), destinationFormat);
					}
					else
					{
						source = new ColorSpaceConvertedBitmap(source, dng_space_sRGB.Instance, dng_space_sRGB.Instance, destinationFormat);
					}
					return source;
				}
				catch (Exception)
				{
					return source;
				}
			}
			else
			{
				if (source is IppFormatConvertedBitmap)
				{
					IppFormatConvertedBitmap ipp = (IppFormatConvertedBitmap)source;
					if (ipp.Source.Format == PixelFormats.Rgba64)
						source = ipp.Source;
				}

				var isAdobeRGB = (destinationColorContext == null) || (destinationColorContext.ProfileUri != null && destinationColorContext.ProfileUri.OriginalString != null && destinationColorContext.ProfileUri.OriginalString.Contains("2198"));
				if (!isAdobeRGB)
				{
					source = new ColorSpaceConvertedBitmap(source, dng_space_sRGB.Instance, ColorSpaceConvertedBitmap.GetICCProfile(destinationColorContext), destinationFormat);
				}
				else
				{
					source = new ColorSpaceConvertedBitmap(source, dng_space_sRGB.Instance, dng_space_sRGB.Instance, destinationFormat);
				}
				return source;
			}
		}

		public virtual BitmapSource RenderOriginalImage(BitmapSource source, Settings settings, double scale, ColorContext destinationColorContext, PixelFormat destinationFormat)
		{
			//Rotate and crop
			bool swap90 = settings.Orientation.IsActive && (settings.Orientation.Rotate % 180) != 0;
			// Quarter turns swap width and height, and the crop rectangle is scaled by the
			// oriented size times scale. Example: a 6000 x 4000 source rotated 90 at scale 0.5
			// gives 2000 x 3000, so a crop corner at (0.1, 0.2) maps to (200, 600).
			int w = swap90 ? this.SourcePixelHeight : this.SourcePixelWidth;
			int h = !swap90 ? this.SourcePixelHeight : this.SourcePixelWidth;

			// A null context becomes sRGB and Default becomes Bgr32, which are the values Render's
			// path passes in.
			if (destinationColorContext == null)
				destinationColorContext = ColorContextHelper.sRgbColorContext;
			if (destinationFormat == PixelFormats.Default)
				destinationFormat = PixelFormats.Bgr32;

			if (settings.Orientation.IsActive && !settings.Orientation.IsIdentity)
			{
				source = new RotateFlipBitmapOld(source, settings.Orientation.Rotate, settings.Orientation.FlipX, settings.Orientation.FlipY);
			}

			// Rotation and cropping below work on Rgba128Float data.
			source = new IppFormatConvertedBitmap(source, PixelFormats.Rgba128Float);

			if (settings.Crop.IsActive && !settings.Crop.IsIdentity)
			{
				Matrix transform = Matrix.Identity;
				transform.Scale(w * scale, h * scale);
				var rect = settings.Crop.CropRect;
				System.Windows.Point p0 = transform.Transform(settings.Crop.CropRect.TopLeft);
				Rect cropRect = new Rect(p0, transform.Transform(settings.Crop.CropRect.BottomRight));

				try
				{
					// CropHelper maps the rectangle into the bounds of the rotated image. If it or
					// the rotate or crop stages throw, the oriented but uncropped float image is
					// returned, without the color conversion or the destination format.
					var ch = new CropHelper(source.PixelWidth, source.PixelHeight, (settings.Crop.Angle), cropRect);
					if (!settings.Crop.Angle.IsZero())
					{
						double angle = settings.Crop.Angle;
						source = new RotatedBitmap2(source, angle, new System.Windows.Int32Rect()) { CodePath = CodePath.ReferenceC, };
					}
					source = new CroppedBitmapEx(source, ch.CropRectInTransformedBoundsCoordinates);
				}
				catch (Exception)
				{
					return source;
				}
			}

			//ProPhotoRGB -> sRGB
			var m = ColorMatrix.Identity;
			// The matrix converts ProPhoto RGB at D50 to sRGB at D65 with no chromatic adaptation.
			// RGBToSRGBBitmap follows it, and the last stage converts to the destination format.
			m.ColorConvertion(ColorSpaceEnum.ProPhotoRGBNonLinear, Illuminant.D50, ColorSpaceEnum.sRGB, Illuminant.D65, AdaptationMethod.NoAdaption);
			source = ApplyColorMatrix(source, ref m, CodePath.ReferenceC, true);
			source = new RGBToSRGBBitmap(source);
			source = new IppFormatConvertedBitmap(source, destinationFormat);
			return source;
		}

		protected void Tile_ProgressPercentageChanged(Calretec.Imaging.BitmapSources.TileCachedBitmap sender, int args)
		{
			// Forwards a TileCachedBitmap's progress percentage as this engine's event; nothing is
			// raised when no handler is attached.
			if (ProgressPercentageChanged != null)
				ProgressPercentageChanged(this, args);
		}

		public event Calretec.Imaging.BitmapSources.TypedEventHandler<RenderingEngine, int> ProgressPercentageChanged;
	}
}
