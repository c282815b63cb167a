/*
 * Opens an image file, optionally first converting a DNG into a temporary 16-bit sRGB TIFF, and
 * decodes its first frame. It then picks the source colour profile, reads camera metadata and
 * applies the EXIF orientation, all inside the constructor. LoadAsync then runs InitializePyramid
 * on a background task and reports readiness through the Ready event and the constructor's
 * delegate. RenderAsync cancels any earlier render and calls Render twice, publishing
 * RenderedImage2, RenderedImage and RenderCompleted. Both tasks share one task scheduler, the
 * _syncObject lock and the current cancellation source; disposal waits for them before deleting
 * the temporary file.
 */
namespace Calretec.Engine.Models
{
    using Imaging;
    using Imaging.BitmapSources;
    using Imaging.Helpers;
    using Imaging.Xmp;
    using Calretec.Core;
    using Calretec.Core.MVVM;
    using Calretec.Controls.Threading;
    using System;
    using System.Collections.Generic;
    using System.Colorimetry;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public class BaseRenderingEngine : DisposableNotificationObject
	{
		/// <summary>
		/// Callback given to the constructor; LoadAsync invokes it right after the Ready event,
		/// with the same error list.
		/// </summary>
		protected EventHandler<List<Exception>>		_readyDelegate;
		/// <summary>
		/// Built once in the static constructor and shared by all instances; index 0 holds the
		/// smallest level and the last index holds the full-size image.
		/// </summary>
		protected static List<BitmapSource>			_watermarkPyramid;
		protected			int						_taskId;
		/// <summary>
		/// Stays open after construction because the frame is decoded lazily from it;
		/// InitializeTask closes it once the pyramid has been built.
		/// </summary>
		protected			Stream					_stream;
							internal XMP			_xmp;
							internal TIFF			_tiff;
							internal Calretec.Imaging.Xmp.EXIF			_exif;
		private				BitmapMetadata			_metadata;
		private				double?					_focalLength;
		private				double?					_fNumber;
		private				ushort?					_isoSpeed;
		private				double?					_exposureTime;
		private				string					_dateTaken;
		private				string					_camera;
		private				string					_lens;
		protected			ICCProfile				_sourceICCProfile;
		/// <summary>
		/// Collects load-time problems such as profile-parsing and TIFF metadata failures, and is
		/// passed as the argument of Ready.
		/// </summary>
		public				List<Exception>			Errors = new List<Exception>();
		public				List<ICCProfile>		OriginalColorProfiles = new List<ICCProfile>();
		private				List<ColorContext>		_sourceColorContexts = new List<ColorContext>();
		private				ColorContext			_sourceColorContext;
		private				bool					_isReady;
		protected			BitmapSource			_SourceImage;
		private				BitmapSource			_thumbnail;
		private				BitmapSource			_loupe;
		private				int						_sourcePixelWidth;
		private				int						_sourcePixelHeight;
		private				PixelFormat				_destinationPixelFormat;
		private				List<BitmapSource>		_imagePyramid;
		private				MultiScaleBitmap		_renderedImage;
		private				MultiScaleBitmap		_renderedImage2;
		private				BitmapSource			_originalCropImage;
		private				BitmapSource			_cropImage;
		private				double					_cropScale = 1.0;
		private				HistogramData			_histogram;
		private				bool					_isRendering;
		private				Task					_loadTask;
		private				Task					_renderTask;
		public				double					ThumbnailScale = 1;
		private				int						_bitDepth;
		private				int						_orientation;
		private				ICCProfile				_originalICCProfile;
		private				string					_path;
		private				string					_temppath;
		/// <summary>
		/// Load and render tasks are both queued on this one scheduler instance.
		/// </summary>
		protected readonly	TaskScheduler			_taskScheduler = new OrderedTaskScheduler();
							public	string			TempPath { get { return _temppath; } private set { _temppath = value; } }
		/// <summary>
		/// Replaced on every RenderAsync call, so its token always belongs to the most recent
		/// render request.
		/// </summary>
		protected			CancellationTokenSource	_currentCancellationTokenSource = new CancellationTokenSource();
		/// <summary>
		/// Guards IsReady, RenderedImage and RenderedImage2, which background tasks write while
		/// other threads read them.
		/// </summary>
		protected			object					_syncObject = new object();
		
		public int BitDepth { get { return _bitDepth; } private set { _bitDepth = value; } }
		public string Camera { get { return _camera; } set { this.SetAndRaisePropertyChanged(ref _camera, value); } }
		public BitmapSource CropImage { get { return _cropImage; } set { this.SetAndRaisePropertyChanged(ref _cropImage, value); } }
		public double CropScale { get { return _cropScale; } set { this.SetAndRaisePropertyChanged(ref _cropScale, value); } }
		public string DateTaken { get { return _dateTaken; } set { this.SetAndRaisePropertyChanged(ref _dateTaken, value); } }
		public PixelFormat DestinationPixelFormat { get { return _destinationPixelFormat; } set { this.SetAndRaisePropertyChanged(ref _destinationPixelFormat, value); } }
		public double? ExposureTime { get { return _exposureTime; } set { this.SetAndRaisePropertyChanged(ref _exposureTime, value); } }
		public double? FNumber { get { return _fNumber; } set { this.SetAndRaisePropertyChanged(ref _fNumber, value); } }
		public double? FocalLength { get { return _focalLength; } set { this.SetAndRaisePropertyChanged(ref _focalLength, value); } }
		public HistogramData Histogram { get { return _histogram; } set { this.SetAndRaisePropertyChanged(ref _histogram, value); } }
		public List<BitmapSource> ImagePyramid { get { return _imagePyramid; } set { this.SetAndRaisePropertyChanged(ref _imagePyramid, value); } }
		public ushort? ISOSpeed { get { return _isoSpeed; } set { this.SetAndRaisePropertyChanged(ref _isoSpeed, value); } }
		/// <summary>
		/// The setter raises PropertyChanged while _syncObject is still held, so handlers run
		/// inside the lock.
		/// </summary>
		public bool IsReady { get { lock (_syncObject) { return _isReady; } } internal set { lock (_syncObject) { this.SetAndRaisePropertyChanged(ref _isReady, value); } } }
		public bool IsRendering { get { return _isRendering; } set { this.SetAndRaisePropertyChanged(ref _isRendering, value); } }
		public string Lens { get { return _lens; } set { this.SetAndRaisePropertyChanged(ref _lens, value); } }
		public BitmapSource Loupe { get { return _loupe; } set { this.SetAndRaisePropertyChanged(ref _loupe, value); } }
		public BitmapMetadata Metadata { get { return _metadata; } set { this.SetAndRaisePropertyChanged(ref _metadata, value); } }
		/// <summary>
		/// Set from the orientation metadata tag; unlike most properties it raises no change
		/// notification.
		/// </summary>
		public int Orientation { get { return _orientation; } set { _orientation = value; } }
		public BitmapSource OriginalCropImage { get { return _originalCropImage; } set { this.SetAndRaisePropertyChanged(ref _originalCropImage, value); } }
		public ICCProfile OriginalICCProfile { get { return _originalICCProfile; } set { _originalICCProfile = value; } }
		public string Path { get { return _path; } private set { _path = value; } }
		public MultiScaleBitmap RenderedImage { get { lock (_syncObject) { return _renderedImage; } } set { lock (_syncObject) { this.SetAndRaisePropertyChanged(ref _renderedImage, value); } } }
		public MultiScaleBitmap RenderedImage2 { get { lock (_syncObject) { return _renderedImage2; } } set { lock (_syncObject) { this.SetAndRaisePropertyChanged(ref _renderedImage2, value); } } }
		public ColorContext SourceColorContext { get { return _sourceColorContext; } set { this.SetAndRaisePropertyChanged(ref _sourceColorContext, value); } }
		public List<ColorContext> SourceColorContexts { get { return _sourceColorContexts; } }
		/// <summary>
		/// Returns null until loading has finished, even though _SourceImage is assigned in the
		/// constructor; derived code that needs it earlier reads the field.
		/// </summary>
		public BitmapSource SourceImage { get { if (!IsReady) return null; else return _SourceImage; } set { this.SetAndRaisePropertyChanged(ref _SourceImage, value); } }
		public int SourcePixelHeight { get { return _sourcePixelHeight; } set { this.SetAndRaisePropertyChanged(ref _sourcePixelHeight, value); } }
		public int SourcePixelWidth { get { return _sourcePixelWidth; } set { this.SetAndRaisePropertyChanged(ref _sourcePixelWidth, value); } }
		public BitmapSource Thumbnail { get { return _thumbnail; } set { this.SetAndRaisePropertyChanged(ref _thumbnail, value); } }

		public event EventHandler<List<Exception>> Ready;
		public event RenderCompletedEventHandler RenderCompleted;
		
		static BaseRenderingEngine()
		{
            if (_watermarkPyramid == null)
            {
                _watermarkPyramid = new List<BitmapSource>();
                // The watermark image (a blank placeholder: the art does not ship) is the level
                // for scale 1; each level before it is half the next, down to 1/128.
                using (var stream = typeof(BaseRenderingEngine).Assembly.GetManifestResourceStream("Calretec.Engine.Resources.Watermark.png"))
                {
                    BitmapSource level = BitmapDecoder.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames[0];
                    // Frozen so every instance and thread can share the level; each following
                    // level wraps the previous one in a half-scale TransformedBitmap.
                    level.Freeze();
                    _watermarkPyramid.Add(level);
                    for (int i = 0; i < 7; i++)
                    {
                        level = new TransformedBitmap(level, new ScaleTransform(0.5, 0.5));
                        level.Freeze();
                        _watermarkPyramid.Insert(0, level);
                    }
                }
            }
        }
		
		public BaseRenderingEngine(string path, EventHandler<List<Exception>> readyDelegate)
		{
			Path = path;
			string temp = null;
			BitmapFrame frame = null;
			Exception error = null;
			_readyDelegate = readyDelegate;
			try
			{
				// Only a file carrying all five of these attributes takes the read-write branch;
				// any other file, including one with just some of them, takes the read-only
				// branch.
				FileAttributes attr = FileAttributes.Hidden | FileAttributes.System | FileAttributes.Archive | FileAttributes.SparseFile | FileAttributes.ReparsePoint;
				if ((File.GetAttributes(this.Path) & attr) != attr)
				{
					// A DNG is converted only when the external DNG converter is available; if
					// conversion fails or throws, the original file is decoded directly.
					if (DNG.IsDNGValidatePresent && BitmapSourceExtensions.IsMatchExtension(Path, ".dng"))
					{
						// A GUID with its hyphens stripped gives a unique name under the caches
						// directory.
						temp = System.IO.Path.Combine(AppUtil.CachesDirectory, Guid.NewGuid().ToString().Replace("-", string.Empty) + ".tif");
						try
						{
							var dcp = new dng_convert_params
							{
								FourColorBayer = true,
								SixteenBits = true,
								FinalSpace = dng_color_space_enum.dng_space_sRGB,
								DumpTIF = temp,
							};
							// On success only the local path is redirected to the TIFF, so Path
							// still reports the original file; TempPath records the TIFF so
							// disposal can delete it.
							if ((dng_error_code)DNG.Convert(Path, dcp) == dng_error_code.dng_error_none)
							{
								path = temp;
								TempPath = temp;
							}
						}
						catch (Exception)
						{
						}
					}
					// FileShare.ReadWrite lets other processes keep reading and writing the file
					// while this stream stays open.
					_stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				}
				else
				{
					// No FileShare is given, so the file is opened for read-write with sharing set
					// to None.
					_stream = File.Open(Path, FileMode.Open, FileAccess.ReadWrite);
				}
				// With BitmapCacheOption.None pixels are read from _stream on demand, which is why
				// the stream is kept open until the pyramid is built.
				var	bitmapDecoder = BitmapDecoder.Create(_stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);
				frame = bitmapDecoder.Frames[0];
				if (!frame.Format.IsPalettized())
				{
					var bitDepth = frame.Format.BitDepth();
					// Any reported depth other than 16 or 8 is stored as 32; palettized formats
					// are always recorded as 8.
					var depth = ((bitDepth == GrayBitDepth.Bit16) ? 16 : ((bitDepth == GrayBitDepth.Bit8) ? 8 : 32));
					BitDepth = depth;
				}
				else
				{
					BitDepth = 8;
				}
			}
			catch (Exception e)
			{
				error = e;
			}
			// The exception is rethrown outside the try block, so a failed open or decode aborts
			// construction.
			if (error != null) throw error;
			_SourceImage = frame;
			// Both steps must run before the orientation switch. The colour code needs
			// _SourceImage still to be a BitmapFrame, which a TransformedBitmap is not, and the
			// switch reads the Orientation that InitializeMetadata sets.
			InitializeColorContexts();
			InitializeMetadata();
			// Maps EXIF orientation values 2 to 8 onto mirrors and rotations; 1, 0 (no tag) and
			// any other value leave the frame unchanged. The result is then frozen so background
			// tasks can read it.
			switch (Orientation)
			{
			case 2:
				_SourceImage = new TransformedBitmap(_SourceImage, new ScaleTransform(-1, +1));
				break;
			case 3:
				_SourceImage = new TransformedBitmap(_SourceImage, new RotateTransform(180));
				break;
			case 4:
				_SourceImage = new TransformedBitmap(_SourceImage, new ScaleTransform(+1, -1));
				break;
			case 5:
				var group5 = new TransformGroup();
				group5.Children.Add(new ScaleTransform(+1, -1));
				group5.Children.Add(new RotateTransform(90));
				_SourceImage = new TransformedBitmap(_SourceImage, group5);
				break;
			case 6:
				_SourceImage = new TransformedBitmap(_SourceImage, new RotateTransform(90));
				break;
			case 7:
				var group7 = new TransformGroup();
				group7.Children.Add(new ScaleTransform(-1, +1));
				group7.Children.Add(new RotateTransform(90));
				_SourceImage = new TransformedBitmap(_SourceImage, group7);
				break;
			case 8:
				_SourceImage = new TransformedBitmap(_SourceImage, new RotateTransform(-90));
				break;
			}
			(_SourceImage as Freezable)?.Freeze();
		}

		protected void AddTimings(string name, long length)
		{
		}

		public virtual BitmapSource CreateThumbnailChain(BitmapSource source, Settings settings, double scale, ColorContext destinationColorContext, PixelFormat destinationFormat, Boolean renderTexts, Boolean applyWatermark = false)
		{
			return source;
		}

		protected override void DisposeUnmanagedResources()
		{
			base.DisposeUnmanagedResources();
			// The load task is awaited first and without a token; it closes the stream, which must
			// happen before the temporary file can be deleted.
			_loadTask?.Wait();
			try
			{
				// The wait uses the current render token, so a render that has been superseded or
				// cancelled ends the wait with OperationCanceledException instead of blocking; a
				// render that threw ends it with AggregateException.
				_renderTask?.Wait(_currentCancellationTokenSource.Token);
			}
			catch (OperationCanceledException)
			{
			}
			catch (AggregateException)
			{
			}
			// Deletion errors are swallowed, so a file that is still locked is simply left in the
			// caches directory.
			if (!String.IsNullOrEmpty(TempPath) && File.Exists(TempPath))
			{
				try
				{
					File.Delete(TempPath);
				}
				catch (Exception)
				{
				}
			}
		}

		protected void DumpTimings()
		{
		}

		protected BitmapSource EnsureFormat(BitmapSource source, PixelFormat destinationFormat)
		{
			// These three pairs are passed to CastedBitmap rather than converted; equal formats
			// return the source itself, and every other mismatch goes through
			// IppFormatConvertedBitmap.
			if (source.Format == PixelFormats.Bgra32 && destinationFormat == PixelFormats.Bgr32)
			{
				return new CastedBitmap(source, destinationFormat, null);
			}
			else if (source.Format == PixelFormats.Bgr32 && destinationFormat == PixelFormats.Bgra32)
			{
				return new CastedBitmap(source, destinationFormat, null);
			}
			else if (source.Format == PixelFormats.Prgba128Float && destinationFormat == PixelFormats.Rgba128Float)
			{
				return new CastedBitmap(source, destinationFormat, null);
			}
			else if (source.Format == destinationFormat)
				return source;
			return new IppFormatConvertedBitmap(source, destinationFormat);
		}

		public float3x3 GetRelativeToAbsolute(Settings settings)
		{
			// A rotation of 90 or 270 swaps the axes; for example, a 6000×4000 source with Rotate
			// 90 gives w = 4000 and h = 6000.
			bool rotated = settings.Orientation.IsActive && ((settings.Orientation.Rotate % 180) != 0);
			float w = (rotated ? this.SourcePixelHeight : this.SourcePixelWidth), h = (!rotated ? this.SourcePixelHeight : this.SourcePixelWidth);
			float3x3 matrix = float3x3.CreateScaling(w, h);
			if (settings.Crop.IsActive && !settings.Crop.IsIdentity)
			{
				// Crop coordinates are fractions of the oriented size: with w = 4000, a CropRect.X
				// of 0.1 gives a translation of -400 pixels, after a rotation by Angle plus Rotate
				// about the centre.
				matrix.RotateAt((float)(settings.Crop.Angle + settings.Crop.Rotate), (float)(w * 0.5f), (float)(h * 0.5f));
				matrix.Translate((float)(-settings.Crop.CropRect.X * w), (float)(-settings.Crop.CropRect.Y * h));
			}
			return matrix;
		}
		
		public static BitmapSource GetWatermarkLevel(double scale)
		{
			// The index is 7 plus log2(scale) rounded. For example, a scale of 0.25 gives index 5
			// (the 1/4 level), and 1 gives 7 (full size). Very small scales clamp to index 0, but
			// a scale of about 1.42 or more indexes past the last level.
			int index = ((_watermarkPyramid.Count - 1) + (int)Math.Round(Math.Log(scale, 2)));
			return _watermarkPyramid[Math.Max(index, 0)];
		}

		protected void InitializeColorContexts()
		{
			// When the source is not a BitmapFrame it has no embedded contexts, so sRGB is
			// assumed.
			var frame = (_SourceImage as BitmapFrame);
			if (frame == null)
			{
				SourceColorContext = ColorContextHelper.sRgbColorContext;
				OriginalColorProfiles.Add(new ICCProfile(dng_space_sRGB.Instance.ICCProfileBytes));
			}
			else if (frame.ColorContexts == null || frame.ColorContexts.Count == 0)
			{
				SourceColorContext = ColorContextHelper.sRgbColorContext;
				OriginalColorProfiles.Add(new ICCProfile(dng_space_sRGB.Instance.ICCProfileBytes));
				OriginalICCProfile = null;
			}
			else
			{
				// A CMYK frame accepts only display-class CMYK profiles and every other format
				// only display-class RGB ones; profiles that fail to parse or do not match are
				// skipped.
				foreach (var context in frame.ColorContexts)
				{
					ICCProfile originalProfile = null;
					try
					{
						var profile = new ICCProfile(context.GetProfileBytes());
						if (frame.Format == PixelFormats.Cmyk32 && !IsMonitorCmyk(profile))
						{
							continue; // бывает, что тэг ICC есть а профиль — соврушимый
						}
						if (frame.Format != PixelFormats.Cmyk32 && !IsMonitorRgb(profile))
						{
							continue; // бывает, что тэг ICC есть а профиль — соврушимый
						}
						// Profiles are deduplicated by description, and one with an empty
						// description is never listed, so originalProfile can stay null for an
						// accepted context.
						if (!String.IsNullOrEmpty(profile.Description) && !OriginalColorProfiles.Any(a => a.Description == profile.Description))
						{
							OriginalColorProfiles.Add(profile);
							originalProfile = profile;
						}
					}
					catch (Exception)
					{
						continue;
					}
					try
					{

						// The first accepted context with non-empty profile bytes becomes
						// SourceColorContext, together with its listed profile, if any.
						if (context.GetProfileBytes().Length != 0)
						{
							this.SourceColorContexts.Add(context);
							if (this.SourceColorContext == null)
							{
								this.SourceColorContext = context;
								this.OriginalICCProfile = originalProfile;
							}
						}
					}
					catch
					{
					}
				}
				// No embedded context passed the checks, so sRGB is used instead.
				if (SourceColorContext == null)
				{
					SourceColorContext = ColorContextHelper.sRgbColorContext;
				}
			}
			try
			{
				// If the chosen context's bytes fail to parse, the error is recorded and the sRGB
				// profile is used instead.
				_sourceICCProfile = new ICCProfile(SourceColorContext.GetProfileBytes());
			}
			catch (Exception e)
			{
				Errors.Add(e);
				_sourceICCProfile = new ICCProfile(ColorContextHelper.sRgbColorContext.GetProfileBytes());
			}
		}

		protected void InitializeMetadata()
		{
			// A clone failure leaves Metadata null, and every metadata-derived property keeps its
			// default.
			if (_SourceImage.Metadata != null && (_SourceImage.Metadata is BitmapMetadata))
			{
				try
				{
					this.Metadata = (_SourceImage.Metadata as BitmapMetadata).Clone();
				}
				catch
				{
					this.Metadata = null;
				}
			}
			if (this.Metadata != null)
			{
				// Only a ushort value is accepted; a tag stored with any other type leaves
				// Orientation at 0.
				var orientation = this.Metadata.GetQuery("/app1/ifd/{ushort=274}");
				if (orientation != null && orientation is ushort)
				{
					this.Orientation = (ushort)orientation;
				}
				_xmp = new XMP();
				_tiff = new TIFF();
				_exif = new Calretec.Imaging.Xmp.EXIF();
				try
				{
					_xmp.Read(Metadata);
				}
				catch (Exception) { }
				try
				{
					_tiff.Read(Metadata);
				}
				catch (ArgumentException e)
				{
					// Besides the TIFF read error, the first key of the extracted metadata is
					// recorded as a second error; XMP read failures and other TIFF errors are
					// ignored.
					Errors.Add(e);
					try
					{
						var dict = Metadata.Extract(false);
						if (dict.Count > 0) Errors.Add(new ArgumentException(dict.First().Key.ToString()));
					}
					catch (Exception) { }
				}
				catch (Exception) { }
				// These three values prefer the XMP exif reading and fall back to _exif, ending up
				// null when neither has a value.
				this.FNumber = (_xmp.exif.FNumber != null) ? (double?)_xmp.exif.FNumber.Value.ToDouble() : (_exif.FNumber != null) ? (double?)_exif.FNumber.Value.ToDouble() : null;
				this.FocalLength = (_xmp.exif.FocalLength != null) ? (double?)_xmp.exif.FocalLength.Value.ToDouble() : (_exif.FocalLength != null) ? (double?)_exif.FocalLength.Value.ToDouble() : null;
				this.ExposureTime = (_xmp.exif.ExposureTime != null) ? (double?)_xmp.exif.ExposureTime.Value.ToDouble() : (_exif.ExposureTime != null) ? (double?)_exif.ExposureTime.Value.ToDouble() : null;
				try
				{
					this.DateTaken = Metadata.DateTaken;
					// Dots in the date text become slashes; an empty or null date is left as it
					// is.
					if (!String.IsNullOrEmpty(DateTaken))
						this.DateTaken = DateTaken.Replace('.', '/');
				}
				catch (Exception) { }
				try
				{
					// The XMP aux lens is used when present; otherwise the value comes from the
					// metadata query, and it is null if that value is not a string.
					this.Lens = _xmp.aux.Lens != null ? _xmp.aux.Lens.ToString() : Metadata.GetQuery("/app1/ifd/exif/subifd/{ushort=42036}") as string;
					
				}
				catch (Exception) { }
				try
				{
					this.Camera = Metadata.GetQuery("/app1/ifd/{ushort=272}") as string;
				}
				catch (Exception) { }
				try
				{
					this.ISOSpeed = _exif.ISOSpeed;
				}
				catch (Exception) { }
			}
		}
		
		protected virtual void InitializePyramid(CancellationToken token)
		{
		}
		
		/// <summary>
		/// Used by InitializeColorContexts to reject embedded profiles that are not display-class
		/// profiles.
		/// </summary>
		public bool IsMonitorCmyk(ICCProfile profile)
		{
			if (profile.DeviceClass != DeviceClassEnum.DisplayDevice) return false; // тупо не то — принтер да и только
			return profile.ColorSpace == ColorSpaceSignature.cmykData;
		}
		
		public bool IsMonitorRgb(ICCProfile profile)
		{
			if (profile.DeviceClass != DeviceClassEnum.DisplayDevice) return false; // тупо не то — принтер да и только
			return profile.ColorSpace == ColorSpaceSignature.rgbData;
		}

		/// <summary>
		/// Returns true when InitializePyramid threw; the exception is added to Errors.
		/// Out-of-memory failures are handled the same way as any other exception.
		/// </summary>
		internal bool InitializeTask(CancellationToken token)
		{
			Exception error = null;
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			if (_SourceImage != null)
			{
				try
				{
					InitializePyramid(token);
				}
				catch (OutOfMemoryException oom)
				{
					error = oom;
				}
				catch (Exception e)
				{
					error = e;
				}
			}
			stopwatch.Stop();
			// Runs whatever the outcome, so a failed load still releases the file.
			if (_stream != null)
			{
				_stream.Close();
				_stream.Dispose();
				_stream = null;
			}
			if (error != null)
			{
				Errors.Add(error);
			}
			return error != null;
		}

		public void LoadAsync()
		{
			var cancellationToken = _currentCancellationTokenSource.Token;
			// If the token is cancelled before the task starts, the body never runs and neither
			// Ready nor the delegate fires.
			_loadTask = Task.Factory.StartNew(() =>
				{
					// Ready only when the pyramid was built; either way the load's errors are
					// handed to the Ready event and the delegate given to the constructor.
					IsReady = !InitializeTask(cancellationToken);
					Ready?.Invoke(this, Errors);
					_readyDelegate?.Invoke(this, Errors);
				}
				, cancellationToken
				, TaskCreationOptions.LongRunning
				, _taskScheduler
			);
		}

		protected virtual BitmapSource Render(Settings settings, CancellationToken ct, Boolean before)
		{
			return null;
		}

		public virtual void RenderAsync(Settings settings)
		{
			// Requests made before loading completes are dropped. The pyramid is expected to be
			// non-null once IsReady is true; a null list would throw here.
			if (!this.IsReady || this._imagePyramid.Count == 0)
				return;
			// Cancelling the previous source lets an older queued or running render see
			// cancellation, and lets a pending Dispose wait stop on it.
			_currentCancellationTokenSource.Cancel();
			_currentCancellationTokenSource = new CancellationTokenSource();
			var cancellationToken = _currentCancellationTokenSource.Token;
			IsRendering = true;
			_renderTask = Task.Factory.StartNew(() =>
				{
					// Catches a cancellation that lands between queuing and execution, ending the
					// task in the cancelled state.
					if (cancellationToken.IsCancellationRequested)
					{
						cancellationToken.ThrowIfCancellationRequested();
					}
					// The pass with before set to true fills RenderedImage2; the second pass
					// produces the main result.
					this.RenderedImage2 = MultiScaleBitmap.Create(Render(settings, cancellationToken, true));
					var thumb = Render(settings, cancellationToken, false);
					// Render must return a non-null bitmap here; freezing it lets RenderedImage
					// and RenderCompleted handlers use it from other threads.
					thumb.Freeze();
					this.RenderedImage = MultiScaleBitmap.Create(thumb);
					this.IsRendering = (false);
					// The event carries the frozen result, a true flag and the settings used to
					// produce it.
					this.RenderCompleted?.Invoke(this, new RenderCompletedEventArgs(thumb, true, settings));
					return;
				}
				, cancellationToken
				, TaskCreationOptions.PreferFairness
				, _taskScheduler
			);
		}
	}
}
