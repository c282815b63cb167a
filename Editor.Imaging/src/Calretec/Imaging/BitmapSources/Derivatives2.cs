/*
 * Builds two 1000-entry weight lookup tables and a set of working images for one block of a
 * four-channel float image. The constructor records the block size, border and source pointer,
 * then calls ResetWeights, which turns sharpness and flatness into the tables and into mFlatness.
 * Only after that does it allocate nine IppImage buffers of the block size with the same border.
 * It then calls one native SSE routine that fills them all from the source, using that mFlatness.
 * Callers read the results through the internal image fields and the buffer pointers, and Dispose
 * releases all nine images.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using float4 = System.float4;

namespace Calretec.Imaging.BitmapSources;

// ReSharper disable once IdentifierTypo
public partial class Derivatives2 : IDisposable
{
    /// <summary>
    /// Lookup table of 1000 entries, filled by ResetWeights; entry i holds the first-stage weight
    /// for the normalised value i / 1000.
    /// </summary>
    private readonly float[]         mFirstStageWeights;
    /// <summary>
    /// Companion table to mFirstStageWeights with the same 1000-entry indexing, holding 1 +
    /// secondStageGain * te^secondStageExponent.
    /// </summary>
    private readonly float[]         mSecondStageWeights;
    private          float           mSharpness;
    internal         IppImage?       mSrcUx;
    internal         IppImage?       mSrcUy;
    internal         IppImage?       mSrcUxx;
    internal         IppImage?       mSrcUyy;
    internal         IppImage?       mSrcUxy;
    internal         IppImage?       mSrcDeriv1;
    internal         IppImage?       mSrcDeriv2;
    internal         IppImage?       mSmallBuffer;
    internal         IppImage?       mWorkMask;
    /// <summary>
    /// The 0.01 start value is replaced by ResetWeights in the constructor before the native call
    /// reads it.
    /// </summary>
    private          float           mFlatness = 0.01f;
    private          float4[]        mSrcUw                        = new float4[25];
    private          float4[]        mSrcUdxw                      = new float4[25];
    private          float4[]        mSrcUdxx                      = new float4[25];
    private          float4[]        mSrcUdxy                      = new float4[25];

    
    public unsafe Derivatives2(int sizeSrcBlockX, int sizeSrcBlockY, IntPtr buffer, int stride, int radius, Int32Thickness borderInMem, float sharpness, float flatness)
    {
        SizeX               = sizeSrcBlockX;
        SizeY               = sizeSrcBlockY;
        SourceBuffer        = buffer;
        SourceBufferStride = stride;
        // Pitch counts a source row in float4 elements rather than bytes, so it divides the byte
        // stride by the element size.
        SourcePitch         = SourceBufferStride / sizeof(float4);
        BorderInMem         = borderInMem;
        mFirstStageWeights  = new float[1000];
        mSecondStageWeights = new float[1000];

        // Must run before the native call below, because it sets mFlatness, which that call takes
        // as its last argument.
        ResetWeights(sharpness, flatness);

        // Six images hold four float channels per pixel and three hold one; all share the block
        // size and BorderInMem, so pixel positions line up between them.
        mSrcUx       = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C4, BorderInMem, true);
        mSrcUy       = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C4, BorderInMem, true);
        mSrcUxx      = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C4, BorderInMem, true);
        mSrcUyy      = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C4, BorderInMem, true);
        mSrcUxy      = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C4, BorderInMem, true);
        mSrcDeriv1   = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C4, BorderInMem, true);
        mSmallBuffer = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C1, BorderInMem, true);
        mWorkMask    = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C1, BorderInMem, true);
        mSrcDeriv2   = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C1, BorderInMem, true);

        // The native routine takes one stride for all the four-channel buffers and one for all the
        // single-channel buffers; they are read here from mSrcUx and mSmallBuffer.
        BigBufferStride    = mSrcUx!.Stride;
        SmallBufferStride = mSmallBuffer!.Stride;

        // Packs the four border widths into a uint, one byte each: Left in bits 0-7, Top 8-15,
        // Right 16-23, Bottom 24-31. A border of 2 on every side gives 0x02020202, and a width
        // above 255 would spill into the next field.
        var borderPtr = (uint) (borderInMem.Left | (borderInMem.Top << 8) | (borderInMem.Right << 16) | (borderInMem.Bottom << 24));
        var roi       = new Int32Size(SizeX, SizeY);

        // Fills all nine working images in one call from the source block, passing the strides of
        // both buffer groups and the mFlatness computed by ResetWeights.
        SSE.XMImageCalcBuffers_32f_C4R(SourceBuffer, SourceBufferStride, 
            ref roi, borderPtr, 
            mSrcUx.Buffer, mSrcUy.Buffer, mSrcUxx.Buffer, mSrcUyy.Buffer, mSrcUxy.Buffer, mSrcDeriv1.Buffer, BigBufferStride, 
            mSrcDeriv2.Buffer, mSmallBuffer.Buffer, mWorkMask.Buffer, SmallBufferStride, mFlatness);
    }

    /// <summary>
    /// Seven-entry tables indexed by the sharpness position 0..6 that ResetWeights interpolates.
    /// The four *StageData tables give the values used at flatness 0, and the four Weight*Data
    /// tables give those used at flatness 1.
    /// </summary>
    private static readonly float[]  WeightFirstStageData  =  [16, 6.0f, 4.0f, 2.0f, 1.0f, 0.5f, 0.1f];
    private static readonly float[]  WeightSecondStageData =  [8,  7.5f, 7.0f, 5.0f, 3.0f, 2.0f, 1.0f];
    private static readonly float[]  WeightThirdStageData  =  [6,  5.5f, 5.0f, 4.5f, 4.0f, 3.0f, 2.0f];
    private static readonly float[]  WeightFourthStageData =  [4,  4.0f, 3.5f, 2.5f, 1.5f, 1.2f, 1.0f];
    private static readonly float[]  Weight1Data           =  [12, 5.0f, 2.5f, 1.0f, 0.5f, 0.1f, 0.01f];
    private static readonly float[]  Weight2Data           =  [8,  7.0f, 5.0f, 3.0f, 2.0f, 1.0f, 1.0f];
    private static readonly float[]  Weight3Data           =  [6,  5.0f, 4.5f, 4.0f, 3.0f, 2.0f, 2.0f];
    private static readonly float[]  Weight4Data           =  [4,  3.5f, 2.5f, 1.5f, 1.2f, 1.0f, 1.0f];

    /// <summary>
    /// Both accessors return the image's buffer pointer unchanged, with no offset added for the
    /// border.
    /// </summary>
    public IntPtr WorkMaskBuffer => GetSmallBufferRoi(mWorkMask!);
    
    public IntPtr GetSmallBufferRoi(IppImage buffer) => buffer.Buffer;
    public IntPtr GetBigBufferRoi(IppImage buffer) => buffer.Buffer;

    /// <summary>
    /// Clamps sharpness and flatness to 0..1. It then derives four interpolated parameters and
    /// fills both weight tables from them.
    /// </summary>
    private void ResetWeights(float sharpness, float flatness)
    {
        if (sharpness < 0.0)
            sharpness = 0.0f;
        else if (sharpness > 1.0)
            sharpness = 1.0f;

        if (flatness < 0.0)
            flatness = 0.0f;
        else if (flatness > 1.0)
            flatness = 1.0f;

        // t maps sharpness 1 to 0 and sharpness 0 to 6. Its integer part and the next index b pick
        // two table entries, and a blends them; b is capped at 6 so index 6 stays in range. For
        // sharpness 0.5, t = 3 and a = 0, so the entries at index 3 are taken as they are.
        var t  =  (float) ((1.0 - sharpness) * 6.0);
        var a  =  t - (int) t;
        var b  = Math.Min((int) t + 1, 6);

        // Holds 1 minus the clamped flatness, so flatness 0.2 stores 0.8.
        mSharpness     = 1.0f - flatness;

        // Each parameter is first interpolated by sharpness from both table families, then mixed
        // by flatness. With sharpness 0.5 and flatness 0.5, firstStageValue = 2.0 and
        // Weight1Data[3] = 1.0, so mFlatness = 1.0 * 0.5 + 2.0 * 0.5 = 1.5.
        var firstStageValue = (float) (WeightFirstStageData[(int) t] * (1.0 - a) + (double) WeightFirstStageData[b] * a);
        mFlatness      = (float) (Weight1Data[(int) t] * (1.0 - a) + (double) Weight1Data[b] * a);
        mFlatness      = (float) ((double) mFlatness * flatness + firstStageValue * (1.0 - flatness));
        
        var secondStageValue = (float) (WeightSecondStageData[(int) t] * (1.0 - a) + (double) WeightSecondStageData[b] * a);
        var secondStageGain = (float) ((Weight2Data[(int) t] * (1.0 - a) + (double) Weight2Data[b] * a) * flatness + secondStageValue * (1.0 - flatness));

        var thirdStageValue = (float) (WeightThirdStageData[(int) t] * (1.0 - a) + (double) WeightThirdStageData[b] * a);
        var secondStageExponent = (float) ((Weight3Data[(int) t] * (1.0 - a) + (double) Weight3Data[b] * a) * flatness + thirdStageValue * (1.0 - flatness));

        var fourthStageValue = (float) (WeightFourthStageData[(int) t] * (1.0 - a) + (double) WeightFourthStageData[b] * a);
        var firstStageExponent = (float) ((Weight4Data[(int) t] * (1.0 - a) + (double) Weight4Data[b] * a) * flatness + fourthStageValue * (1.0 - flatness));
        
        // te runs from 0 to 0.999 in steps of 0.001, so n stays in (0.001, 1]. At i = 500, n = 0.5
        // and the smoothstep gives 0.5, so the first weight is 0.5^firstStageExponent.
        for (var i = 0; i < 1000; i++)
        {
            var te = i / 1000.0f;
            var n  = 1.0f - te;

            if (n < 0.0)
                n = 0.0f;

            // n * n * (3 - 2n) is the smoothstep curve, falling from 1 at te = 0 towards 0, then
            // shaped by the exponent firstStageExponent.
            var firstStageWeight = (float) Math.Pow((double) n * n * (3.0 - 2.0 * n), firstStageExponent);
            mFirstStageWeights[i] = firstStageWeight;

            var tePower = (float) Math.Pow(te, secondStageExponent);
            // The second-stage weight starts at 1 at te = 0 and rises by secondStageGain * te^secondStageExponent.
            var secondStageWeight = (float) (1.0 + (double) secondStageGain * tePower);
            mSecondStageWeights[i] = secondStageWeight;
        }
    }

    public int SizeX { get; private set; }

    public int SizeY { get; private set; }

    public Int32Thickness BorderInMem { get; private set; }

    public int BigBufferStride { get; private set; }

    public int SmallBufferStride { get; private set; }

    public int SourceBufferStride { get; private set; }

    public IntPtr SourceBuffer { get; private set; }

    public int SourcePitch { get; private set; }

    /// <summary>
    /// Full width of each working image in memory; SizeX 256 with Left and Right borders of 2 gives
    /// 260.
    /// </summary>
    public int SizeXIncludingBorder  { get { return SizeX + BorderInMem.Left + BorderInMem.Right; } }
    public int SizeYIncludingBorder  { get { return SizeY + BorderInMem.Top + BorderInMem.Bottom; } }

    /// <summary>
    /// Releases all nine images allocated by the constructor.
    /// </summary>
    public void Dispose()
    {
        mSrcUx!.Dispose();
        mSrcUy!.Dispose();
        mSrcUxx!.Dispose();
        mSrcUyy!.Dispose();
        mSrcUxy!.Dispose();
        mSrcDeriv1!.Dispose();
        mSmallBuffer!.Dispose();
        mWorkMask!.Dispose();
        mSrcDeriv2!.Dispose();
    }
}
