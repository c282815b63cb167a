/*
 * Builds and renders a cutout view of one image. InitializePyramid downsizes and converts the
 * source, then fills ImagePyramid with halved, frozen memory bitmaps, from the smallest at index 0
 * to full size at the last index. It also checks the alpha channel for real transparency and
 * stores an outline traced from it. Render first asks GenerateMask for a new mask cache and keeps
 * it in _currentBitmap, then builds a multi-scale bitmap. CreateRenderChain and
 * RenderOriginalImage stack lazy bitmap sources over a given source, and only the first applies
 * that mask. InitializePyramid must run before any method that indexes ImagePyramid.
 */
using Calretec.Imaging;
using Calretec.Imaging.BitmapSources;
using Calretec.Imaging.Crop;
using Calretec.Imaging.Helpers;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Engine.Models;

public sealed class RenderingEngineCutter8 : RenderingEngine
{
    /// <summary>
    /// Abbreviated text form of the outline traced from the alpha channel; set only when that
    /// outline is non-empty.
    /// </summary>
    internal string? _fileCachePath;
    private IppMemoryBitmap? _backgroundImage;
    private IppMemoryBitmap? _foregroundImage;
    /// <summary>
    /// Pyramid index that mask generation and the alpha outline read from; starts at 10 and is
    /// lowered to the pyramid's top level during InitializePyramid.
    /// </summary>
    private int _renderingLevel = 10;
    internal readonly object bitmapLock = new();
    /// <summary>
    /// Last mask cache built by GenerateMask; Render replaces it only with a non-null result, and
    /// CreateRenderChain applies it when GrabCut affects the render.
    /// </summary>
    internal SuperGrabCutCache? _currentBitmap;
    /// <summary>Taken by the view model while it swaps the mask cache and renders from it.</summary>
    internal readonly object _grabCutCacheLock = new object();

    public RenderingEngineCutter8(string path, EventHandler<List<Exception>> readyDelegate = null) : base(path, readyDelegate)
    {
    }

    /// <summary>
    /// Builds the pyramid by repeated halving of ImagePyramid[0], inserting each new stage at the
    /// front, so the full-size image ends at index maximumLevel.
    /// </summary>
    protected override void InitializePyramid(CancellationToken token)
    {
        token.ThrowIfCancellationRequested();
        BitmapSource sourceImage = _SourceImage;
        // More than one byte per channel selects the 16-bit formats below; otherwise 8-bit formats
        // are used.
        bool isImageHiDepth = sourceImage.Format.BytesPerChannel() > 1;
        bool hasAlpha = HasTransparency = sourceImage.Format.HasAlpha();
        
        // Halves the image until width × height × 16 fits below int.MaxValue, computed in long so
        // the product cannot overflow. Example: 12000×12000 gives 2.3e9, too large, so one pass
        // leaves 6000×6000.
        for (; sourceImage.PixelWidth * sourceImage.PixelHeight * 16L >= int.MaxValue;)
        {
            var tbmp = new TransformedBitmap(sourceImage, new ScaleTransform(.5, .5));
            sourceImage = tbmp;
        }
        
        PixelFormat narrowFormat = hasAlpha ? PixelFormats.Bgra32 : PixelFormats.Rgb24;
        PixelFormat wideFormat = hasAlpha ? PixelFormats.Rgba64 : PixelFormats.Rgb48;
        // With alpha the result is Bgra32 or Rgba64, without it Rgb24 or Rgb48, so the IPP resize
        // calls below can pick C4 or C3 by hasAlpha alone.
        PixelFormat format = isImageHiDepth ? wideFormat : narrowFormat;
        
        BitmapSource frames = new FormatConvertedBitmap(sourceImage, format, null, 0);

        // Profiles whose description is sRGB or one of the two other listed names are not
        // converted; any other embedded profile is converted to sRGB.
        if (_sourceICCProfile != null && _sourceICCProfile.Description != "sRGB" && _sourceICCProfile.Description != "Sony Adobe98" && _sourceICCProfile.Description != "Canon Camera RGB")
        {
            frames = new ColorSpaceConvertedBitmap(frames, _sourceICCProfile, dng_space_sRGB.Instance, format, false);
        }
       
        var zeroImage = new IppMemoryBitmap(frames);
        zeroImage.Freeze();

        // HasTransparency so far only means the format has alpha. This scan sets it true only if
        // some pixel's alpha is below its maximum, stopping at the first one found. If the format
        // is neither Bgra32 nor Rgba64, it ends false.
        if (HasTransparency)
        {
            bool hasTransparency = false;
            unsafe
            {
                if (zeroImage.Format == PixelFormats.Bgra32)
                {
                    for (int y = 0; y < zeroImage.PixelHeight; y++)
                    {
                        byte* pAlpha = (byte*)zeroImage.Buffer + y * zeroImage.Stride + 3;
                        for (int x = 0; x < zeroImage.PixelWidth; x++)
                        {
                            if (*pAlpha < 0xFF)
                            {
                                hasTransparency = true;
                                break;
                            }
                            pAlpha += 4;
                        }
                        if (hasTransparency)
                        {
                            break;
                        }
                    }
                }
                else if (zeroImage.Format == PixelFormats.Rgba64)
                {
                    for (int y = 0; y < zeroImage.PixelHeight; y++)
                    {
                        // Stride is in bytes while the pointer steps in ushorts, hence the
                        // division by 2; the +3 moves to the alpha channel of the first pixel.
                        ushort* pAlpha = (ushort*)zeroImage.Buffer + y * zeroImage.Stride / 2 + 3;
                        for (int x = 0; x < zeroImage.PixelWidth; x++)
                        {
                            if (*pAlpha < 0xFFFF)
                            {
                                hasTransparency = true;
                                break;
                            }
                            pAlpha += 4;
                        }
                        if (hasTransparency)
                        {
                            break;
                        }
                    }
                }
            }
            HasTransparency = hasTransparency;
        }

        // Scale of ImagePyramid[0] relative to the full-size image, halved after each stage is
        // inserted.
        double currentCropScale = 1.0;
        int maximumLevel = MultiScaleBitmap.GetMaximumLevel(frames.PixelWidth, frames.PixelHeight);
        ImagePyramid = new List<BitmapSource>(maximumLevel + 1);
        ImagePyramid.Insert(0, zeroImage);
        _renderingLevel = Math.Min(_renderingLevel, maximumLevel);
        // Blur radius is 4% of the shorter side, for example 120 for a 4000×3000 image.
        _surfaceBlurRadius = Math.Min(frames.PixelWidth, frames.PixelHeight) * 0.04;

        for (int level = maximumLevel - 1; level >= 0; level--)
        {
            token.ThrowIfCancellationRequested();
            
            var previousStage = ImagePyramid[0] as IppMemoryBitmap;
            // Sizes round up, so an odd 1001-pixel edge becomes 501 and no stage reaches zero
            // width.
            var stage = new IppMemoryBitmap((int)Math.Ceiling(previousStage!.PixelWidth * 0.5), (int)Math.Ceiling(previousStage.PixelHeight * 0.5), format);
            
            if (isImageHiDepth)
            {
                if (hasAlpha)
                {
                    IPP.ResizeSuper_16u_C4R(
                    previousStage.Buffer, previousStage.Bounds().Size(), previousStage.Stride,
                    stage.Buffer, stage.Bounds().Size(), stage.Stride);
                }
                else
                {
                    IPP.ResizeSuper_16u_C3R(
                    previousStage.Buffer, previousStage.Bounds().Size(), previousStage.Stride,
                    stage.Buffer, stage.Bounds().Size(), stage.Stride);
                }
            }
            else
            {
                if (hasAlpha)
                {
                    IPP.ResizeSuper_8u_C4R(
                    previousStage.Buffer, previousStage.Bounds().Size(), previousStage.Stride,
                    stage.Buffer, stage.Bounds().Size(), stage.Stride);
                }
                else
                {
                    IPP.ResizeSuper_8u_C3R(
                    previousStage.Buffer, previousStage.Bounds().Size(), previousStage.Stride,
                    stage.Buffer, stage.Bounds().Size(), stage.Stride);
                }
            }

            stage.Freeze();

            // Keeps a copy of the first, and so largest, level whose long edge is at most 1600,
            // with its scale. Example: a 6000-pixel edge tests 6000 at 1.0, then 3000 at 0.5, then
            // takes 1500 at 0.25. The smallest stage is inserted after its test and is never
            // checked, so if no larger level fits, OriginalCropImage stays null.
            if (OriginalCropImage == null && ImagePyramid[0].LongEdge() <= 1600)
            {
                IppMemoryBitmap bitmap = new(ImagePyramid[0]);
                bitmap.Freeze();
                CropScale = currentCropScale;
                OriginalCropImage = bitmap;
            }
            
            currentCropScale *= 0.5;
            ImagePyramid.Insert(0, stage);
        }

        // _fileCachePath is left unchanged when there is no transparency or the outline is empty.
        Geometry? geometry = GrabCutAlphaToGeometry();
        if (geometry is null || geometry == Geometry.Empty || geometry.Bounds.IsEmpty)
        {
            return;
        }

        _fileCachePath = geometry.ToAbbreviatedGeometry();
    }

    /// <summary>
    /// Traces the transparent regions of a pyramid level into a Geometry. Returns null when the
    /// image has no transparency or the level is not Bgra32 or Rgba64.
    /// </summary>
    public unsafe Geometry? GrabCutAlphaToGeometry()
    {
        if (HasTransparency)
        {
            // Reads the level two steps below the rendering level, or level 0 when the rendering
            // level is under 2.
            var preview = ImagePyramid[Math.Max(0, _renderingLevel - 2)] as IppMemoryBitmap;
            if (preview!.Format == PixelFormats.Bgra32 || preview.Format == PixelFormats.Rgba64)
            {
                var mask = new IppImage(preview.PixelWidth, preview.PixelHeight, IppFormat.Gray, default(Int32Thickness), true);
                if (preview.Format == PixelFormats.Bgra32)
                {
                    // Copies the alpha byte at offset 3 of each Bgra32 pixel into the one-channel
                    // mask.
                    IPP.Copy_8u_C4C1R(preview.Buffer + 3, preview.Stride, mask.Buffer, mask.Stride, preview.Bounds());
                }
                else
                {
                    // Rgba64 alpha starts at byte offset 6; it is scaled from 16 to 8 bits into
                    // the mask.
                    IPP.Scale_16u8u_C4C1R(preview.Buffer + 6, preview.Stride, mask.Buffer, mask.Stride, preview.Bounds());
                }
                // Inverts to a binary mask: fully transparent pixels become 255 and every other
                // pixel becomes 0, so partly transparent pixels count as opaque.
                for (int i = 0; i < mask.Height; i++)
                {
                    byte* pMask = (byte*)mask.GetBuffer(0, i);
                    for (int j = 0; j < mask.Width; j++)
                    {
                        *pMask = (*pMask == 0) ? (byte)255 : (byte)0;
                        pMask++;
                    }
                }
                var eroded = new IppImage(preview.PixelWidth, preview.PixelHeight, IppFormat.Gray, default(Int32Thickness), true);
                // A 3×3 erosion with replicated borders shrinks the 255 regions by one pixel
                // before contours are traced.
                IPP.MorphErode_8u_C1R((nint)mask, mask.Stride, (nint)eroded, eroded.Stride, mask.Bounds, new Int32Size(3, 3), IppiBorderType.ippBorderRepl, 0);
                mask.Dispose();
                var geometry = new ContourDetector(eroded.Size, eroded.Buffer, eroded.Stride).GetGeometry(true);
                eroded.Dispose();
                return geometry;
            }
        }
        return null;
    }

    /// <summary>
    /// Wraps the source in lazy stages: mask, orientation, crop, optional watermark, colour or
    /// format conversion, and the chroma-key preview. Returns null when the crop is empty or crop
    /// setup throws, so callers must handle null.
    /// </summary>
    public override BitmapSource CreateRenderChain(BitmapSource source, Settings settings, double scale, ColorContext? destinationColorContext, PixelFormat destinationFormat, bool renderTexts, bool applyWatermark = false)
    {
        destinationColorContext ??= ColorContextHelper.sRgbColorContext;
        if (destinationFormat == PixelFormats.Default)
        {
            destinationFormat = PixelFormats.Bgra32;
        }
        // A rotation that is not a multiple of 180 swaps width and height. For example, a
        // 4000×3000 source at 90 degrees is measured as 3000×4000.
        bool rotated = settings.Orientation.IsActive && settings.Orientation.Rotate % 180 != 0;
        int preOrientedImageWidth = rotated ? SourcePixelHeight : SourcePixelWidth;
        int preOrientedImageHeight = rotated ? SourcePixelWidth : SourcePixelHeight;
        float3x3 transform = GetRelativeToAbsolute(settings);
        transform.Scale((float)scale, (float)scale);
        int originalImageWidthScaled = preOrientedImageWidth;
        int originalImageHeightScaled = preOrientedImageHeight;
        var maskHelper = new Calretec.Imaging.BitmapSources.MaskHelper();
        // Keeps the input before any stage is applied, so MaskGeneratorBitmap can read unmasked
        // pixels.
        BitmapSource luminositySource = source;
        if (settings.GrabCut.AffectsRender && _currentBitmap != null)
        {
            // Feather is the guided-filter radius scaled to the render and floored; a radius of 10
            // at scale 0.25 gives 2.
            int feather = (int)Math.Floor(settings.GrabCut.GuidedFilterRadius * scale);
            // Only the interactive overlay view, without text rendering, blends the mask at
            // OverlayOpacity; every other case applies it at full strength.
            bool overlayOnly = !renderTexts && settings.GrabCut.IsInTool && settings.GrabCut.ViewMode == SelectionView.Overlay;
            source = new ApplyGrabCutBitmap(source, _currentBitmap, settings.GrabCut.EdgeContrast, settings.GrabCut.EdgeShift, overlayOnly ? settings.GrabCut.OverlayOpacity : 1.0, is16bit: false, feather, epsilon: 0.01);
        }
        if (settings.Orientation?.AffectsRender == true)
        {
            source = new RotateFlipBitmapOld(source, settings.Orientation.Rotate, settings.Orientation.FlipX, settings.Orientation.FlipY);
        }
        if (settings.Crop?.AffectsRender == true)
        {
            Matrix identity = Matrix.Identity;
            // CropRect is relative to the oriented image. Example: (0.1, 0.1, 0.5, 0.5) on
            // 3000×4000 at scale 0.5 becomes (150, 200, 750, 1000) in pixels.
            identity.Scale(originalImageWidthScaled * scale, originalImageHeightScaled * scale);
            Rect cropRect = identity.Transform(settings.Crop.CropRect);
            try
            {
                CropHelper croppingAdorner = new(source.PixelWidth, source.PixelHeight, settings.Crop.Angle, cropRect);
                if (croppingAdorner.CropRectInTransformedBoundsCoordinates.Width == 0 || croppingAdorner.CropRectInTransformedBoundsCoordinates.Height == 0)
                {
                    return null;
                }
                if (!settings.Crop.Angle.IsZero())
                {
                    // The straightening rotation runs on a float RGBA source, so the source is
                    // converted to Rgba128Float first.
                    source = EnsureFormat(source, PixelFormats.Rgba128Float);
                    source = new RotatedBitmap2(source, settings.Crop.Angle, default(Int32Rect))
                    {
                        CodePath = CodePath.IPP_AVX2
                    };
                }
                source = new CroppedBitmapEx(source, croppingAdorner.CropRectInTransformedBoundsCoordinates);
            }
            catch (Exception)
            {
                return null;
            }
        }
        if (maskHelper.HasFilters == true)
        {
            source = new MaskGeneratorBitmap(source, luminositySource)
            {
                MaskHelper = maskHelper
            };
        }
        if (applyWatermark)
        {
            source = new AlphaBlendBitmap(source, BaseRenderingEngine.GetWatermarkLevel(scale), true, true);
        }
        // Does a full colour conversion from sRGB to the destination profile, unless the context
        // is null or its profile URI names AdobeRGB1998. In that case only the pixel format is
        // converted, and only when it differs.
        if (!(destinationColorContext is null || (destinationColorContext.ProfileUri != null && destinationColorContext.ProfileUri.OriginalString.Contains("AdobeRGB1998"))))
        {
            source = new ColorSpaceConvertedBitmap(source, dng_space_sRGB.Instance, ColorSpaceConvertedBitmap.GetICCProfile(destinationColorContext), destinationFormat, false);
        }
        else if (source.Format != destinationFormat)
        {
            source = new IppFormatConvertedBitmap(source, destinationFormat);
        }
        // The chroma-key alpha preview is shown when a mask applies or the image has its own
        // transparency. The overlay preview is shown only for images with transparency and no
        // active mask.
        if (!renderTexts && settings.GrabCut.IsInTool == true && settings.GrabCut.ViewMode == SelectionView.ChromaKeyAlpha)
        {
            if (settings.GrabCut.AffectsRender || HasTransparency)
            {
                source = new ChromaKeyBitmap(source, settings.GrabCut.ViewMode, settings.GrabCut.OverlayColor, settings.GrabCut.OverlayOpacity, false);
            }
        }
        else if (!renderTexts && settings.GrabCut.IsInTool && settings.GrabCut.ViewMode == SelectionView.Overlay && !settings.GrabCut.AffectsRender && HasTransparency)
        {
            source = new ChromaKeyBitmap(source, settings.GrabCut.ViewMode, settings.GrabCut.OverlayColor, settings.GrabCut.OverlayOpacity, false);
        }
        return source;
    }

    /// <summary>
    /// Builds orientation, float conversion, crop and colour conversion without the mask. If crop
    /// setup throws, the chain built so far is returned unconverted instead of null.
    /// </summary>
    public override BitmapSource? RenderOriginalImage(BitmapSource source, Settings settings, double scale, ColorContext destinationColorContext, PixelFormat destinationFormat)
    {
        bool rotated = settings.Orientation.IsActive && settings.Orientation.Rotate % 180 != 0;
        int preOrientedImageWidth = rotated ? SourcePixelHeight : SourcePixelWidth;
        int preOrientedImageHeight = rotated ? SourcePixelWidth : SourcePixelHeight;
        destinationColorContext ??= ColorContextHelper.sRgbColorContext;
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
            Matrix identity = Matrix.Identity;
            // Unlike CreateRenderChain, this scales the crop by corner points and uses the
            // non-oriented size swap computed above.
            identity.Scale(preOrientedImageWidth * scale, preOrientedImageHeight * scale);
            Rect rect = settings.Crop.CropRect;
            Point topLeft = identity.Transform(rect.TopLeft);
            rect = settings.Crop.CropRect;
            Rect transformedCropRect = new(topLeft, identity.Transform(rect.BottomRight));
            try
            {
                CropHelper croppingAdorner = new(source.PixelWidth, source.PixelHeight, settings.Crop.Angle, transformedCropRect);
                if (!settings.Crop.Angle.IsZero())
                {
                    source = new RotatedBitmap2(source, settings.Crop.Angle, default(Int32Rect))
                    {
                        CodePath = CodePath.IPP_AVX2
                    };
                }
                source = new CroppedBitmapEx(source, croppingAdorner.CropRectInTransformedBoundsCoordinates);
            }
            catch (Exception)
            {
                return source;
            }
        }
        // When the float conversion is still the top stage and its input is already Rgba64, that
        // conversion is dropped, so colour conversion reads the 16-bit source directly.
        if (source is IppFormatConvertedBitmap converted && converted.Source.Format == PixelFormats.Rgba64)
        {
            source = converted.Source;
        }
        // For a null or AdobeRGB1998 context, the sRGB-to-sRGB conversion only changes the pixel
        // format.
        source = destinationColorContext is null || (destinationColorContext.ProfileUri != null && destinationColorContext.ProfileUri.OriginalString.Contains("AdobeRGB1998"))
            ? new ColorSpaceConvertedBitmap(source, dng_space_sRGB.Instance, dng_space_sRGB.Instance, destinationFormat)
            : new ColorSpaceConvertedBitmap(source, dng_space_sRGB.Instance, ColorSpaceConvertedBitmap.GetICCProfile(destinationColorContext), destinationFormat, false);
        return source;
    }

    public IppMemoryBitmap? BackgroundImage
    {
        get => _backgroundImage;
        // The old bitmap is disposed only when the setter reports a change and there was a
        // previous value. The memory barrier is issued before Dispose.
        set
        {
            IppMemoryBitmap? oldValue = _backgroundImage;
            if (SetAndRaisePropertyChanged(ref _backgroundImage, value) && oldValue is not null)
            {
                Thread.MemoryBarrier();
                oldValue.Dispose();
            }
        }
    }

    public IppMemoryBitmap? ForegroundImage
    {
        get => _foregroundImage;
        set
        {
            IppMemoryBitmap? oldValue = _foregroundImage;
            if (SetAndRaisePropertyChanged(ref _foregroundImage, value) && oldValue is not null)
            {
                Thread.MemoryBarrier();
                oldValue.Dispose();
            }
        }
    }

    /// <summary>
    /// Disposes each image and then clears it through its setter, which also raises the
    /// property-change notification.
    /// </summary>
    protected override void DisposeManagedResources()
    {
        base.DisposeManagedResources();
        ForegroundImage?.Dispose();
        ForegroundImage = null;
        BackgroundImage?.Dispose();
        BackgroundImage = null;
    }

    /// <summary>
    /// Returns a new mask cache only when GrabCut affects the render, its version differs from the
    /// cached one, and the mask task completes with a result without cancellation. Otherwise it
    /// returns null, so Render keeps the previous cache.
    /// </summary>
    internal SuperGrabCutCache? GenerateMask(Settings settings, CancellationToken token)
    {
        if (settings.GrabCut.AffectsRender)
        {
            // The version pairs the GrabCut and orientation versions, so a change of rotation also
            // rebuilds the mask.
            Version version = new(settings.GrabCut.Version, settings.Orientation.Version);
            if (_currentBitmap?.Version != version)
            {
                Console.WriteLine($"GrabCut Updating mask because {_currentBitmap?.Version} != {version}");
                // Uses the rendering level, or one level lower at half size when MorePrecise is
                // off. For example, level 10 becomes level 9.
                int stage = _renderingLevel;
                if (!settings.GrabCut.MorePrecise)
                {
                    --stage;
                }
                BitmapSource source = EnsureFormat(ImagePyramid[stage], PixelFormats.Rgb24);
                // Passes the negated rotation when orientation affects the render, and 0
                // otherwise.
                int rotateFlip = settings.Orientation.AffectsRender ? -settings.Orientation.Rotate : 0;
                var targetSize = source.Bounds().Size();
                var maskTask = settings.GrabCut.CreateMaskAsync(targetSize, rotateFlip, token);
                // Waiting with the token throws OperationCanceledException on cancellation; Render
                // logs and rethrows it.
                maskTask.Wait(token);
                if (!maskTask.IsCanceled && maskTask.Exception is null && maskTask.Result is not null)
                {
                    IppImage result = maskTask.Result!;
                    // Renders the GrabCut result into the mask task's buffer before the cache is
                    // built from it.
                    new GrabCutBitmap(source, null, 5, token).CopyPixels(result.Bounds, result.Buffer, result.BufferSize, result.Stride);
                    if (!token.IsCancellationRequested)
                    {
                        return new SuperGrabCutCache(ImagePyramid, result, version);
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Refreshes the mask cache, then returns a Bgra32 multi-scale bitmap limited to its current
    /// level. Cancellation propagates to the caller after being logged.
    /// </summary>
    protected override BitmapSource Render(Settings settings, CancellationToken token, bool original)
    {
        try
        {
            Console.WriteLine("RENDER ZERO initial step");
            token.ThrowIfCancellationRequested();
            // A null result from GenerateMask leaves the previous mask in place rather than
            // clearing it.
            _currentBitmap = GenerateMask(settings, token) ?? _currentBitmap;
            var bitmap = CreateMultiScaleBitmap(settings, null, destinationFormat: PixelFormats.Bgra32, before: false);
            bitmap.CurrentLevelOnly = true;

            
            Console.WriteLine("RENDER ZERO final step");

            return bitmap;
        }
        catch (OperationCanceledException)
        {
            Console.WriteLine("OPERATION STOP");
            throw;
        }
    }
}
