/*
 * Converts the pixels of a chained source bitmap from one RGB color space to another, where either
 * end is a dng_color_space or an ICC profile described by its primaries and red tone curve. Each
 * constructor reduces its pair of spaces to three stages: a per-channel curve applied to source
 * values, a 3x3 matrix through the connection space, and a per-channel curve into the final
 * encoding. Initialize drops stages that do nothing and bakes the remaining curves into 4096-entry
 * tables. CopyPixelsCore then runs the remaining stages in that fixed order on each requested
 * rectangle, writes the result in the chosen format and fills alpha.
 */
namespace Calretec.Imaging.BitmapSources;

using System.Colorimetry;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

public class ColorSpaceConvertedBitmap : ChainedBitmap
{
    /// <summary>
    /// Output pixel format, returned by Format and used for the final conversion and for alpha
    /// handling.
    /// </summary>
    private PixelFormat format;
    /// <summary>
    /// Tabulated first-stage curve, or null when Initialize found it unnecessary.
    /// </summary>
    private dng_1d_table curves;
    /// <summary>
    /// Tabulated last-stage curve, or null when it was absent, merged into curves, or the identity.
    /// </summary>
    private dng_1d_table degammas;
    /// <summary>
    /// Linear color matrix applied between the two curves, or null when Initialize found it almost
    /// the identity.
    /// </summary>
    private dng_matrix matrix;
    private int flag;

    /// <summary>
    /// Parameterless constructor for the clone machinery; CopyCore fills the fields afterwards.
    /// </summary>
    protected ColorSpaceConvertedBitmap()
    {
    }

    /// <summary>
    /// Both ends are dng_color_space. The matrix maps source RGB into the connection space and back
    /// out to the final space. The first curve is the inverse of the source gamma function, and the
    /// last is the final space's gamma function.
    /// </summary>
    public ColorSpaceConvertedBitmap(BitmapSource source, dng_color_space sourceSpace,
                                     dng_color_space finalSpace, PixelFormat format)
        : base(source)
    {
        this.format = format;

        Initialize(finalSpace.MatrixFromPCS * sourceSpace.MatrixToPCS,
                   new dng_1d_inverse(sourceSpace.GammaFunction),
                   finalSpace.GammaFunction);
    }

    public ColorSpaceConvertedBitmap(BitmapSource source, ICCProfile sourceICCProfile,
                                     dng_color_space finalSpace, PixelFormat format, bool isLinear = false)
        : base(source)
    {
        this.format = format;

        // The primaries become the columns of a matrix that maps source RGB to XYZ, so its product
        // with MatrixFromPCS goes straight to the final space.
        var Rs = sourceICCProfile.RedPrimary;
        var Gs = sourceICCProfile.GreenPrimary;
        var Bs = sourceICCProfile.BluePrimary;
        dng_matrix srcMatrix = new dng_matrix_3by3(Rs.X, Gs.X, Bs.X,
                                                  Rs.Y, Gs.Y, Bs.Y,
                                                  Rs.Z, Gs.Z, Bs.Z);
        matrix = finalSpace.MatrixFromPCS * srcMatrix;

        dng_1d_function curve;
        // Only the red tone curve is read; the single resulting table is later applied to all
        // three channels.
        var R_TRC = sourceICCProfile.RedTRC;
        // A parametric curve is chosen by its parameter count: 1, 3, 4, 5 or 7 values select types
        // 0 to 4, and any other count throws NotImplementedException.
        if (sourceICCProfile.IsRedTRCParametricCurve)
        {
            if (R_TRC.Length == 1)
            {
                curve = new dng_parametric_curve_type_0(R_TRC[0]);
            }
            else if (R_TRC.Length == 3)
            {
                curve = new dng_parametric_curve_type_1(R_TRC);
            }
            else if (R_TRC.Length == 4)
            {
                curve = new dng_parametric_curve_type_2(R_TRC);
            }
            else if (R_TRC.Length == 5)
            {
                curve = new dng_parametric_curve_type_3(R_TRC);
            }
            else if (R_TRC.Length == 7)
            {
                curve = new dng_parametric_curve_type_4(R_TRC);
            }
            else
            {
                throw new NotImplementedException("TRC");
            }
        }
        else
        {
            // A one-entry table is a plain gamma value, handled as the inverse of GammaEncode with
            // that exponent; longer tables are sampled curves.
            curve = R_TRC.Length == 1 ? new dng_1d_inverse(new dng_function_GammaEncode(R_TRC[0])) : new dng_gamma_curve(R_TRC);
        }

        Initialize(matrix, curve, finalSpace.GammaFunction);
    }

    /// <summary>
    /// The destination is an ICC profile. The inverse of its primaries matrix takes
    /// connection-space values into destination RGB, so its tone curves are inverted to serve as
    /// the encoding stage.
    /// </summary>
    public ColorSpaceConvertedBitmap(BitmapSource source, dng_color_space sourceSpace,
                                     ICCProfile destICCProfile,
                                     PixelFormat format, bool isLinear = false)
        : base(source)
    {
        this.format = format;

        var Rd = destICCProfile.RedPrimary;
        var Gd = destICCProfile.GreenPrimary;
        var Bd = destICCProfile.BluePrimary;
        dng_matrix destMatrix = new dng_matrix_3by3(Rd.X, Gd.X, Bd.X,
                                                   Rd.Y, Gd.Y, Bd.Y,
                                                   Rd.Z, Gd.Z, Bd.Z);
        matrix = dng_matrix.Invert(destMatrix) * sourceSpace.MatrixToPCS;

        dng_1d_function curve;
        var R_TRC = destICCProfile.RedTRC;
        if (destICCProfile.IsRedTRCParametricCurve)
        {
            if (R_TRC.Length == 1)
            {
                curve = new dng_1d_inverse(new dng_parametric_curve_type_0(R_TRC[0]));
            }
            else if (R_TRC.Length == 3)
            {
                curve = new dng_1d_inverse(new dng_parametric_curve_type_1(R_TRC));
            }
            else if (R_TRC.Length == 4)
            {
                curve = new dng_1d_inverse(new dng_parametric_curve_type_2(R_TRC));
            }
            else if (R_TRC.Length == 5)
            {
                curve = new dng_1d_inverse(new dng_parametric_curve_type_3(R_TRC));
            }
            else if (R_TRC.Length == 7)
            {
                curve = new dng_1d_inverse(new dng_parametric_curve_type_4(R_TRC));
            }
            else
            {
                throw new NotImplementedException("TRC");
            }
        }
        else
        {
            // Mirror of the source-side choice: a single gamma value uses GammaEncode directly,
            // and a sampled curve is wrapped in dng_1d_inverse.
            curve = R_TRC.Length == 1 ? new dng_function_GammaEncode(R_TRC[0]) : new dng_1d_inverse(new dng_gamma_curve(R_TRC));
        }

        Initialize(matrix, new dng_1d_inverse(sourceSpace.GammaFunction), curve);
    }

    /// <summary>
    /// Both ends are ICC profiles. The source curve is built as in the source-profile constructor
    /// and the destination curve is inverted as in the destination-profile constructor.
    /// </summary>
    public ColorSpaceConvertedBitmap(BitmapSource source,
                                     ICCProfile sourceICCProfile, ICCProfile destICCProfile,
                                     PixelFormat format)
        : base(source)
    {
        this.format = format;

        var Rs = sourceICCProfile.RedPrimary;
        var Gs = sourceICCProfile.GreenPrimary;
        var Bs = sourceICCProfile.BluePrimary;
        dng_matrix srcMatrix = new dng_matrix_3by3(Rs.X, Gs.X, Bs.X,
                                                  Rs.Y, Gs.Y, Bs.Y,
                                                  Rs.Z, Gs.Z, Bs.Z);
        var Rd = destICCProfile.RedPrimary;
        var Gd = destICCProfile.GreenPrimary;
        var Bd = destICCProfile.BluePrimary;
        dng_matrix destMatrix = new dng_matrix_3by3(Rd.X, Gd.X, Bd.X,
                                                   Rd.Y, Gd.Y, Bd.Y,
                                                   Rd.Z, Gd.Z, Bd.Z);
        // Source RGB goes to XYZ through srcMatrix, then XYZ goes to destination RGB through the
        // inverted destMatrix.
        matrix = dng_matrix.Invert(destMatrix) * srcMatrix;

        dng_1d_function curve;
        var R_TRC = sourceICCProfile.RedTRC;
        if (sourceICCProfile.IsRedTRCParametricCurve)
        {
            if (R_TRC.Length == 1)
            {
                curve = new dng_parametric_curve_type_0(R_TRC[0]);
            }
            else if (R_TRC.Length == 3)
            {
                curve = new dng_parametric_curve_type_1(R_TRC);
            }
            else if (R_TRC.Length == 4)
            {
                curve = new dng_parametric_curve_type_2(R_TRC);
            }
            else if (R_TRC.Length == 5)
            {
                curve = new dng_parametric_curve_type_3(R_TRC);
            }
            else if (R_TRC.Length == 7)
            {
                curve = new dng_parametric_curve_type_4(R_TRC);
            }
            else
            {
                throw new NotImplementedException("TRC");
            }
        }
        else
        {
            curve = R_TRC.Length == 1 ? new dng_1d_inverse(new dng_function_GammaEncode(R_TRC[0])) : new dng_gamma_curve(R_TRC);
        }

        var dest_R_TRC = destICCProfile.RedTRC;
        dng_1d_function destCurve;
        if (destICCProfile.IsRedTRCParametricCurve)
        {
            if (dest_R_TRC.Length == 1)
            {
                destCurve = new dng_1d_inverse(new dng_parametric_curve_type_0(dest_R_TRC[0]));
            }
            else if (dest_R_TRC.Length == 3)
            {
                destCurve = new dng_1d_inverse(new dng_parametric_curve_type_1(dest_R_TRC));
            }
            else if (dest_R_TRC.Length == 4)
            {
                destCurve = new dng_1d_inverse(new dng_parametric_curve_type_2(dest_R_TRC));
            }
            else if (dest_R_TRC.Length == 5)
            {
                destCurve = new dng_1d_inverse(new dng_parametric_curve_type_3(dest_R_TRC));
            }
            else if (dest_R_TRC.Length == 7)
            {
                destCurve = new dng_1d_inverse(new dng_parametric_curve_type_4(dest_R_TRC));
            }
            else
            {
                throw new NotImplementedException("TRC");
            }
        }
        else
        {
            destCurve = dest_R_TRC.Length == 1 ? new dng_function_GammaEncode(dest_R_TRC[0]) : new dng_1d_inverse(new dng_gamma_curve(dest_R_TRC));
        }

        Initialize(matrix, curve, destCurve);
    }

    public int Flag
    {
        get { return this.flag; }
        set { this.flag = value; }
    }

    /// <summary>
    /// Stores the matrix and tabulates the curves, pruning stages as it goes. When the matrix is
    /// within 1e-8 of the identity it is dropped, and the two curves are merged into one because
    /// nothing sits between them any more.
    /// </summary>
    private void Initialize(dng_matrix matrix, dng_1d_function curve, dng_1d_function degamma)
    {
        this.matrix = matrix;
        if (this.matrix.AlmostIdentity(1e-8))
        {
            this.matrix = null;

            curve = new dng_1d_concatenate(curve, degamma);
            degamma = null;

            // The merged curve is discarded when it maps 0.25, 0.5 and 0.75 onto themselves within
            // 1e-4, as with identical source and final spaces. All three stages are then null, so
            // CopyPixelsCore takes its plain conversion path.
            if (curve.Evaluate(0.25).IsClose(0.25, 1e-4f) &&
                curve.Evaluate(0.5).IsClose(0.5, 1e-4f) &&
                curve.Evaluate(0.75).IsClose(0.75, 1e-4f))
            {
                curve = null;
            }
        }

        // IsIdentity is also checked here, which covers a first curve kept alongside a matrix,
        // where no sampling was done.
        if (curve != null && !curve.IsIdentity())
        {
            this.curves = new dng_1d_table(4096);
            this.curves.Initialize(curve, false);
        }

        // A merged or identity degamma leaves degammas null, and the method returns without
        // building its table.
        if (degamma == null || degamma.IsIdentity())
        {
            return;
        }

        this.degammas = new dng_1d_table(4096);
        this.degammas.Initialize(degamma, false);
    }

    /// <summary>
    /// Fills buffer with sourceRect converted to Format. The output starts at the buffer origin, so
    /// the processing steps use noOffsetRect rather than sourceRect.
    /// </summary>
    protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize,
                                                  int stride)
    {
        // With no stage left, the source converts straight into the output format.
        if (this.matrix == null && this.degammas == null && this.curves == null)
        {
            Source.ConvertPixels(sourceRect, buffer, bufferSize, stride, IPP.GetIppFormat(this.format), this.format.IsRGB());
            return;
        }

        Int32Rect noOffsetRect = new(0, 0, sourceRect.Width, sourceRect.Height);
        // 32-bit sources are processed as three float channels; all others are processed as three
        // 16-bit unsigned channels.
        if (Source.Format.Is32Bit())
        {
            using var dest = new IppImage(Source, sourceRect, 0, IppFormat.ippFormat_32f_C3, true);
            // Each step runs only if the previous one returned 0, so a failing step leaves the
            // later stages unapplied, but the image is still written out.
            var success = true;
            if (success && this.curves != null)
            {
                success = SSE.Curve_32f_C3IR(dest, dest.Stride, noOffsetRect, this.curves.Table, this.curves.Count) == 0;
            }

            if (success && this.matrix != null)
            {
                XMMatrix3x3F xmMatrix = new(this.matrix.ToRowMajorArray32());
                success = SSE.ColorTwist_32f_C3IR(dest, dest.Stride, noOffsetRect, xmMatrix) == 0;
            }

            if (success && this.degammas != null)
            {
                SSE.Curve_32f_C3IR(dest, dest.Stride, noOffsetRect, this.degammas.Table, this.degammas.Count);
            }

            dest.ConvertPixels(noOffsetRect, buffer, bufferSize, stride, IPP.GetIppFormat(Format), false);
            FillAlpha(sourceRect, noOffsetRect, buffer, bufferSize, stride);
            return;
        }

        using var image = new IppImage(Source, sourceRect, 0, IppFormat.ippFormat_16u_C3, true);
        // When all three stages are present, the 16-bit path uses one combined call instead of
        // three passes.
        if (this.curves != null && this.matrix != null && this.degammas != null)
        {
            SSE.ColorTransform_16u_C3IR(image, image.Stride, noOffsetRect, this.curves.Table, this.curves.Count, this.matrix.ToRowMajorArray32(),
                                        this.degammas.Table, this.degammas.Count);
        }
        else
        {
            bool success = true;
            if (success && this.curves != null)
            {
                success = SSE.Curve_16u_C3IR(image, image.Stride, noOffsetRect, this.curves.Table, this.curves.Count) == 0;
            }

            if (success && this.matrix != null)
            {
                XMMatrix3x3F xmMatrix = new(this.matrix.ToRowMajorArray32());
                success = SSE.ColorTwist_16u_C3IR(image, image.Stride, noOffsetRect, xmMatrix) == 0;
            }

            if (success && this.degammas != null)
            {
                SSE.Curve_16u_C3IR(image, image.Stride, noOffsetRect, this.degammas.Table, this.degammas.Count);
            }
        }

        image.ConvertPixels(noOffsetRect, buffer, bufferSize, stride, IPP.GetIppFormat(Format), this.format.IsRGB());

        FillAlpha(sourceRect, noOffsetRect, buffer, bufferSize, stride);
    }

    /// <summary>
    /// Writes the alpha channel of the output when Format has one. Alpha is copied from the source
    /// when the source has an alpha channel; otherwise it is set to opaque.
    /// </summary>
    private void FillAlpha(Int32Rect sourceRect, Int32Rect noOffsetRect, IntPtr buffer, int bufferSize, int stride)
    {
        if (!this.format.HasAlpha())
        {
            return;
        }

        if (Source.Format.HasAlpha())
        {
            Source.ConvertChannelPixels(sourceRect, Channel.Alpha, buffer, bufferSize, stride, IPP.GetIppFormat(Format), Channel.Alpha,
                this.format.IsRGB());
        }
        else if (this.format.Is32Bit())
        {
            // The offset skips three channels to reach the fourth: 3 × 4 bytes gives 12 for
            // floats, 3 × 2 gives 6 for 16-bit, and 3 × 1 gives 3 for 8-bit. The values written
            // are 1.0, 0xffff and 0xff respectively.
            IPP.Set_32f_C4CR(1.0f, buffer + 12, stride, noOffsetRect);
        }
        else if (this.format.Is16Bit())
        {
            IPP.Set_16u_C4CR(0xffff, buffer + 6, stride, noOffsetRect);
        }
        else
        {
            IPP.Set_8u_C4CR(0xff, buffer + 3, stride, noOffsetRect);
        }
    }

    /// <summary>
    /// Returns the profile of the first color context whose bytes parse. A context that throws
    /// triggers Debug.Fail and the loop moves on to the next one.
    /// </summary>
    public static ICCProfile GetICCProfile(IEnumerable<ColorContext> colorContexts)
    {
        if (colorContexts != null)
        {
            foreach (var colorContext in colorContexts)
            {
                try
                {
                    return new ICCProfile(colorContext.GetProfileBytes());
                }
                catch (Exception)
                {
                    Debug.Fail("ICCProfile Exception");
                }
            }
        }

        // With null input, no contexts or none that parse, the default color context for Bgr24
        // supplies the profile.
        return new ICCProfile(new ColorContext(PixelFormats.Bgr24).GetProfileBytes());
    }

    public static ICCProfile GetICCProfile(ColorContext colorContext) => GetICCProfile(new[] { colorContext });

    public override PixelFormat Format => this.format;

    public new ColorSpaceConvertedBitmap Clone()
    {
        return (ColorSpaceConvertedBitmap)base.Clone();
    }

    public new ColorSpaceConvertedBitmap CloneCurrentValue()
    {
        return (ColorSpaceConvertedBitmap)base.CloneCurrentValue();
    }

    /// <summary>
    /// Copies every field from the source instance. The tables and matrix are assigned, not
    /// rebuilt.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        var other = (ColorSpaceConvertedBitmap)sourceBitmap;
        this.format = other.format;
        this.curves = other.curves;
        this.degammas = other.degammas;
        this.matrix = other.matrix;
        this.flag = other.flag;
    }
}
