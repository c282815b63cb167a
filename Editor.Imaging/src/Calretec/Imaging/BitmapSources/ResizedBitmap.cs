/*
 * Resamples a bitmap in the chain to a new pixel size as Rgba128Float data, using separable
 * convolution. The constructors set the target size and the scale for each axis, choose the filter
 * parameters, and call InitTables. InitTables maps every destination column and row to a source
 * index and, for SolneVo, builds integral kernel tables. CopyPixelsCore maps the requested
 * destination rectangle back to a source rectangle, loads it with a border, builds one weight row
 * per destination column and row, pins those arrays and passes them to a native SSE convolution.
 * When Quick is off, a Derivatives2 pass adds intensity data before the convolution and a
 * FineTuneSSE pass runs after it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Filters.ResizeFiltering;

namespace Calretec.Imaging.BitmapSources;

/// <summary>
/// Output is targetWidth by targetHeight unless Crop is set, in which case a window of the crop
/// size, centred in the target, is served.
/// </summary>
public class ResizedBitmap : ChainedBitmap
{
    private int targetWidth;
    private int targetHeight;
    private float scaleX;
    private float scaleY;
    /// <summary>
    /// Maps each destination column to a source column as (int)(x / scaleX). InitTables fills it,
    /// and CopyPixelsCore indexes it with full-target coordinates.
    /// </summary>
    private int[]? stageDXTable;
    private int[]? stageDYTable;
    /// <summary>
    /// Integral kernel tables that are built only for SolneVo. They stay null for every other
    /// method.
    /// </summary>
    private float[]? fX;
    private float[]? fY;
    /// <summary>
    /// Integral select tables that are built only for SolneVo and read only when Quick is off.
    /// </summary>
    private float[]? twSelX;
    private float[]? twSelY;
    private Int32Size? crop;
    private ResizeMethod method;
    private double radius;
    private double b;
    private double c;
    private double r;
    private double preSharpen;
    private double dither;
    private double fractalNoise;
    private double denoise;
    private bool quick;
    private double sharpness;
    private double flatness;
    private bool isSmila;

    // CreateInstanceCore makes the empty instance a clone is copied into.
    protected ResizedBitmap()
    {
    }

    public ResizedBitmap(
        BitmapSource source,
        int targetWidth,
        int targetHeight,
        ResizeMethod method,
        double radius = 0,
        double b = 0.333,
        double c = 0.333,
        double r = 1.0
    ) : base(source)
    {
        this.targetWidth = targetWidth;
        this.targetHeight = targetHeight;
        // Scale is target size over source size, so 1000 to 1500 pixels gives 1.5. Values above 1
        // enlarge and values below 1 shrink.
        scaleX = this.targetWidth / (float)source.PixelWidth;
        scaleY = this.targetHeight / (float)source.PixelHeight;

        B = b;
        C = c;
        R = r;
        ResizeMethod = method;

        // b, c and r are stored first and the switch then replaces B and C for the three Robidoux
        // methods, so passed b and c have no effect for those methods.
        switch (method)
        {
            case ResizeMethod.Robidoux:
                B = 0.3782;
                C = 0.3109;
                break;
            case ResizeMethod.RobidouxSharp:
                B = 0.262;
                C = 0.369;
                break;
            case ResizeMethod.RobidouxSoft:
                B = 0.6796;
                C = 0.1602;
                break;
        }

        // A radius close to zero selects the method's default from GetResizeMethodRadius, for
        // example 3.0 for Lanczos.
        if (radius.IsClose(0))
        {
            Radius = GetResizeMethodRadius(ResizeMethod);
        }
        else
        {
            Radius = radius;
        }

        // InitTables must run after the fields above are set, because it reads the scales, the
        // target size and ResizeMethod.
        InitTables();
    }

    public ResizedBitmap(
        BitmapSource source,
        double scalingFactor,
        ResizeMethod method,
        double radius = 0,
        double b = 0.333,
        double c = 0.333,
        double r = 1.0
    ) : base(source)
    {
        // Ceiling rounds the size up, so 101 px at 0.5 gives 51. The scale is then recomputed from
        // the rounded size as 51/101 ≈ 0.505 instead of staying 0.5.
        targetWidth = (int)Math.Ceiling(source.PixelWidth * scalingFactor);
        targetHeight = (int)Math.Ceiling(source.PixelHeight * scalingFactor);
        scaleX = targetWidth / (float)source.PixelWidth;
        scaleY = targetHeight / (float)source.PixelHeight;

        ResizeMethod = method;
        B = b;
        C = c;
        R = r;

        switch (method)
        {
            case ResizeMethod.Robidoux:
                B = 0.3782;
                C = 0.3109;
                break;
            case ResizeMethod.RobidouxSharp:
                B = 0.262;
                C = 0.369;
                break;
            case ResizeMethod.RobidouxSoft:
                B = 0.6796;
                C = 0.1602;
                break;
        }

        if (radius.IsClose(0))
        {
            Radius = GetResizeMethodRadius(ResizeMethod);
        }
        else
        {
            Radius = radius;
        }

        InitTables();
    }

    /// <summary>
    /// Returns true when either axis shrinks. Because the test is written as !(scaleX &gt;= 1), it
    /// is also true when scaleX is NaN.
    /// </summary>
    private bool HasChanged()
    {
        return !(scaleX >= 1) || scaleY < 1;
    }

    /// <summary>
    /// Converts an index to a coordinate on the other grid by multiplying it by scale. InitTables
    /// passes 1/scale to go from destination to source.
    /// </summary>
    private float MarkerCoord(int marker, float scale)
    {
        return marker * scale;
    }

    private void InitTables()
    {
        // Truncation maps each destination index to the source index that contains its left edge.
        // Scale 2 gives 0,0,1,1,2,… and scale 0.5 gives 0,2,4,….
        float dxScale = 1.0f / scaleX;
        float dyScale = 1.0f / scaleY;

        stageDXTable = new int[targetWidth];
        for (int i = 0; i < targetWidth; i++)
        {
            stageDXTable[i] = (int)MarkerCoord(i, dxScale);
        }

        stageDYTable = new int[targetHeight];
        for (int i = 0; i < targetHeight; i++)
        {
            stageDYTable[i] = (int)MarkerCoord(i, dyScale);
        }

        // SolneVo tables scale with the enlargement; e.g. scaleX 2 gives twx 57, a 115-entry
        // kernel table, and welx 60, a 121-entry select table.
        if (ResizeMethod == ResizeMethod.SolneVo)
        {
            // SolneVo Precomputed Tables
            int twx = (int)(28.8f * (double)scaleX);
            int twy = (int)(28.8f * (double)scaleY);

            int enlargersizex = twx * 2 + 1;
            int enlargersizey = twy * 2 + 1;

            fX = SolneVoResizeFilter.Enlarger.CreateSmoothEnlargeKernelIntegralTab(enlargersizex);
            fY = SolneVoResizeFilter.Enlarger.CreateSmoothEnlargeKernelIntegralTab(enlargersizey);

            // Select Enlarge
            int welx = (int)(30.4f * (double)scaleX);
            int wely = (int)(30.4f * (double)scaleY);

            int selectsizex = welx * 2 + 1;
            int selectsizey = wely * 2 + 1;

            twSelX = SolneVoResizeFilter.Enlarger.CreateSelectKernelIntegralTab(selectsizex);
            twSelY = SolneVoResizeFilter.Enlarger.CreateSelectKernelIntegralTab(selectsizey);
        }
        else
        {
            Quick = true;
        }
    }

    /// <summary>
    /// Returns the default support radius for each method, and unlisted methods get 1.0.
    /// CreateKernels sizes its tap span from this value, not from the Radius property.
    /// </summary>
    private double GetResizeMethodRadius(ResizeMethod m)
    {
        return m switch
        {
            ResizeMethod.SolneVo => 1.8,
            ResizeMethod.Box => 0.5,
            ResizeMethod.Triangle => 1.0,
            ResizeMethod.Robidoux or ResizeMethod.RobidouxSharp or ResizeMethod.RobidouxSoft => 2.0,
            ResizeMethod.Lanczos => 3.0,
            _ => 1.0,
        };
    }

    /// <summary>
    /// Setting Crop changes PixelWidth and PixelHeight but not the target size that the stage
    /// tables cover.
    /// </summary>
    public Int32Size? Crop { get => crop; set => crop = value; }

    public override int PixelWidth
    {
        get
        {
            if (!Crop.HasValue)
            {
                return targetWidth;
            }
            return Crop.Value.Width;
        }
    }

    public override int PixelHeight
    {
        get
        {
            if (!Crop.HasValue)
            {
                return targetHeight;
            }
            return Crop.Value.Height;
        }
    }

    public ResizeMethod ResizeMethod { get => method; set => method = value; }

    public double Radius { get => radius; set => radius = value; }
    public double B { get => b; set => b = value; }
    public double C { get => c; set => this.c = value; }
    public double R { get => r; set => this.r = value; }

    public double PreSharpen { get => preSharpen; set => preSharpen = value; }
    public double Dither { get => dither; set => dither = value; }
    public double FractalNoise { get => fractalNoise; set => fractalNoise = value; }
    public double Denoise { get => denoise; set => denoise = value; }
    public bool Quick { get => quick; set => quick = value; }

    /// <summary>
    /// Piecewise quadratic with support 1.5. It peaks at 0.75 at x = 0, and both pieces give 0.5 at
    /// |x| = 0.5.
    /// </summary>
    private double QuadraticFunction(double x)
    {
        if (x < 0) x = -x;
        if (x < 0.5) return 0.75 - x * x;
        if (x >= 1.5) return 0;
        x -= 1.5;
        return 0.5 * x * x;
    }

    /// <summary>
    /// Sinc windowed by BlackmanWindow over three lobes. It is zero from |x| = 3 on.
    /// </summary>
    private double BlackmanSincFunction(double x)
    {
        if (x < 0) x = -x;
        if (x >= 3.0) return 0;
        return SetFilterZero(Sinc(x) * BlackmanWindow(x / 3.0));
    }

    /// <summary>
    /// The interval is half-open, so of two taps exactly one pixel apart at ±0.5, only the one at
    /// −0.5 gets weight 1.
    /// </summary>
    private double Box(double x)
    {
        return x >= -0.5 && x < 0.5 ? 1 : 0;
    }

    /// <summary>
    /// Smooth bump that is 1 at x = 0 and falls to 0 at |x| = 1. The 1e-8 terms keep the
    /// denominators away from zero as |x| approaches 1.
    /// </summary>
    private double SolneVo_1_0_Function(double x)
    {
        if (x < 0) x = -x;
        if (x >= 1.0) return 0;

        return Math.Exp(2.0 - 1.0 / (1.0 + x + 1e-8f) - 1.0 / (1.0 - x + 1e-8f));
    }

    /// <summary>
    /// The same bump stretched to half-width 1.8. It is cut off at 1.7999, so 1.8 − x stays
    /// positive without needing an epsilon.
    /// </summary>
    private double SolneVo_1_8_Function(double x)
    {
        if (x < 0) x = -x;
        if (x >= 1.7999f) return 0;

        return Math.Exp(2.0 - 1.8f / (1.8f + x) - 1.8f / (1.8f - x));
    }

    /// <summary>
    /// Half-width 1.9 variant, which has both the cutoff and the same epsilon guard as the 1.0
    /// curve.
    /// </summary>
    private double SolneVo_1_9_Function(double x)
    {
        if (x < 0) x = -x;
        if (x >= 1.9f) return 0;

        return Math.Exp(2.0 - 1.9f / (1.9f + x + 1e-8f) - 1.9f / (1.9f - x + 1e-8f));
    }

    /// <summary>
    /// Cubic with support 2 that is 1 at x = 0 and 0 at |x| = 1 and 2. x2 is computed before the
    /// sign flip, which has no effect because squaring drops the sign.
    /// </summary>
    private double CatmullRomFunction(double x)
    {
        double x2 = x * x;
        if (x < 0) x = -x;
        if (x <= 1) return 1.5 * x2 * x - 2.5 * x2 + 1;
        if (x > 2) return 0;
        return -0.5 * x2 * x + 2.5 * x2 - 4 * x + 2;
    }

    /// <summary>
    /// Raised cosine that is 1 at x = 0 and 0 at ±1.
    /// </summary>
    private double HanningFunction(double x)
    {
        if (x < -1 || x > 1) return 0;
        return (Math.Cos(x * Math.PI) + 1) / 2;
    }

    /// <summary>
    /// Cubic B-spline that is 2/3 at x = 0, 1/6 at |x| = 1 from both pieces, and 0 from 2 on. It
    /// never goes negative.
    /// </summary>
    private double BSplineFunction(double x)
    {
        if (x < 0) x = -x;
        if (x < 1)
        {
            double x2 = x * x;
            return 0.5 * x2 * x - x2 + 2.0 / 3.0;
        }
        if (x >= 2) return 0;
        x = 2 - x;
        return 1.0 / 6.0 * x * x * x;
    }

    /// <summary>
    /// Same curve as BSplineFunction, with the outer piece written using Math.Pow.
    /// </summary>
    private double CubicBSplineFunction(double x)
    {
        if (x < 0) x = -x;
        if (x < 1)
        {
            double x2 = x * x;
            return 0.5 * x2 * x - x2 + 2.0 / 3.0;
        }
        if (x >= 2) return 0;
        return Math.Pow(2 - x, 3) / 6;
    }

    /// <summary>
    /// Piecewise cubic over three pixels that is 1 at x = 0 and 0 at |x| = 1, 2 and 3, so samples
    /// at whole-pixel offsets keep their value.
    /// </summary>
    private double KeysSixPointFunction(double x)
    {
        if (x < 0) x = -x;
        double x2 = x * x;
        if (x <= 1) return 4.0 / 3.0 * x2 * x - 7.0 / 3.0 * x2 + 1;
        if (x <= 2) return -7.0 / 12.0 * x2 * x + 3 * x2 - 59.0 / 12.0 * x + 2.5;
        if (x > 3) return 0;
        return 1.0 / 12.0 * x2 * x - 2.0 / 3.0 * x2 + 1.75 * x - 1.5;
    }

    /// <summary>
    /// Cut off at Radius and windowed by BlackmanWindow over x / Radius. Very small results are
    /// flushed to zero by SetFilterZero.
    /// </summary>
    private double GaussianFunction(double x)
    {
        double inverseSqrtPi = Math.Sqrt(1.0 / Math.PI);
        if (x < 0) x = -x;
        if (x >= Radius) return 0;
        return SetFilterZero(Math.Exp(2 * x * x) * inverseSqrtPi * BlackmanWindow(x / Radius));
    }

    /// <summary>
    /// Hermite step that is 1 at x = 0 and 0 at x = 1, with zero slope at both ends.
    /// </summary>
    private double HermiteFunction(double x)
    {
        if (x < 0) x = -x;
        if (x >= 1) return 0;
        return (2 * x - 3) * x * x + 1;
    }

    private double KaiserFunction(double x)
    {
        double attenuation = 40;
        // For attenuation 40, beta is about 4.12. Dividing by the series at beta makes the window
        // equal 1 at x = 0.
        double beta = Math.Exp(Math.Log(0.58417 * (attenuation - 20.96)) * 0.4) + 0.07886 * (attenuation - 20.96);
        if (x < 0) x = -x;
        if (x >= Radius) return 0;
        double ratio = x / Radius;
        return SetFilterZero(Sinc(x) * (BesselOrder1(beta * Math.Sqrt(1 - ratio * ratio)) / BesselOrder1(beta)));
    }

    /// <summary>
    /// Windowed sinc with support Radius. The window is sinc(x / Radius), which reaches zero
    /// exactly at the cutoff.
    /// </summary>
    private double LanczosFunction(double x)
    {
        if (x < 0) x = -x;
        if (x >= Radius) return 0;
        return SetFilterZero(Sinc(x) * Sinc(x / Radius));
    }

    // CubicFunction using parameters b,c
    double MitchellFunction(double x)
    {
        double x2 = x * x;
        if (x < 0) x = -x;
        // Reads the fields b and c, which the Robidoux presets overwrite. With b = c = 0.333, the
        // value at x = 0 is (6 − 2b) / 6 ≈ 0.889.
        if (x < 1) return ((12 - 9 * b - 6 * c) * (x * x2) + (-18 + 12 * b + 6 * c) * x2 + (6 - 2 * b)) / 6;
        if (x < 2) return ((-b - 6 * c) * (x * x2) + (6 * b + 30 * c) * x2 + (-12 * b - 48 * c) * x + (8 * b + 24 * c)) / 6;
        return 0;
    }

    /// <summary>
    /// Quadratic with support 1.5 and tunable R. Both pieces give 0.5 at |x| = 0.5, and the value
    /// at x = 0 is 0.5(R + 1), which is 1 for the default R = 1.
    /// </summary>
    private double CubicFunction(double x)
    {
        if (x < 0) x = -x;
        if (x >= 1.5) return 0;
        double x2 = x * x;
        if (x > 0.5) return R * x2 + (-2 * R - 0.5) * x + 0.75 * (R + 1);
        return -2 * R * x2 + 0.5 * (R + 1);
    }

    /// <summary>
    /// Same curve as QuadraticFunction with the outer piece expanded: 0.5x² − 1.5x + 1.125 equals
    /// 0.5(x − 1.5)².
    /// </summary>
    static double KernelHandler(double x)
    {
        if (x < 0) {
            x = -x;
        }
        double x2 = x * x;
        if (x <= 0.5) {
            return -x2 + 0.75;
        }
        if (x <= 1.5) { // 0.5 < x <= 1.5
            return 0.5 * x2 - 1.5 * x + 1.125;
        }
        return 0.0;
    }

    private double Triangle(double x)
    {
        if (x < 0) x = -x;
        // Linear tent that is 1 at x = 0 and falls to 0 at |x| = 1.
        return x < 1.0 ? 1.0 - x : 0.0;
    }

    private double KenHu4Function(double x)
    {
        // Keys cubic with a = −0.75. The inner piece is 1 at x = 0 and 0 at |x| = 1, and the outer
        // piece is 0 at |x| = 1 and 2. The double negatives add 3.75 and 3.
        double absX = Math.Abs(x);

        if (absX >= 2)
            return 0;
        if (absX >= 1)
            return ((-0.75 * absX - -3.75) * absX - 6) * absX - -3;
        return ((1.25 * absX - 2.25) * absX) * absX + 1;
    }

    /// <summary>
    /// Sums the series Σ((x/2)^k / k!)², where q holds (x/2)^k / k! and term is its square. Each
    /// term is added by the for-increment before the test, so the loop stops after adding the first
    /// term below 1e-16 of the sum. An input of x = 0 returns 1.
    /// </summary>
    private double BesselOrder1(double x)
    {
        double p, q;
        int k;
        double khalf = 0.5 * x;

        p = 1.0;
        q = 1.0;
        k = 0;
        for (double term = 1.0; term > p * 1e-16; p += term) {
            k++;
            q *= khalf / k;
            term = q * q;
        }
        return p;
    }

    static double BlackmanWindow(double x)
    {
        // Meant for x in [0, 1]. It is 1 at x = 0 and about 0.0069 at x = 1.
        return 0.42659071 + 0.49656062 * Math.Cos(Math.PI * x) + 0.07684867 * Math.Cos(2 * Math.PI * x);
    }

    static double SetFilterZero(double val)
    {
        // Flushes any result whose magnitude is under 1.25e-5 to exactly 0, so distant taps carry
        // no tiny residue.
        double fabs = val;
        if (fabs < 0) fabs = -fabs;
        return fabs < 1.25e-05 ? 0.0 : val;
    }

    static double Sinc(double x)
    {
        // Normalized sinc, sin(πx)/(πx). When |πx| < 0.01, a Taylor series replaces the division,
        // which avoids 0/0 at x = 0.
        x *= Math.PI;
        if (x < 0.01 && x > -0.01)
            return 1.0 + x * x * (-1.0 / 6.0 + x * x * 1.0 / 120.0);
        return Math.Sin(x) / x;
    }

    public double Sharpness { get => sharpness; set => sharpness = value; }
    public double Flatness { get => flatness; set => flatness = value; }
    public bool IsSmilla { get => isSmila; set => isSmila = value; }

    /// <summary>
    /// Builds one weight row of kernelWidth entries for each destination index from dstX on,
    /// centred on source index remap[dst]. Tap j is stored at i * kernelWidth + maxWidth + j. Taps
    /// are clipped to the source columns held in memory, borders included, and clipped slots stay
    /// 0. Each row is then scaled to sum to 1.
    /// </summary>
    public float[] CreateKernels(int srcX, int srcWidth, int dstX, int dstWidth,
                                 int borderInMemLeft, int borderInMemRight,
                                 float scale, int[] remap)
    {
        int i, j, k;

        double radius_t = GetResizeMethodRadius(ResizeMethod);
        double weight_t = 1.0;

        // When shrinking, the span widens by 1/scale and distances are multiplied by scale, so
        // more source pixels contribute. For example, Lanczos at scale 0.5 gives a radius of 6 and
        // 13 taps.
        if (scale < 1.0) {
            radius_t /= scale;
            weight_t = scale;
        }

        WeightFunction F = GetKernelAlgorithm(ResizeMethod);

        int maxWidth = (int)Math.Ceiling(radius_t);

        int kernelWidth = maxWidth * 2 + 1;

        float[] kernels = new float[kernelWidth * dstWidth];

        float weight, weightScaleFactorF = 1.0f / scale;

        int minX = srcX - borderInMemLeft;
        int maxX = srcX + srcWidth + borderInMemRight - 1;

        int dstX2 = dstX;
        int start, end;
        float weightSum;

        for (i = 0; i < dstWidth; i++, dstX2++) {

            int xBase = remap[dstX2];

            weightSum = 0;
            start = Math.Max(-maxWidth, minX - xBase);
            end = Math.Min(maxWidth, maxX - xBase);

            // This is the destination index expressed in source coordinates, and each tap is
            // measured from it to a source pixel centre (+0.5). For example, Triangle at scale 2
            // and dst 5 gives xBase 2 and position 2.5, so source pixels 1, 2 and 3 get weights 0,
            // 1 and 0.
            float weight_t2 = MarkerCoord(dstX2, weightScaleFactorF);

            for (j = start; j <= end; j++) {
                weight = (float)F((weight_t2 - (xBase + j + .5)) * weight_t);
                weightSum += weight;
                kernels[i * kernelWidth + maxWidth + j] = weight;
            }

            float weightScale = 1.0f / weightSum;
            for (k = start; k <= end; k++) {
                kernels[i * kernelWidth + maxWidth + k] *= weightScale;
            }
        }
        return kernels;
    }

    private WeightFunction GetKernelAlgorithm(ResizeMethod method)
    {
        // Only SolneVo, Box, Triangle, the three Robidoux presets and Lanczos have their own
        // entries, and any other method falls back to Box. SolneVo uses the 1.0 or 1.8 curve when
        // Radius is close to that value and the 1.9 curve otherwise.
        WeightFunction F = method switch
        {
            ResizeMethod.SolneVo => Radius.IsClose(1.0)
                ? new WeightFunction(SolneVo_1_0_Function)
                : Radius.IsClose(1.8)
                    ? new WeightFunction(SolneVo_1_8_Function)
                    : new WeightFunction(SolneVo_1_9_Function),
            ResizeMethod.Box => new WeightFunction(Box),
            ResizeMethod.Triangle => new WeightFunction(Triangle),
            ResizeMethod.Robidoux => new WeightFunction(MitchellFunction),
            ResizeMethod.RobidouxSharp => new WeightFunction(MitchellFunction),
            ResizeMethod.RobidouxSoft => new WeightFunction(MitchellFunction),
            ResizeMethod.Lanczos => new WeightFunction(LanczosFunction),
            _ => new WeightFunction(Box),
        };
        return F;
    }

    protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        // Any other pixel format returns without writing to buffer.
        if (Format != PixelFormats.Rgba128Float)
        {
            return;
        }

        // Center the cropped area
        if (crop.HasValue)
        {
            // sourceRect arrives in cropped coordinates and is moved into full-target coordinates.
            // For example, a 200-wide target with a 100-wide crop shifts X by 50. The stage tables
            // below need these coordinates.
            sourceRect.X = sourceRect.X + (targetWidth - PixelWidth) / 2;
            sourceRect.Y = sourceRect.Y + (targetHeight - PixelHeight) / 2;
        }

        var surfaceBounds = new Int32Rect(0, 0, Source!.PixelWidth, Source.PixelHeight);

        // This is the padding in source pixels: Radius, or Radius / scaleX when shrinking, so 3 at
        // scale 0.5 gives 6. It is taken from the horizontal scale.
        int borderCount = (int)Math.Ceiling(scaleX < 1f ? Radius / scaleX : Radius);
        // The first and last requested destination pixels map back to the source span to load. For
        // example, scale 2 with X from 10 to 29 gives source 5 to 14. The intersect then keeps the
        // span inside the source.
        int srcDataX = stageDXTable![sourceRect.X];
        int srcDataY = stageDYTable![sourceRect.Y];
        int srcDataRight = stageDXTable[sourceRect.X + sourceRect.Width - 1];
        int srcDataBottom = stageDYTable[sourceRect.Y + sourceRect.Height - 1];
        var srcRect1 = new Int32Rect(srcDataX, srcDataY,
                                         srcDataRight - srcDataX + 1,
                                         srcDataBottom - srcDataY + 1);

        srcRect1 = srcRect1.Intersect(surfaceBounds);
        // Pulls the srcRect1 pixels through the chain into the back buffer of a new bitmap. Lock
        // and Unlock bracket the write, and AddDirtyRect marks the whole area as changed.
        var bmp = new WriteableBitmap(srcRect1.Width, srcRect1.Height, 96, 96, Format, null);
        bmp.Lock();
        base.CopyPixelsCore(srcRect1, bmp.BackBuffer, (bmp.PixelHeight * bmp.BackBufferStride), bmp.BackBufferStride);
        bmp.AddDirtyRect(new Int32Rect(0, 0, srcRect1.Width, srcRect1.Height));
        bmp.Unlock();

        // Loads the source region with borderCount + 20 extra pixels. BorderInMem reports how much
        // border each side actually holds, and the kernel builders clip their taps against it.
        var imgIn = new IppImage(Source, srcRect1, borderCount + 20);

        var border = imgIn.BorderInMem;
        var borderU = border.AsUInt();
        Marshal.GetFunctionPointerForDelegate(GetKernelAlgorithm(ResizeMethod));

        float[] xKerTable;
        float[] yKerTable;
        // SolneVo uses fixed five-tap kernels built from fX and fY, while every other method uses
        // CreateKernels.
        if (ResizeMethod != ResizeMethod.SolneVo)
        {
            xKerTable = CreateKernels(srcRect1.X, srcRect1.Width, sourceRect.X, sourceRect.Width, border.Left, imgIn.BorderInMem.Right, scaleX, stageDXTable);
            yKerTable = CreateKernels(srcRect1.Y, srcRect1.Height, sourceRect.Y, sourceRect.Height, border.Top, imgIn.BorderInMem.Bottom, scaleY, stageDYTable);

        }
        else
        {
            xKerTable = CreateSolneVoKernels(fX!, srcRect1.X, srcRect1.Width, sourceRect.X, sourceRect.Width, border.Left, imgIn.BorderInMem.Right, scaleX, stageDXTable);
            yKerTable = CreateSolneVoKernels(fY!, srcRect1.Y, srcRect1.Height, sourceRect.Y, sourceRect.Height, border.Top, imgIn.BorderInMem.Bottom, scaleY, stageDYTable);
        }

        // Quick is forced on for every method except SolneVo, so the fine-tuning pass and the
        // select tables twSelX/twSelY only exist on the SolneVo path.
        if (!Quick)
        {
            var xKerList = new float[sourceRect.Width][];
            var yKerList = new float[sourceRect.Height][];

            float[] xKerList2 = new float[sourceRect.Width * 5];
            float[] yKerList2 = new float[sourceRect.Height * 5];

            CreateKernelsFromIntegralTab(xKerList, xKerList2, twSelX!, scaleX, sourceRect.X, stageDXTable);
            CreateKernelsFromIntegralTab(yKerList, yKerList2, twSelY!, scaleY, sourceRect.Y, stageDYTable);

            var kerRemapX = xKerTable;
            // Each array is pinned so the native code sees a fixed address for the whole call. A
            // null or empty array is passed as IntPtr.Zero and has no handle to free.
            GCHandle? kerRemapXHandle=null; if (xKerTable is{}&&xKerTable.Length>0){kerRemapXHandle=GCHandle.Alloc(kerRemapX, GCHandleType.Pinned);}
            var kerRemapXPtr = kerRemapXHandle==null?IntPtr.Zero:kerRemapXHandle.Value.AddrOfPinnedObject();
            var kerRemapY = yKerTable;
            GCHandle? kerRemapYHandle=null; if (yKerTable is{}&&yKerTable.Length>0){kerRemapYHandle=GCHandle.Alloc(kerRemapY, GCHandleType.Pinned);}
            var kerRemapYPtr = kerRemapYHandle==null?IntPtr.Zero:kerRemapYHandle.Value.AddrOfPinnedObject();
            var stageDX = stageDXTable;
            GCHandle? stageDXHandle=null; if (stageDXTable is{}&&stageDXTable.Length>0){stageDXHandle=GCHandle.Alloc(stageDX, GCHandleType.Pinned);}
            var stageDXPtr = stageDXHandle==null?IntPtr.Zero:stageDXHandle.Value.AddrOfPinnedObject();
            var stageDY = stageDYTable;
            GCHandle? stageDYHandle=null; if (stageDYTable is{}&&stageDYTable.Length>0){stageDYHandle=GCHandle.Alloc(stageDY, GCHandleType.Pinned);}
            var stageDYPtr = stageDYHandle==null?IntPtr.Zero:stageDYHandle.Value.AddrOfPinnedObject();

            // Derivatives2 works on the padded input. Its BaseIntensity is then copied into the
            // fourth float of each pixel (byte offset 3 * 4) across the padded bounds, before the
            // convolution and FineTuneSSE read imgIn.Buffer.
            var pipe = new Derivatives2(srcRect1.Width,
                             srcRect1.Height,
                             imgIn.Buffer,
                             imgIn.Stride,
                             borderCount,
                             imgIn.BorderInMem, (float)Sharpness, (float)Flatness);
            var bmpBounds = imgIn.Bounds.Inflate(imgIn.BorderInMem);
            IPP.Copy_32f_C1C4R(pipe.BaseIntensity.Buffer, pipe.BaseIntensity.Stride, imgIn.Buffer + 3 * 4, imgIn.Stride, bmpBounds);

            SSE.XMImageResizeConvFilter_Rgb128F_SSE2(imgIn.Buffer, imgIn.Stride, buffer, stride,
                                                     ref srcRect1, ref sourceRect, borderU, borderCount,
                                                     stageDXPtr, stageDYPtr, kerRemapXPtr, kerRemapYPtr);

            // Runs after the convolution has written to buffer, using the flat five-tap select
            // weights and the same source origin srcDataX, srcDataY.
            pipe.FineTuneSSE(srcRect1.Width, srcRect1.Height,
                              imgIn.Buffer, imgIn.Stride,
                              sourceRect, buffer, stride,
                              xKerList2, yKerList2, borderCount, srcDataX, srcDataY,
                              scaleX, scaleY, stageDXTable!, stageDYTable!);
            pipe.Dispose();
            // The handles are freed only after both native calls return, because the pointers must
            // stay valid while those calls run.
            if (kerRemapXHandle != null)kerRemapXHandle.Value.Free();
            if (kerRemapYHandle != null)kerRemapYHandle.Value.Free();
            if (stageDXHandle != null)stageDXHandle.Value.Free();
            if (stageDYHandle != null)stageDYHandle.Value.Free();
        }
        else
        {
            var kerRemapX = xKerTable;
            // Uses the same pinning as the fine-tuning path, and the pointers stay valid until the
            // handles are freed after the call.
            GCHandle? kerRemapXHandle=null; if (xKerTable is{}&&xKerTable.Length>0){kerRemapXHandle=GCHandle.Alloc(kerRemapX, GCHandleType.Pinned);}
            var kerRemapXPtr = kerRemapXHandle==null?IntPtr.Zero:kerRemapXHandle.Value.AddrOfPinnedObject();
            var kerRemapY = yKerTable;
            GCHandle? kerRemapYHandle=null; if (yKerTable is{}&&yKerTable.Length>0){kerRemapYHandle=GCHandle.Alloc(kerRemapY, GCHandleType.Pinned);}
            var kerRemapYPtr = kerRemapYHandle==null?IntPtr.Zero:kerRemapYHandle.Value.AddrOfPinnedObject();
            var stageDX = stageDXTable;
            GCHandle? stageDXHandle=null; if (stageDXTable is{}&&stageDXTable.Length>0){stageDXHandle=GCHandle.Alloc(stageDX, GCHandleType.Pinned);}
            var stageDXPtr = stageDXHandle==null?IntPtr.Zero:stageDXHandle.Value.AddrOfPinnedObject();
            var stageDY = stageDYTable;
            GCHandle? stageDYHandle=null; if (stageDYTable is{}&&stageDYTable.Length>0){stageDYHandle=GCHandle.Alloc(stageDY, GCHandleType.Pinned);}
            var stageDYPtr = stageDYHandle==null?IntPtr.Zero:stageDYHandle.Value.AddrOfPinnedObject();
            SSE.XMImageResizeConvFilter_Rgb128F_SSE2(imgIn.Buffer, imgIn.Stride, buffer, stride,
                                                     ref srcRect1, ref sourceRect, borderU, borderCount,
                                                     stageDXPtr, stageDYPtr, kerRemapXPtr, kerRemapYPtr);
            if (kerRemapXHandle != null)kerRemapXHandle.Value.Free();
            if (kerRemapYHandle != null)kerRemapYHandle.Value.Free();
            if (stageDXHandle != null)stageDXHandle.Value.Free();
            if (stageDYHandle != null)stageDYHandle.Value.Free();
        }



        // The padded input is disposed after whichever path ran has finished with it.
        imgIn.Dispose();

    }

    public float[] CreateSolneVoKernels(
     float[] kerITab,
     int srcX, int srcWidth, int dstX, int dstWidth,
     int borderInMemLeft, int borderInMemRight,
     float scale, int[] remap)
    {
        // Always produces five taps (maxWidth 2). Positions are in sixteenths of a destination
        // pixel: source pixel index spans from index·16·scale to (index + 1)·16·scale. phase
        // shifts the table so its centre lands on the destination pixel centre, dst·16 + 8. Each
        // weight is the difference of the integral table at the two clamped ends, which is the
        // kernel area over that source pixel.
        int borderCount;
        int i, j, k;
        int tableSize = kerITab.Length;
        float sharpen;

        borderCount = 2;

        int maxWidth = borderCount;
        int kernelWidth = maxWidth * 2 + 1;

        float[] kernels = new float[kernelWidth * dstWidth];

        int streamLeft = srcX - borderInMemLeft;
        int streamRight = srcX + srcWidth + borderInMemRight - 1;

        int dstX2 = dstX;
        int start, end;
        float weightSum;

        for (i = 0; i < dstWidth; i++, dstX2++)
        {

            int xBase = remap[dstX2];
            int phase = (dstX2 << 4) + 8 - (tableSize >> 1);
            weightSum = 0;
            start = Math.Max(-maxWidth, streamLeft - xBase);
            end = Math.Min(maxWidth, streamRight - xBase);

            for (j = start; j <= end; j++)
            {
                int index = xBase + j;

                // For example, with scale 2, a 115-entry table and dst 5, phase is 80 + 8 − 57 =
                // 31 and xBase is 2. Source pixel 2 then reads table entries 33 and 65.
                int realMin = (int)((double)(index << 4) * scale) - phase;
                int realMax = (int)((double)((index + 1) << 4) * scale) - phase;

                int min = IntHelper.Clamp(realMin, 0, (tableSize - 1));
                int max = IntHelper.Clamp(realMax, 0, (tableSize - 1));

                sharpen = (kerITab[max] - kerITab[min]);

                weightSum += sharpen;
                kernels[i * kernelWidth + maxWidth + j] = sharpen;
            }

            // Rows whose weights sum to zero or less are left as they are instead of being
            // divided.
            if (weightSum > 0)
            {
                float weightScale = 1.0f / weightSum;
                for (k = start; k <= end; k++)
                {
                    kernels[i * kernelWidth + maxWidth + k] *= weightScale;
                }
            }
        }
        return kernels;
    }

    public void CreateKernelsFromIntegralTab(float[][] kerList, float[] kerList2,
                                         float[] kerITab, float scaleF,
                                         int destX, int[] dstToSrc)
    {
        // Computes the same integral weights as CreateSolneVoKernels for taps xBase − 2 to xBase +
        // 2, but without clipping to memory or normalizing. It writes one row per kerList entry
        // from destX on, both as its own array and into kerList2 at i * 5 + z, so kerList2 needs
        // at least 5 × kerList.Length entries.
        int tableSize = kerList.Length;
        int tabSize = kerITab.Length;

        int i, z, phase;

        int index0 = destX;

        float sharpen;

        for (i = 0; i < tableSize; i++)
        {
            kerList[i] = new float[5];

            int xBase = dstToSrc[index0];
            phase = (index0 << 4) + 8 - (tabSize >> 1);
            for (z = 0; z < 5; z++)
            {
                int index = xBase - 2 + z;

                int realMin = (int)((double)(index << 4) * scaleF) - phase;
                int realMax = (int)((double)((index + 1) << 4) * scaleF) - phase;

                int min = IntHelper.Clamp(realMin, 0, (tabSize - 1));
                int max = IntHelper.Clamp(realMax, 0, (tabSize - 1));

                sharpen = (kerITab[max] - kerITab[min]);
                kerList[i][z] = sharpen;
                kerList2[i * 5 + z] = sharpen;
            }
            index0++;
        }
    }

    // Create Kernel from Table
    public void CreateKernelsFromTab(float[][] kerList, float[] kerList2,
                                         float[] kerTab, float scaleF,
                                         int destX, int[] dstToSrc)
    {
        int tableSize = kerList.Length;
        int tabSize = kerTab.Length;

        // Spreads a sampled table, not an integral one, into five bins. Entry j sits at dst·16 + j
        // − tabSize/2 + 8 in sixteenths of a destination pixel, and ff = 1/(16·scale) converts
        // that to source pixels (1/32 at scale 2). The truncated source index minus xBase, offset
        // by 2, picks the bin. An entry that lands outside bins 0..4 makes the index throw
        // IndexOutOfRangeException.
        float ff = (float)(1.0/scaleF*0.0625);

        int i, j, z, phase;

        int index0 = destX;

        for (i = 0; i < tableSize; i++)
        {
            kerList[i] = new float[5];
            for (z = 0; z < 5; z++)
            {
                kerList[i][z] = 0;
            }

            int xBase = dstToSrc[index0];

            for (j = 0; j < tabSize; j++)
            {
                int index = (index0 << 4)+j - (tabSize >> 1) + 8;
                phase = 2 + (int)((double)index * ff) - xBase;

                kerList[i][phase] += kerTab[j];
            }

            for (z = 0; z < 5; z++)
            {
                kerList2[i * 5 + z] = kerList[i][z];
            }

            index0++;
        }
    }

    public new ResizedBitmap Clone()
    {
        return (ResizedBitmap)base.Clone();
    }

    public new ResizedBitmap CloneCurrentValue()
    {
        return (ResizedBitmap)base.CloneCurrentValue();
    }

    /// <summary>
    /// Copies size, scale, crop and filter settings and rebuilds the tables; tuning values are not
    /// copied here.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

        var t = (ResizedBitmap)sourceBitmap;

        targetWidth = t.targetWidth;
        targetHeight = t.targetHeight;
        scaleX = t.scaleX;
        scaleY = t.scaleY;
        crop = t.crop;
        ResizeMethod = t.ResizeMethod;
        Radius = t.Radius;
        B = t.B;
        C = t.C;
        R = t.R;
        // The tables are rebuilt instead of shared. The scales, size and ResizeMethod must be
        // copied before this call because InitTables reads them, and for non-SolneVo methods it
        // also sets Quick to true.
        InitTables();
    }

    /// <summary>
    /// Signature shared by every kernel function. Delegates returned by GetKernelAlgorithm are
    /// bound to this instance, so they read its current Radius, b and c.
    /// </summary>
    private delegate double WeightFunction(double x);
}
