/*
 * Builds the edited picture as a chain of bitmap stages, each wrapping the one before.
 * CreateRenderChain first gathers every masked tool into one MaskHelper: graduated, radial, paint,
 * geometry, luminosity and cluster masks, plus the tilt-shift and desaturate shapes. It then wraps
 * the source in geometric stages, then tonal and colour stages that consult that helper, a final
 * mask stage, overlays, and a conversion to the destination colour space. InitializePyramid
 * prepares the preview inputs, including the airlight estimate that the dehaze stage reads, so it
 * has to run before a chain with dehaze is built. RenderOriginalImage gives the picture with only
 * orientation and crop applied.
 */
using Newtonsoft.Json;
using Calretec.Engine.Converters;
using Calretec.Imaging;
using Calretec.Imaging.BitmapSources;
using Calretec.Imaging.Crop;
using Calretec.Imaging.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Engine.Models
{
    /// <summary>
    /// Represents a RenderingEngineEditorV2.
    /// </summary>
    public class RenderingEngineEditorV2 : RenderingEngine
    {
        /// <summary>
        /// Initializes a new instance of the RenderingEngineEditorV2 class.
        /// </summary>
        /// <param name="path">Path for this rendering operation.</param>
        /// <param name="readyDelegate">Ready delegate for this rendering operation.</param>
        public RenderingEngineEditorV2(string path, EventHandler<List<Exception>> readyDelegate)
            : base(path, readyDelegate)
        {
            FrameCore.IgnoreColorProfile = true;
        }
        #region Shared
        /// <summary>
        /// Creates the render chain using the specified source.
        /// </summary>
        /// <param name="source">Source for the render chain.</param>
        /// <param name="settings">Settings for the render chain.</param>
        /// <param name="scale">Scale for the render chain.</param>
        /// <param name="destinationColorContext">Destination color context for the render chain.</param>
        /// <param name="destinationFormat">Destination format for the render chain.</param>
        /// <param name="renderTexts">Render texts for the render chain.</param>
        /// <param name="applyWatermark">Apply watermark for the render chain.</param>
        /// <returns>The requested render chain.</returns>
        public override BitmapSource CreateRenderChain(BitmapSource source, Settings settings, double scale, ColorContext destinationColorContext, PixelFormat destinationFormat, bool renderTexts, bool applyWatermark = false)
        {
            // A null destination colour context means sRGB output.
            if (destinationColorContext == null)
            {
                destinationColorContext = ColorContextHelper.sRgbColorContext;
            }

            // PixelFormats.Default means 32-bit BGR output.
            if (destinationFormat == PixelFormats.Default)
            {
                destinationFormat = PixelFormats.Bgr32;
            }

            // Every stage below works on 128-bit float RGBA pixels. Near the end this conversion
            // is unwrapped again if no stage was added on top of it and the input was already
            // Rgba64.
            source = new IppFormatConvertedBitmap(source, PixelFormats.Rgba128Float);

            // Only quarter turns of 90 or 270 degrees swap the axes, so width and height are the
            // oriented picture's size. Settings.Orientation is read here without a null check, so
            // it must be set.
            var rotated = settings.Orientation.IsActive && settings.Orientation.Rotate % 180 != 0;

            var width = rotated ? SourcePixelHeight : SourcePixelWidth;
            var height = rotated ? SourcePixelWidth : SourcePixelHeight;

            // Each mask tool's stored points are passed through this matrix, which is the result
            // of GetRelativeToAbsolute multiplied by the render scale.
            var transform = GetRelativeToAbsolute(settings);
            transform.Scale((float)scale, (float)scale);

            // Example: a 3000x2000 source at scale 0.5 gives destWidth 1500, destHeight 1000,
            // destMax 1500 and destDiagonal about 1802.8. Stroke and circle radii below are
            // multiplied by destMax, so a stroke radius of 0.02 becomes 30 pixels.
            var destWidth = width * scale;
            var destHeight = height * scale;
            var destMax = Math.Max(destWidth, destHeight);
            var destDiagonal = Math.Sqrt(destWidth * destWidth + destHeight * destHeight);

            // Collects every masked filter of this render. The exposure, basic-adjustment, HSL and
            // blur stages, and the final MaskGeneratorBitmap, all read this one helper, so the
            // gathering must finish before they are built.
            var maskHelper = new Calretec.Imaging.BitmapSources.MaskHelper();

            if (settings.GraduatedFilter is object && settings.GraduatedFilter.AffectsRender)
            {
                maskHelper.GraduatedFilters.AddRange(from p in settings.GraduatedFilter.GraduatedFilters
                                                     select p.ToModel(transform));
            }

            if (settings.RadialFilter is object && settings.RadialFilter.AffectsRender)
            {
                maskHelper.RadialFilters.AddRange(from p in settings.RadialFilter.RadialFilters
                                                  select p.ToModel(transform));
            }

            if (settings.PaintFilter is object && settings.PaintFilter.AffectsRender)
            {
                foreach (var item in settings.PaintFilter.PaintFilters)
                {
                    // Each paint filter is copied field by field into a render model. Only the
                    // strokes change units: radius is scaled by destMax and points go through the
                    // transform.
                    var model = new PaintFilterModel
                    {
                        Contrast = item.Contrast,
                        Saturation = item.Saturation,
                        Exposure = item.Exposure,
                        Brightness = item.Brightness,
                        Vibrance = item.Vibrance,
                        Blur = item.Blur,
                        Clarity = item.Clarity,
                        Sharpness = item.Sharpness,
                        Temperature = item.Temperature,
                        Shadows = item.Shadows,
                        Highlights = item.Highlights,
                        InvertMask = item.InvertMask,
                    };

                    foreach (var stroke in item.Strokes)
                    {
                        var newStroke = new PaintFilterModel.StrokeModel
                        {
                            Hardness = stroke.Hardness,
                            Opacity = stroke.Opacity,
                            Mask = stroke.Mask,
                            Value = stroke.Value,
                            Flow = stroke.Flow,
                            Radius = stroke.Radius * destMax,
                            Points = (from p in stroke.Points select transform.Transform(p)).ToList(),
                        };

                        model.Strokes.Add(newStroke);
                    }

                    maskHelper.PaintFilters.Add(model);
                }
            }

            if (settings.TiltShift is object && settings.TiltShift.AffectsRender)
            {
                if (settings.TiltShift.Style == TiltShiftStyle.Linear)
                {
                    // A linear tilt-shift becomes a blur-type graduated filter with its mask
                    // inverted. The blur stage near the end picks it up through the helper's Blur
                    // semantic.
                    maskHelper.GraduatedFilters.Add(new GraduatedFilterModel(transform.Transform(settings.TiltShift.StartPoint), transform.Transform(settings.TiltShift.EndPoint))
                    {
                        Blur = settings.TiltShift.BlurRadius,
                        MidPoint = settings.TiltShift.MidPoint,
                        FilterType = GraduatedFilterType.Blur,
                        InvertMask = true,
                    });
                }
                else if (settings.TiltShift.Style == TiltShiftStyle.Circular)
                {
                    // A circular tilt-shift uses the same radius on both axes, scaled by the
                    // longer edge. Example: radius 0.2 at destMax 1500 gives 300 pixels each way.
                    maskHelper.RadialFilters.Add(new RadialFilterModel(transform.Transform(settings.TiltShift.Center), settings.TiltShift.Radius * destMax, settings.TiltShift.Radius * destMax)
                    {
                        Blur = settings.TiltShift.BlurRadius,
                        InvertMask = true,
                        Feather = settings.TiltShift.Feather,
                    });
                }
                else if (settings.TiltShift.Style == TiltShiftStyle.Freeform)
                {
                    // A freeform tilt-shift becomes a single paint filter that carries only the
                    // blur radius and an inverted mask, built from all of its strokes.
                    var model = new PaintFilterModel
                    {
                        Blur = settings.TiltShift.BlurRadius,
                        InvertMask = true,
                    };

                    foreach (var stroke in settings.TiltShift.Strokes)
                    {
                        var newStroke = new PaintFilterModel.StrokeModel
                        {
                            Hardness = stroke.Hardness,
                            Opacity = stroke.Opacity,
                            Flow = stroke.Flow,
                            Value = stroke.Value,
                            Mask = stroke.Mask,
                            Radius = stroke.Radius * destMax,
                            Points = (from p in stroke.Points select transform.Transform(p)).ToList(),
                        };

                        model.Strokes.Add(newStroke);
                    }

                    maskHelper.PaintFilters.Add(model);
                }

            }

            // The desaturate tool's shape takes its saturation as a masked filter, gathered like
            // the tilt-shift's blur (its Global style is identity).
            if (settings.Desaturate is object && settings.Desaturate.AffectsRender)
            {
                var desaturate = settings.Desaturate;

                if (desaturate.Style == DesaturateStyle.Linear)
                {
                    maskHelper.GraduatedFilters.Add(new GraduatedFilterModel(transform.Transform(desaturate.StartPoint), transform.Transform(desaturate.EndPoint))
                    {
                        Saturation = desaturate.Saturation,
                        MidPoint = desaturate.MidPoint,
                    });
                }
                else if (desaturate.Style == DesaturateStyle.Radial)
                {
                    // The radius is relative to the picture's width (DesaturateBehavior.Radius).
                    maskHelper.RadialFilters.Add(new RadialFilterModel(transform.Transform(desaturate.Center), desaturate.Radius * destWidth, desaturate.Radius * destWidth)
                    {
                        Saturation = desaturate.Saturation,
                        Feather = desaturate.Feather,
                    });
                }
                else if (desaturate.Style == DesaturateStyle.Paint)
                {
                    // The desaturate paint strokes are converted by their own ToModel with
                    // destMax, instead of the field-by-field copy used above.
                    maskHelper.PaintFilters.Add(new PaintFilterModel(from p in desaturate.Strokes select p.ToModel(transform, destMax)) { Saturation = desaturate.Saturation });
                }
                else if (desaturate.Style == DesaturateStyle.Geometry && !string.IsNullOrEmpty(desaturate.Geometry))
                {
                    // The geometry string is expanded into one or more geometry filters, each
                    // taking the desaturate saturation. A null or empty string adds none.
                    foreach (var model in LayerModelExtensions.ToModels(desaturate.Geometry, transform, destMax))
                    {
                        model.Saturation = desaturate.Saturation;
                        maskHelper.GeometryFilters.Add(model);
                    }
                }
            }

            // The mask tool's filters and the geometry, luminosity-mask and colour-range layers
            // are masked filters too.
            if (settings.Mask is object && settings.Mask.AffectsRender)
            {
                // The mask tool adds to all four positional lists at once. Each path filter can
                // yield several geometry models, hence SelectMany.
                maskHelper.GraduatedFilters.AddRange(from p in settings.Mask.GraduatedFilters select p.ToModel(transform));
                maskHelper.RadialFilters.AddRange(from p in settings.Mask.RadialFilters select p.ToModel(transform));
                maskHelper.PaintFilters.AddRange(from p in settings.Mask.PaintFilters select p.ToModel(transform, destMax));
                maskHelper.GeometryFilters.AddRange(settings.Mask.PathFilters.SelectMany(p => p.ToModels(transform, destMax)));
            }

            if (settings.GeometryFilter is object && settings.GeometryFilter.AffectsRender)
            {
                maskHelper.GeometryFilters.AddRange(from p in settings.GeometryFilter.Masks select p.ToModel(transform, destMax));
            }

            if (settings.LuminosityMask is object && settings.LuminosityMask.AffectsRender)
            {
                // Luminosity masks take no transform and no size, since they carry no points.
                // Colour-range masks below are added to the same list.
                maskHelper.LuminosityMasks.AddRange(from p in settings.LuminosityMask.LuminosityMasks select p.ToModel());
            }

            if (settings.ColorRangeFilter is object && settings.ColorRangeFilter.AffectsRender)
            {
                maskHelper.LuminosityMasks.AddRange(from p in settings.ColorRangeFilter.Masks select p.ToModel());
            }

            if (settings.Orientation is object && settings.Orientation.AffectsRender)
            {
                // Orientation is applied only after the masks are gathered, and their coordinates
                // use the oriented width and height computed above.
                source = new RotateFlipBitmapOld(source, settings.Orientation.Rotate, settings.Orientation.FlipX, settings.Orientation.FlipY);
            }

            if (settings.Dust is object && settings.Dust.AffectsRender)
            {
                // Dust comes before the crop: its spots go into the oriented picture's pixels.
                var dusts = (from p in settings.Dust.Dusts select p.ToModel(float3x3.CreateScaling((float)destWidth, (float)destHeight), destDiagonal)).ToList();
                // The dust spots' points are scaled only by the destination size, not by the mask
                // transform, and their sizes by the diagonal.
                source = new DustCleanedBitmap(source, dusts, 10 * scale, 1);
            }

            if (settings.Keystone is object && settings.Keystone.AffectsRender)
            {
                var warpTransform = settings.Keystone.GetPerspectiveTransform(source.PixelWidth, source.PixelHeight);

                // A perspective matrix with a zero determinant is skipped, leaving the picture
                // unwarped.
                if (!warpTransform.Determinant.IsZero())
                {
                    source = new WarpPerspectiveBitmap(source, warpTransform, settings.Keystone.IsUnconstrained);
                }
            }

            if (settings.Crop is object && settings.Crop.AffectsRender)
            {
                // The relative crop rectangle is scaled to oriented pixels. Example: CropRect
                // (0.1, 0.1, 0.8, 0.8) at 1500x1000 gives (150, 100, 1200, 800).
                var transform0 = Matrix.Identity;
                transform0.Scale(width * scale, height * scale);
                var transformedCropRect = transform0.Transform(settings.Crop.CropRect);

                try
                {
                    // The helper uses the current source size, which is after any keystone warp,
                    // and gives the crop rectangle in the coordinates of the rotated picture's
                    // bounds.
                    var cropHelper = new CropHelper(source.PixelWidth, source.PixelHeight, settings.Crop.Angle, transformedCropRect);

                    if (cropHelper.CropRectInTransformedBoundsCoordinates.Width != 0 &&
                        cropHelper.CropRectInTransformedBoundsCoordinates.Height != 0)
                    {
                        if (!settings.Crop.Angle.IsZero())
                        {
                            // The straightening rotation comes first, so the crop rectangle from
                            // the helper lines up with the rotated bounds.
                            source = new RotatedBitmap2(source, settings.Crop.Angle, new Int32Rect())
                            {
                                CodePath = Imaging.CodePath.IPPAsm
                            };
                        }

                        source = new CroppedBitmapEx(source, cropHelper.CropRectInTransformedBoundsCoordinates);
                    }
                    else
                    {
                        // A crop that collapses to zero width or height makes the whole render
                        // return null, and so does any exception from the crop helper or stages
                        // below. Callers must handle a null result.
                        return null;
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }

            if (settings.RedEyeCorrection is object && settings.RedEyeCorrection.AffectsRender)
            {
                var redEye = settings.RedEyeCorrection;
                // Only active eye corrections are passed on, each mapped through the transform and
                // scaled by destMax.
                var eyes = from p in redEye.RedEyeCorrections where p.IsActive select p.ToModel(transform, destMax);
                source = new RedEyeCorrectedBitmap(source, eyes, redEye.MedianRadius, redEye.CloseRadius, redEye.Threshold, redEye.Algo, redEye.ShowRedness, redEye.ThresholdRB, redEye.ThresholdBG, redEye.ThresholdR);
            }

            // Deblur's kernel is traced by its tool (DeblurSettings.UpdateKernel); until a trace
            // ends there is none.
            if (settings.Deblur is object && settings.Deblur.IsActive && settings.Deblur.Kernel is object)
            {
                source = new DebluredBitmap(source, settings.Deblur.Kernel);
            }

            // These flags decide whether brightness and saturation are applied by
            // BasicAdjustmentsBitmap or folded into the HSL or black-and-white tables further
            // down.
            bool ignoreBrightness = false, ignoreSaturation = false, saturation = false, brightness = false;

            // Cluster masks are masked filters too; each seed takes the colour under its centre
            // from the pixels here, which its mask is built over (maskSource below).
            if (settings.ClusterMask is object && settings.ClusterMask.AffectsRender)
            {
                foreach (var seed in settings.ClusterMask.Masks)
                {
                    // Each seed samples the source as it stands here, after the geometric, red-eye
                    // and deblur stages but before any tonal change.
                    maskHelper.ClusterMasks.Add(seed.ToModel(transform, destDiagonal, source));
                }
            }

            // Masks with the Exposure semantic force the exposure stage even when every global
            // value is neutral.
            var basicAdjustmentsMask = !maskHelper.IsIdentity(source.Bounds(), MaskSemantic.Exposure);
            // Kept so the final MaskGeneratorBitmap builds its masks over the same pixels the
            // cluster seeds sampled, not over the adjusted result.
            var maskSource = source;

            #region Basic Adjustments
            if (settings.BasicAdjustments.AffectsRender || basicAdjustmentsMask)
            {
                // The stage is skipped when exposure, temperature, tint and both black points are
                // zero, the white point is one, and no exposure mask exists.
                if (!settings.BasicAdjustments.Exposure.IsZero() ||
                    !settings.BasicAdjustments.Temperature.IsZero() ||
                    !settings.BasicAdjustments.BlackPoint.IsZero() ||
                    !settings.BasicAdjustments.MinBlackPoint.IsZero() ||
                    !settings.BasicAdjustments.WhitePoint.IsOne() ||
                    !settings.BasicAdjustments.Tint.IsZero() ||
                    basicAdjustmentsMask)
                {
                    source = new ExposureAndWhiteBalanceBitmap(source, ColorSpaces.sRGB,
                        settings.BasicAdjustments.Exposure,
                        settings.BasicAdjustments.Temperature,
                        settings.BasicAdjustments.Tint,
                        settings.BasicAdjustments.BlackPoint,
                        settings.BasicAdjustments.WhitePoint,
                        settings.BasicAdjustments.MinBlackPoint)
                    {
                        MaskHelper = maskHelper
                    };
                }
            }
            #endregion

            #region White Balance
            // The white balance tool's temperature and tint shift the white as the basic
            // adjustments' ones do; its picked kelvin (WhiteBalanceBehavior) is balanced to the
            // default one, the temperature GetCCTAt gives a neutral grey.
            if (settings.WhiteBalance is object && settings.WhiteBalance.AffectsRender)
            {
                // Only temperature, tint and the picked kelvin are used. Exposure and black points
                // pass as 0 and the white point as 1, and no MaskHelper is attached, so this shift
                // is global.
                source = new ExposureAndWhiteBalanceBitmap(source, ColorSpaces.sRGB, 0, settings.WhiteBalance.Temperature, settings.WhiteBalance.Tint, 0, 1, 0,
                    kelvin: settings.WhiteBalance.TemperatureKelvin, neutralKelvin: WhiteBalanceSettings.DefaultTemperature);
            }
            #endregion

            #region HSL
            // With HSL or black and white active, brightness goes into their tables instead. With
            // HSL active, so does saturation. Example: HSL on and basic saturation 20 means
            // BasicAdjustmentsBitmap ignores saturation, and HSLBitmap receives 20 through
            // GetSaturationTable.
            ignoreBrightness = settings.HSL.AffectsRender || settings.BlackAndWhite.AffectsRender;
            ignoreSaturation = settings.HSL.AffectsRender;
            saturation = settings.BasicAdjustments.IsActive && !settings.BasicAdjustments.Saturation.IsZero();
            // The mask checks use the current bounds. Each one asks whether any gathered mask
            // touches that adjustment.
            var maskedSaturation = !maskHelper.IsIdentity(source.Bounds(), MaskSemantic.Saturation);
            brightness = settings.BasicAdjustments.IsActive && !settings.BasicAdjustments.Brightness.IsZero();
            var maskedBrightness = !maskHelper.IsIdentity(source.Bounds(), MaskSemantic.Brightness);
            var masked = !maskHelper.IsIdentity(source.Bounds(), MaskSemantic.Contrast | MaskSemantic.Shadows | MaskSemantic.Highlights | MaskSemantic.Blacks | MaskSemantic.Whites | MaskSemantic.Clarity);
            var adjusted = !settings.BasicAdjustments.Contrast.IsZero() ||
                !settings.BasicAdjustments.Blacks.IsZero() ||
                !settings.BasicAdjustments.Shadows.IsZero() ||
                !settings.BasicAdjustments.Highlights.IsZero() ||
                !settings.BasicAdjustments.Whites.IsZero() ||
                !settings.BasicAdjustments.Clarity.IsZero();

            // Saturation and brightness count toward building the basic stage only when they are
            // not handed to HSL or black and white.
            if (!ignoreSaturation)
            {
                adjusted |= saturation;
                masked |= maskedSaturation;
            }

            if (!ignoreBrightness)
            {
                adjusted |= brightness;
                masked |= maskedBrightness;
            }

            // Global adjustments count only while the tool is active, but masks alone still build
            // the stage, since masked is not gated.
            adjusted &= settings.BasicAdjustments.IsActive;

            if (adjusted || masked)
            {
                source = new BasicAdjustmentsBitmap(source, settings.BasicAdjustments.Brightness, settings.BasicAdjustments.Contrast, settings.BasicAdjustments.Blacks, settings.BasicAdjustments.Shadows, settings.BasicAdjustments.Highlights, settings.BasicAdjustments.Whites, settings.BasicAdjustments.Clarity, settings.BasicAdjustments.Saturation, 0)
                {
                    MaskHelper = maskHelper,
                    IgnoreBrightness = ignoreBrightness,
                    IgnoreSaturation = ignoreSaturation,
                };
            }

            if (settings.HSL is object && settings.HSL.AffectsRender)
            {
                // A shown mask index replaces the HSL result with a greyscale view of that mask's
                // table.
                if (settings.HSL.ShowMaskIndex != -1)
                {
                    source = new BlackAndWhiteBitmap(source, settings.HSL.GetMaskTable(), true);
                }
                else if (settings.HSL.Mode != HSLMode.BlackAndWhite)
                {
                    // The basic saturation and brightness travel inside the HSL tables. The helper
                    // is attached only if a saturation or brightness mask exists, otherwise null.
                    source = new HSLBitmap(source, settings.HSL.GetHueTable(settings.HSL.Hue),
                        settings.HSL.GetSaturationTable(saturation ? settings.BasicAdjustments.Saturation : 0, maskedSaturation),
                        settings.HSL.GetLuminosityTable(brightness ? settings.BasicAdjustments.Brightness : 0, maskedBrightness))
                    {
                        MaskHelper = maskedSaturation || maskedBrightness ? maskHelper : null,
                    };
                }
                else
                {
                    // In the HSL tool's black-and-white mode, only brightness is folded in,
                    // through the black-and-white table.
                    source = new BlackAndWhiteBitmap(source, settings.HSL.GetBlackAndWhiteTable(brightness ?
                        settings.BasicAdjustments.Brightness : 0, maskedBrightness), false);
                }
            }
            #endregion

            #region Black And White
            if (settings.BlackAndWhite.AffectsRender)
            {
                // An index of -1 means no mask is shown. Any other index renders that mask's table
                // as greyscale instead of the conversion.
                if (settings.BlackAndWhite.ShowMaskIndex == -1)
                {
                    source = new BlackAndWhiteBitmap(source, settings.BlackAndWhite.GetTable(brightness ? settings.BasicAdjustments.Brightness : 0, maskedBrightness), false);
                }
                else
                {
                    source = new BlackAndWhiteBitmap(source, settings.BlackAndWhite.GetMaskTable(), true);
                }
            }
            #endregion

            #region Tone Curve
            if (settings.ToneCurve is object && settings.ToneCurve.AffectsRender)
            {
                // A channel whose curve does not affect the render passes a null table. The tables
                // are sized by the engine's TileSize.
                var red = settings.ToneCurve.IsRedAffecting ? settings.ToneCurve.GetRedTable(TileSize) : null;
                var green = settings.ToneCurve.IsGreenAffecting ? settings.ToneCurve.GetGreenTable(TileSize) : null;
                var blue = settings.ToneCurve.IsBlueAffecting ? settings.ToneCurve.GetBlueTable(TileSize) : null;
                var master = settings.ToneCurve.IsMasterAffecting ? settings.ToneCurve.GetMasterTable(TileSize) : null;
                // The alpha curve is used only when denoise or sharpen is also active and the
                // curve affects alpha.
                var alpha = ((settings.Denoise is object && settings.Denoise.AffectsRender) ||
                    (settings.Sharpen is object && settings.Sharpen.AffectsRender)) && settings.ToneCurve.IsAlphaAffecting ?
                    settings.ToneCurve.GetAlphaTable(TileSize) : null;
                source = new ToneMapedBitmap2(source, master, red, green, blue, alpha);
            }
            #endregion

            #region Denoise
            if (settings.Denoise is object && settings.Denoise.AffectsRender)
            {
                // The spatial strengths are multiplied by scale, so a smaller preview uses
                // proportionally smaller values. The sigmas are fractions of their maxima.
                source = new DenoisedBitmap(source,
                    settings.Denoise.Lambda * scale, settings.Denoise.Sigma * settings.Denoise.MaxSigma, settings.Denoise.Blend,
                    settings.Denoise.LambdaColor * scale, settings.Denoise.SigmaColor * settings.Denoise.MaxSigmaColor, settings.Denoise.BlendColor,
                    settings.Denoise.LambdaAttenuation, settings.Denoise.Iterations)
                {
                    AddNoise = settings.Denoise.AddNoise,
                    IsPhotoEditor = true,
                    IsYUV = settings.Denoise.IsYUV
                };
            }
            #endregion

            #region Dehaze
            if (settings.Dehaze is object && settings.Dehaze.AffectsRender)
            {
                // AirlightEstimation is set by InitializePyramid. The dehaze stage uses that
                // stored estimate, not one measured on the current chain.
                source = new DehazedBitmap(source, settings.Dehaze.Amount, settings.Dehaze.Radius, AirlightEstimation, settings.Dehaze.RefineLambda, settings.Dehaze.RefineSigmaColor, settings.Dehaze.W, settings.Dehaze.T0);
            }
            #endregion

            #region Sharpen
            // Settings.Sharpen is read without a null check here. A zero or negative amount skips
            // the stage.
            if (settings.Sharpen.AffectsRender && settings.Sharpen.Amount > 0)
            {
                source = new UnsharpMaskBitmapYUV(source, settings.Sharpen.GetUnsharpMask1D(scale), settings.Sharpen.Threshold, settings.Sharpen.EdgeBlurRadius, settings.Sharpen.FadeAmount);
            }
            #endregion

            if (!maskHelper.IsIdentity(source.Bounds(), MaskSemantic.Blur))
            {
                // Example: BlurRadius 0.1 and destWidth 1500 give 3. Note that destWidth already
                // includes scale, so scale counts once. Radii under one third of a pixel are
                // skipped as invisible.
                var radius = settings.TiltShift.BlurRadius * destWidth * 0.02;

                if (radius.GreaterThanOrClose(1.0 / 3.0))
                {
                    // One radius, taken from the tilt-shift settings, serves every blur-semantic
                    // mask, including blur graduated filters from the other tools.
                    source = new TiltShiftedBitmap3(source, (float)radius, 0)
                    {
                        MaskHelper = maskHelper,
                    };
                }
            }

            #region Texture
            if (settings.Texture is object && settings.Texture.AffectsRender)
            {
                var divides = 0;

                // An unknown texture id skips the texture stage.
                if (TextureIdToTextureConverter.Textures.FirstOrDefault(p => p.Id == settings.Texture.TextureId) is Texture texture)
                {
                    var textureWidth = texture.Width;
                    var textureHeight = texture.Height;
                    var pixelWidth = source.PixelWidth;
                    var pixelHeight = source.PixelHeight;

                    // When both the texture and the picture are non-square but differ in
                    // orientation, the texture sides are swapped before fitting.
                    if (textureWidth != textureHeight && pixelWidth != pixelHeight && pixelWidth > pixelHeight != textureWidth > textureHeight)
                    {
                        var temp = textureWidth;
                        textureWidth = textureHeight;
                        textureHeight = temp;
                    }

                    // Example: a picture of 1000x800 and a texture of 4000x3000 give 0.25 and
                    // 0.267, so the larger factor is 0.267.
                    var t0 = (double)pixelWidth / (double)textureWidth;
                    var t1 = (double)pixelHeight / (double)textureHeight;
                    var scaleFactor = Math.Max(t0, t1);

                    // The factor doubles while doubling stays at or below one. It ends in (0.5, 1]
                    // and counts the steps. In the example, 0.267 becomes 0.533 and the step count
                    // becomes 1. The count is passed as divides.
                    while (!scaleFactor.IsZero() && scaleFactor * 2 <= 1 + 0.000001)
                    {
                        scaleFactor *= 2;
                        divides++;
                    }

                    if (!scaleFactor.IsZero())
                    {
                        source = new TexturedBitmap(source, texture, settings.Texture.BlendMode, settings.Texture.Linear, settings.Texture.Intensity, settings.Texture.Fill, settings.Texture.OffsetX, settings.Texture.OffsetY, divides)
                        {
                            CodePath = Imaging.CodePath.IPPAsm
                        };
                    }
                }
            }
            #endregion

            #region Colorize
            // The chain's pixels are 128-bit sRGB (converted from sRGB to the destination at the
            // end), so the tint is applied by the sRGB form of the filter.
            if (settings.Colorize is object && settings.Colorize.AffectsRender)
            {
                source = new ColorizedBitmapSRGB(source, settings.Colorize.Hue, settings.Colorize.Saturation, settings.Colorize.PreserveLuminosity);
            }
            #endregion

            #region Color Balance
            if (settings.ColorBalance is object && settings.ColorBalance.AffectsRender)
            {
                // Basic mode uses one hue, SplitToning uses a shadows and a highlights pair, and
                // any other mode uses the three-range colourizer.
                if (settings.ColorBalance.Mode == ColorBalanceMode.Basic)
                {
                    source = new ColorizedBitmap2(source, settings.ColorBalance.Hue,
                        settings.ColorBalance.Saturation, settings.ColorBalance.PreserveLuminosity);
                }
                else if (settings.ColorBalance.Mode != ColorBalanceMode.SplitToning)
                {
                    source = new TripleColorizedBitmap2(source,
                        settings.ColorBalance.ShadowsHue, settings.ColorBalance.ShadowsSaturation,
                        settings.ColorBalance.MidtonesHue, settings.ColorBalance.MidtonesSaturation,
                        settings.ColorBalance.HighlightsHue, settings.ColorBalance.HighlightsSaturation,
                        settings.ColorBalance.PreserveLuminosity);
                }
                else
                {
                    source = new DoubleColorizedBitmap2(source,
                        settings.ColorBalance.SplitToningShadowsHue, settings.ColorBalance.SplitToningShadowsSaturation,
                        settings.ColorBalance.SplitToningHighlightsHue, settings.ColorBalance.SplitToningHighlightsSaturation,
                        settings.ColorBalance.PreserveLuminosity);
                }
            }
            #endregion

            #region Grain
            if (settings.Grain is object && settings.Grain.AffectsRender)
            {
                // Grain takes the render scale as well as its amount.
                source = new DitheredBitmap(source, settings.Grain.Amount, scale);
            }
            #endregion

            #region Vignetting
            if (settings.Vignetting is object && settings.Vignetting.AffectsRender)
            {
                source = new VignettingBitmap(source, settings.Vignetting.Amount, settings.Vignetting.MidPoint, settings.Vignetting.Feather)
                {
                    CodePath = Imaging.CodePath.IPPAsm
                };
            }
            #endregion

            if (maskHelper.HasFilters)
            {
                // Added last among the adjustment stages, and only when some masked filter was
                // gathered, so it wraps all of them.
                source = new MaskGeneratorBitmap(source, maskSource)
                {
                    MaskHelper = maskHelper,
                };
            }

            #region Luminosity Mask
            // When an active, non-identity luminosity mask has a shown index, the output is that
            // mask's view. LUT, text and frame are then left out.
            if (!settings.LuminosityMask.IsActive || settings.LuminosityMask.IsIdentity || settings.LuminosityMask.ShowMaskAtIndex == -1)
            {
                #region Lut
                if (settings.Lut is object && settings.Lut.AffectsRender)
                {
                    // FirstOrDefault gives null when no LUT has the id, and that null is passed to
                    // LutBitmap.
                    var newLut = (from p in LutIdToLutConverter.Luts
                                  where p.Id == settings.Lut.Id
                                  select p).FirstOrDefault();

                    source = new LutBitmap(source, newLut);
                }
                #endregion

                #region Frame and Text
                if (renderTexts)
                {
                    if (settings.Text is object && settings.Text.AffectsRender)
                    {
                        // Example: a 1500x1000 result gives min 1000 × 0.01 / (4/3) = 7.5.
                        var factor = Math.Min(source.PixelWidth, source.PixelHeight) * 0.01 / (4.0 / 3);
                        // Text boxes follow the straightening angle only while the crop affects
                        // the render.
                        var angle = settings.Crop.AffectsRender ? settings.Crop.Angle : 0;
                        var textDatas = new List<TextData>();

                        foreach (var item in settings.Text.TextBoxes)
                        {
                            // Each text box is cloned for the final pixel size, so the settings'
                            // boxes stay unchanged.
                            var textBox = item.Clone(source.PixelWidth, source.PixelHeight, factor, angle);
                            textDatas.Add(textBox);
                        }

                        // The font sizes are already scaled by Clone (AdjustFontSize), so the
                        // text layer adds no scale of its own.
                        source = new TextBitmap(source, textDatas, 1.0);
                    }
                }

                if (settings.Frame is object && settings.Frame.AffectsRender)
                {
                    // An unknown frame id or a zero scale factor leaves the picture unframed.
                    if (FrameIdToFrameConverter.Frames.FirstOrDefault(p => p.Id == settings.Frame.FrameId) is Frame frame)
                    {
                        var scaleFactor = settings.Frame.ScaleFactor;

                        if (!scaleFactor.IsZero())
                        {
                            // Only a colourizable frame uses the chosen colour, and a null colour
                            // means transparent. Rotation and outside placement count only where
                            // the frame allows them.
                            var color = frame.Colorizable ? settings.Frame.Color ?? Colors.Transparent : Colors.Transparent;
                            source = new FramedBitmap3(source, frame, scaleFactor, settings.Frame.CanRotate ? settings.Frame.Angle : 0, settings.Frame.CanOutside && settings.Frame.Outside, color);
                        }
                    }
                }
                #endregion
            }
            else
            {
                // The shown index must lie within LuminosityMasks.
                var mask = settings.LuminosityMask.LuminosityMasks[settings.LuminosityMask.ShowMaskAtIndex];
                source = new LuminosityMaskBitmap(source, mask.Input, mask.Table);
            }
            #endregion

            // If no stage wrapped the float conversion and the input was already Rgba64, the
            // conversion is dropped and the input goes straight to the colour conversion.
            if (source is IppFormatConvertedBitmap ippFormatConvertedBitmap)
            {
                if (ippFormatConvertedBitmap.Source.Format == PixelFormats.Rgba64)
                {
                    source = ippFormatConvertedBitmap.Source;
                }
            }

            if (applyWatermark)
            {
                // The watermark is blended after every edit and overlay but before the colour
                // conversion.
                source = new AlphaBlendBitmap(source, GetWatermarkLevel(scale), true, true);
            }

            // A destination profile whose URI text contains "sRGB" (case-sensitive) gets an
            // sRGB-to-sRGB conversion that only changes the pixel format. A profile without a URI,
            // or any other profile, is converted to its ICC profile.
            if (destinationColorContext is null || destinationColorContext.ProfileUri is object && destinationColorContext.ProfileUri.OriginalString is object && destinationColorContext.ProfileUri.OriginalString.Contains("sRGB"))
            {
                source = new ColorSpaceConvertedBitmap(source, dng_space_sRGB.Instance, dng_space_sRGB.Instance, destinationFormat);
            }
            else
            {
                source = new ColorSpaceConvertedBitmap(source, dng_space_sRGB.Instance, ColorSpaceConvertedBitmap.GetICCProfile(destinationColorContext), destinationFormat);
            }

            return source;
        }
        #endregion

        #region Preview
        /// <summary>
        /// Initializes the pyramid using the specified token.
        /// </summary>
        /// <param name="token">Token for the pyramid initialization.</param>
        protected override void InitializePyramid(CancellationToken token)
        {
            var timer = new Stopwatch();
            timer.Start();

            // Cancellation is checked here and at each halved level, not inside the long first
            // block.
            token.ThrowIfCancellationRequested();

            BitmapSource baseSource = _SourceImage;
            // Sources with more than one byte per channel keep 16-bit channels through the base
            // conversion and the filtered level.
            var hasExtraBits = baseSource.Format.BytesPerChannel() > 1;

            // The limit assumes 16 bytes per pixel, and the 16L keeps the product in 64 bits.
            // Example: 16000x12000 is 3.07e9 bytes, over int.MaxValue, so it is halved once to
            // 8000x6000.
            while (baseSource.PixelWidth * baseSource.PixelHeight * 16L >= int.MaxValue)
            {
                baseSource = new TransformedBitmap(baseSource, new ScaleTransform(0.5, 0.5));
            }

            baseSource = new FormatConvertedBitmap(baseSource, hasExtraBits ? PixelFormats.Rgb48 : PixelFormats.Rgb24, null, 0);

            // The list holds the full-size level plus maximumLevel halved ones.
            var maximumLevel = MultiScaleBitmap.GetMaximumLevel(baseSource.PixelWidth, baseSource.PixelHeight);
            ImagePyramid = new List<BitmapSource>(maximumLevel + 1);

            var watch = new Stopwatch();
            watch.Start();
            // Materialises the scaled, converted image once, so every later read uses memory
            // rather than the decoder chain.
            using (var cachedBitmap = new IppMemoryBitmap(baseSource))
            {
                watch.Stop();
                cachedBitmap.Freeze();

                baseSource = cachedBitmap;

                // The colour conversion to sRGB is skipped for sRGB and for the two ProPhoto
                // perceptual profiles, matched by their Description text.
                if (_sourceICCProfile is object && (_sourceICCProfile.Description != ColorSpaces.eci_ProPhoto_RGB_v2_Perceptual.Description &&
                    _sourceICCProfile.Description != ColorSpaces.eci_ProPhoto_RGB_v4_Perceptual.Description &&
                    _sourceICCProfile.Description != ColorSpaces.sRGB.Description))
                {
                    baseSource = new ColorSpaceConvertedBitmap(baseSource, _sourceICCProfile, dng_space_sRGB.Instance, hasExtraBits ? PixelFormats.Rgb48 : PixelFormats.Rgb24);
                    baseSource.Freeze();
                }

                var t = Stopwatch.StartNew();

                // The airlight estimate works on an 8-bit, three-channel copy of the cached
                // bitmap, taken before the colour conversion above.
                var source = new IppImage(cachedBitmap, cachedBitmap.Bounds(), 0, IppFormat.ippFormat_8u_C3, cachedBitmap.Format.IsRGB());
                var w = source.Width;
                var h = source.Height;
                var minMatte = new IppImage(w, h, IppFormat.Ipp8u, default, true);
                
                w = minMatte.Width;
                h = minMatte.Height;
                var swapRadiusMatte = new IppImage(w, h, IppFormat.Ipp8u, default, true);

                // Builds the darkest-channel image per pixel. The 11x11 erosion then spreads each
                // local minimum, and both results feed EstimateAtmosphericLight.
                SSE.RGBToMin_8u_C3C1R(source, source.Stride, minMatte, minMatte.Stride, minMatte.Bounds);
                t.Stop();

                var t1 = Stopwatch.StartNew();
                IPP.MorphErode_8u_C1R(minMatte, minMatte.Stride, swapRadiusMatte, swapRadiusMatte.Stride, source.Bounds, new Int32Size(11, 11), IppiBorderType.Replicate, 0);
                t1.Stop();
                minMatte.Dispose();

                var atmosphericLight = new byte[3];
                var t2 = Stopwatch.StartNew();
                SSE.EstimateAtmosphericLight_8u_C3C1R(source, source.Stride, swapRadiusMatte, swapRadiusMatte.Stride, source.Bounds, atmosphericLight);
                swapRadiusMatte.Dispose();
                source.Dispose();
                // Stores three bytes for the dehaze stage. Every native image is disposed once the
                // estimate is taken.
                AirlightEstimation = atmosphericLight;
                t2.Stop();

                // Example: a 6000x4000 base gives a radius of 160, which is also kept in
                // _surfaceBlurRadius.
                var guidedFilterRadius = Math.Min(baseSource.PixelWidth, baseSource.PixelHeight) * 0.04;
                _surfaceBlurRadius = guidedFilterRadius;

                // The full-size pyramid level is this FGS-filtered image, not the raw source.
                baseSource = new FGSFilteredBitmap(baseSource, hasExtraBits ? PixelFormats.Rgba64 : PixelFormats.Bgra32, guidedFilterRadius, 0.03);
                baseSource.Freeze();
                var tileCached = new TileCachedBitmap(baseSource, 1024, 1024, true);
                baseSource = tileCached;

                // The tile progress is forwarded only while the copy below pulls every tile, and
                // the handler is detached once it is done.
                tileCached.ProgressPercentageChanged += Tile_ProgressPercentageChanged;
                var baseSourceCachedBitmap = new IppMemoryBitmap(tileCached);
                tileCached.ProgressPercentageChanged -= Tile_ProgressPercentageChanged;
                baseSourceCachedBitmap.Freeze();
                // The full-size level is inserted first. Each smaller level is inserted at index
                // 0, so at the end index 0 is the smallest and the last entry is full size.
                ImagePyramid.Insert(0, baseSourceCachedBitmap);
            }

            var imageScaling = 1.0;
            for (int index = maximumLevel - 1; index >= 0; index--)
            {
                token.ThrowIfCancellationRequested();

                // Each new level halves the current smallest one.
                var cachedBitmap = new IppMemoryBitmap(new SuperResizedBitmap(ImagePyramid[0], 0.5));
                cachedBitmap.Freeze();

                // The crop image is set once, to the first level tested, going down, whose long
                // edge is at most 1600. CropScale is that level's scale relative to full size.
                // Example: 6000, 3000 and 1500 long edges give 1500 and CropScale 0.25.
                if (OriginalCropImage is null)
                {
                    var source = ImagePyramid[0];

                    if (source.LongEdge() <= 1600)
                    {
                        var c = new IppMemoryBitmap(source);
                        c.Freeze();
                        CropScale = imageScaling;
                        OriginalCropImage = c;
                    }
                }

                imageScaling *= 0.5;
                ImagePyramid.Insert(0, cachedBitmap);
            }

            timer.Stop();
        }

        public override BitmapSource RenderOriginalImage(BitmapSource source, Settings settings, double scale, ColorContext destinationColorContext, System.Windows.Media.PixelFormat destinationFormat)
        {
            // The oriented size is used for the crop rectangle, as in CreateRenderChain.
            var rotated = settings.Orientation.IsActive && settings.Orientation.Rotate % 180 != 0;

            var width = rotated ? SourcePixelHeight : SourcePixelWidth;
            var height = rotated ? SourcePixelWidth : SourcePixelHeight;

            if (destinationColorContext is null)
            {
                destinationColorContext = ColorContextHelper.sRgbColorContext;
            }

            if (destinationFormat == PixelFormats.Default)
            {
                destinationFormat = PixelFormats.Bgr32;
            }

            if (settings.Orientation.IsActive && !settings.Orientation.IsIdentity)
            {
                // Unlike the render chain, orientation is applied before the float conversion, so
                // the IppFormatConvertedBitmap stays on top for the unwrap check below.
                source = new RotateFlipBitmapOld(source, settings.Orientation.Rotate, settings.Orientation.FlipX, settings.Orientation.FlipY);
            }

            source = new IppFormatConvertedBitmap(source, PixelFormats.Rgba128Float);

            if (settings.Crop.IsActive && !settings.Crop.IsIdentity)
            {
                var transform = Matrix.Identity;
                transform.Scale(width * scale, height * scale);
                // The rectangle is rebuilt from its two mapped corners.
                var transformedCropRect = new Rect(transform.Transform(settings.Crop.CropRect.TopLeft), transform.Transform(settings.Crop.CropRect.BottomRight));

                try
                {
                    // Here a zero-sized crop rectangle is not checked, unlike the render chain.
                    var cropHelper = new CropHelper(source.PixelWidth, source.PixelHeight, settings.Crop.Angle, transformedCropRect);

                    if (!settings.Crop.Angle.IsZero())
                    {
                        source = new RotatedBitmap2(source, settings.Crop.Angle, new Int32Rect())
                        {
                            CodePath = Imaging.CodePath.IPPAsm
                        };
                    }

                    source = new CroppedBitmapEx(source, cropHelper.CropRectInTransformedBoundsCoordinates);

                    if (source is IppFormatConvertedBitmap ippFormatConvertedBitmap)
                    {
                        if (ippFormatConvertedBitmap.Source.Format == PixelFormats.Rgba64)
                        {
                            source = ippFormatConvertedBitmap.Source;
                        }
                    }

                    if (destinationColorContext is null || destinationColorContext.ProfileUri is object && destinationColorContext.ProfileUri.OriginalString is object && destinationColorContext.ProfileUri.OriginalString.Contains("sRGB"))
                    {
                        source = new ColorSpaceConvertedBitmap(source, dng_space_sRGB.Instance, dng_space_sRGB.Instance, destinationFormat);
                    }
                    else
                    {
                        source = new ColorSpaceConvertedBitmap(source, dng_space_sRGB.Instance, ColorSpaceConvertedBitmap.GetICCProfile(destinationColorContext), destinationFormat);
                    }

                    return source;
                }
                catch (Exception)
                {
                    // On an exception, the source is returned as built so far, with no colour
                    // conversion. It may already carry the rotation.
                    return source;
                }
            }

            // The same unwrap and colour-space choice as at the end of CreateRenderChain, for
            // pictures with no active crop.
            if (source is IppFormatConvertedBitmap ippFormatConvertedBitmapEx)
            {
                if (ippFormatConvertedBitmapEx.Source.Format == PixelFormats.Rgba64)
                {
                    source = ippFormatConvertedBitmapEx.Source;
                }
            }

            if (destinationColorContext is null || destinationColorContext.ProfileUri is object && destinationColorContext.ProfileUri.OriginalString is object && destinationColorContext.ProfileUri.OriginalString.Contains("sRGB"))
            {
                source = new ColorSpaceConvertedBitmap(source, dng_space_sRGB.Instance, dng_space_sRGB.Instance, destinationFormat);
            }
            else
            {
                source = new ColorSpaceConvertedBitmap(source, dng_space_sRGB.Instance, ColorSpaceConvertedBitmap.GetICCProfile(destinationColorContext), destinationFormat);
            }

            return source;
        }
        #endregion
    }
}
