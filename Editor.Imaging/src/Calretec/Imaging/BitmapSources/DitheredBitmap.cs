/*
 * Adds grain to copied pixels with a native SSE routine, scaled by the dither amount given at
 * construction. The copy from the source always happens first. The grain step is skipped when the
 * SSE support and alignment check fails, or when the dither is zero or negative.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class DitheredBitmap : ChainedBitmap
{
    /// <summary>
    /// Pseudo-random generator with two 64-bit registers; the parameterless constructor seeds fixed
    /// values, so each such instance yields the same sequence.
    /// </summary>
    protected sealed class RandGen
    {
        private long mMShiftRegister;

        private long mUnitShiftRegister;

        public RandGen()
        {
            mMShiftRegister    = 639286192;
            mUnitShiftRegister = 207155721;
        }
            
        public RandGen(long xx, long yy)
        {
            mMShiftRegister    = xx;
            mUnitShiftRegister = yy;
        }

        public long RandL()
        {
            mMShiftRegister    = (mMShiftRegister ^ mUnitShiftRegister) + 0x4ADFBEF + (mUnitShiftRegister >> 0x10);
            mUnitShiftRegister = mUnitShiftRegister * (mMShiftRegister >> 5) + 0x43690D3D + (mMShiftRegister >> 0x10);
            return mUnitShiftRegister;
        }

        /// <summary>
        /// Takes the 16 bits of RandL starting at bit 5 and multiplies them by about 1/65535,
        /// giving a value from 0 to about 1.
        /// </summary>
        public float RandF() => ((RandL() >> 5) & 0xFFFF) * 0.000015259022f;
    }

    private readonly ReaderWriterLockSlim s_lockNormTable = new ReaderWriterLockSlim();
    private float mDither;
    private float mScale;

    protected DitheredBitmap()
    {
    }

    public DitheredBitmap(BitmapSource source, double dither, double scale = 0)
        : base(source)
    {
        mDither = (float)dither;
        mScale  = (float) scale;
    }

    protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        }

        // Returning here leaves the plain copy in the buffer without grain.
        if (!SSE.CheckSupportAndAlignments(buffer.ToInt64(), stride))
            return;

        var size = sourceRect.Size();

        if (mDither<=0)
            return;

        SSE.XMImageGrain_Rgb128F_SSE2(buffer, stride, ref size, mDither);
    }

    public new DitheredBitmap Clone()
    {
        return (DitheredBitmap) base.Clone();
    }

    public new DitheredBitmap CloneCurrentValue()
    {
        return (DitheredBitmap) base.CloneCurrentValue();
    }

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

        // Copies the dither amount from the source bitmap after the base state has been copied.
        var t = (DitheredBitmap) sourceBitmap;
        mDither = t.mDither;
    }
}
