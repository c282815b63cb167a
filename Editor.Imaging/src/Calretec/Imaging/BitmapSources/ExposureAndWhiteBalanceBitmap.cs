/*
 * Applies exposure and white balance. The constructor builds a Bradford colour matrix and
 * 4096-entry curve tables once. CopyPixelsCore converts the buffer to linear RGB unless it is
 * already linear, applies the matrix, and then applies the curves and exposure, either globally or
 * scaled by the exposure mask. Finally it converts back to sRGB. GetLocalAdjustments reports the
 * requested region when that mask is not an identity mask.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Helpers;

namespace Calretec.Imaging.BitmapSources;

public class ExposureAndWhiteBalanceBitmap : MaskedBitmapEx
{
    private ColorMatrix _temp = ColorMatrix.Identity;
    private float _exposure;
    private float _temperature;
    private float _tint;
    private float _blackPoint;
    private float _whitePoint;
    private float _minBlackPoint;
    private bool _isLinearRGB;
    private dng_1d_table _curveInvTable;
    private dng_1d_table _curveTable;

    protected ExposureAndWhiteBalanceBitmap()
    {
    }

    public ExposureAndWhiteBalanceBitmap(BitmapSource source,
        ColorSpace cs,
        double exposure,
        double temperature,
        double tint,
        double blackPoint,
        double whitePoint,
        double minBlackPoint,
        bool isLinearRGB = false,
        double kelvin = 0,
        double neutralKelvin = 0) :
        base(source)
    {
        _temperature = (float)temperature;
        _tint = (float)tint;
        _exposure = (float)exposure;
        _minBlackPoint = (float)minBlackPoint;
        _blackPoint = (float)blackPoint;
        _whitePoint = (float)whitePoint;
        // Replaces the black point just assigned with its linear (scRGB) value, so it matches the
        // linear pixels the curves run on.
        ColorHelper.sRgbToScRgb((float)blackPoint, ref _blackPoint);
        _isLinearRGB = isLinearRGB;

        // Temperature and tint shift Lab b and a by 50 per unit, and the Bradford adaptation from
        // that white to the reference white gives the matrix. A picked colour temperature (kelvin)
        // adds the adaptation from its white to the white of the neutral one.
        if (!_temperature.IsZero() || !_tint.IsZero() || kelvin != neutralKelvin)
        {
            var refWhite = ColorUtility.GetRefWhite(cs.Illuminant);
            var src = refWhite;
            Lab srcLab = default;
            ColorUtility.XYZ2Lab(src, ref srcLab, refWhite);
            srcLab.b -= _temperature * 50;
            srcLab.a -= _tint * 50;
            srcLab.Lab2XYZ(ref src, refWhite);
            _temp = cs.RGB2XYZ;
            _temp.Adaptation(src, refWhite, AdaptationMethod.Bradford);
            _temp.Adaptation(KelvinWhite(kelvin, cs), KelvinWhite(neutralKelvin, cs), AdaptationMethod.Bradford);
            _temp.Append(cs.XYZ2RGB);
        }

        // Ramp-only table, built when the black or white points move off 0 and 1. It is used only
        // on the unmasked path with exposure of 0 or more.
        if (_blackPoint > 0 || _minBlackPoint > 0 || _whitePoint < 1)
        {
            var exposureRamp =
                new dng_function_exposure_ramp(_whitePoint, _blackPoint, _minBlackPoint);
            _curveInvTable = new dng_1d_table(4096);
            _curveInvTable.Initialize(exposureRamp);
        }

        // Negative exposure uses a tone table, combined with the ramp when the points are set, so
        // a single curve pass handles both.
        if (_exposure < 0)
        {
            var exposureRamp =
            new dng_function_exposure_ramp(_whitePoint, _blackPoint, _minBlackPoint);
            var exposureTone = new dng_function_exposure_tone(_exposure);
            _curveTable = new dng_1d_table(4096);
            if (_blackPoint > 0 || _minBlackPoint > 0 || _whitePoint < 1)
                _curveTable.Initialize(new dng_1d_concatenate(exposureRamp, exposureTone));
            else
                _curveTable.Initialize(exposureTone);
        }
    }

    /// <summary>
    /// The white of a colour temperature (ColorTemperatureBitmap.GetColorWhitePoint, linear RGB)
    /// in XYZ, at Y = 1 so that the adaptation keeps the exposure.
    /// </summary>
    static XYZ KelvinWhite(double kelvin, ColorSpace cs)
    {
        // Example: an XYZ white of (0.5, 0.5, 0.6) becomes (1, 1, 1.2). Normalising to Y = 1 keeps
        // adaptation from changing brightness.
        ColorTemperatureBitmap.GetColorWhitePoint((float)kelvin, out var r, out var g, out var b);
        var white = cs.RGB2XYZ.Transform(new XYZ(r, g, b));
        return new XYZ(white.X / white.Y, 1, white.Z / white.Y);
    }

    protected override void DisposeManagedResources()
    {
        base.DisposeManagedResources();
        _curveTable?.Dispose();
    }

    protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        var roi = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
        var pDst = buffer;
        var strideDst = stride;
        // Linear data is needed because the matrix, curves and exposure multiply assume linear
        // light. The reverse conversion at the end restores sRGB.
        if (!_isLinearRGB)
            SSE.SRGBToRGB_Rgb128F_Lut(pDst, strideDst, roi);
        if (!_temp.IsIdentity)
            SSE.ColorTwist_32f_C4IR(pDst, strideDst, roi, new XMMatrix3x3F(_temp));

        var param = new AdjustParameter
        {
            BaseValue = _exposure,
        };
        // With no MaskHelper the outputs are not assigned, MaskStride keeps its initial value, and
        // the unmasked branch runs.
        MaskHelper?.GetMaskRoi(sourceRect, MaskSemantic.Exposure,
            out param.MaskBuffer, out param.MaskStride);
        if (param.MaskStride != 0)
        {
            if (_curveTable != null)
                SSE.Curve_32f_C4IR(pDst, strideDst, roi, _curveTable.Table, _curveTable.Count);
            // Masked path: the negative-exposure table is applied globally, then the exposure is
            // scaled per pixel by the mask within the range -5 to 5.
            SSE.MaskedExposure_32f_C4IR(pDst, strideDst, param.MaskBuffer, param.MaskStride, roi,
                _exposure, -5, 5);
        }
        else
        {
            if (_curveTable != null)
                SSE.Curve_32f_C4IR(pDst, strideDst, roi, _curveTable.Table, _curveTable.Count);
            else
            {
                if (_curveInvTable != null)
                    SSE.Curve_32f_C4IR(pDst, strideDst, roi, _curveInvTable.Table, _curveInvTable.Count);
                // Example: exposure 1 multiplies all four channels, alpha included, by 2.
                if (_exposure > 0)
                {
                    var e = (float)Math.Pow(2, _exposure);
                    IPP.MulC_32f_C4IR([e, e, e, e], pDst, strideDst, roi);
                }
            }


        }

        if (!_isLinearRGB)
            SSE.RGBToSRGB_Rgb128F_Lut(pDst, strideDst, roi);
    }

    public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
    {
        var list = new List<LocalAdjustment>();
        // Adds an entry only when a mask exists and is not an identity mask over sourceRect;
        // otherwise the list is empty.
        if (MaskHelper != null && !MaskHelper.IsIdentity(sourceRect, MaskSemantic.Exposure))
        {
            list.Add(new LocalAdjustment
            {
                Region = sourceRect,
                Semantics = MaskSemantic.Exposure
            });
        }
        return list;
    }
}
