/*
 * Wraps a source bitmap and runs pixels through a Lut3D in place each time they are copied out,
 * after the base class fills the buffer. Clones share the same Lut3D instance, since CopyCore
 * copies the reference. With no LUT, pixels pass through unchanged.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class LutBitmap : ChainedBitmap {
    Lut3D lut;

    protected LutBitmap() { }

    public LutBitmap(BitmapSource source, Lut3D lut)
        : base(source) {
        this.lut = lut;
    }

    /// <summary>
    /// The base call must come first, because the LUT routine transforms the buffer that this copy
    /// has just filled.
    /// </summary>
    protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride) {
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        if (lut == null) {
            return;
        }
        var size = sourceRect.Size();
        SSE.XMImage3DLut_Rgba128F_SSE2(buffer, stride, ref size, lut.Size, lut.Data);
    }

    public new LutBitmap Clone() {
        return (LutBitmap)base.Clone();
    }

    public new LutBitmap CloneCurrentValue() {
        return (LutBitmap)base.CloneCurrentValue();
    }

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen) {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        lut = ((LutBitmap)sourceBitmap).lut;
    }
}
