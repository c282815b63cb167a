/*
 * Applies tone curves in place to the pixels the base class writes into the caller's buffer. The
 * master table, when set, runs first over the interleaved four-channel buffer. The per-channel
 * step splits the buffer into four single-channel planes, runs each set table over its plane and
 * merges the planes back. This step runs only when a red, green or blue table is set, so an alpha
 * table alone has no effect. Clones share the same table objects.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class ToneMapedBitmap2 : ChainedBitmap
{
    private dng_1d_table masterTable;
    private dng_1d_table redTable;
    private dng_1d_table greenTable;
    private dng_1d_table blueTable;
    private dng_1d_table alphaTable;

    protected ToneMapedBitmap2() { }

    public ToneMapedBitmap2(BitmapSource source, dng_1d_table masterTable, dng_1d_table redTable, dng_1d_table greenTable, dng_1d_table blueTable, dng_1d_table alphaTable) : base(source)
    {
        this.masterTable = masterTable;
        this.redTable = redTable;
        this.greenTable = greenTable;
        this.blueTable = blueTable;
        this.alphaTable = alphaTable;
    }
    protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        // The buffer starts at the top-left of the requested area, so the curves run over a
        // zero-origin rectangle of that size.
        var rect = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
        if(masterTable != null)
        {
            // This runs before the per-channel curves, so those curves see values already mapped
            // by the master table.
            SSE.Curve_32f_C4IR(buffer, stride, rect, masterTable.Table, masterTable.Count);
        }
        if(redTable != null || greenTable != null || blueTable != null)
        {
            // Scratch planes hold one float per pixel; the single redPlane.Stride passed for all
            // four relies on their identical size and format.
            var redPlane = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C1);
            var greenPlane = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C1);
            var bluePlane = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C1);
            var alphaPlane = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C1);
            // The split and the merge use the same plane order, so each channel returns to its own
            // slot.
            IPP.Copy_32f_C4P4R(buffer, stride, [(nint)redPlane, (nint)greenPlane, (nint)bluePlane, (nint)alphaPlane], redPlane.Stride, rect);
            if(redTable != null)
            {
                SSE.Curve_32f_C1IR((nint)redPlane, redPlane.Stride, rect, redTable.Table, redTable.Count);
            }
            if(greenTable != null)
            {
                SSE.Curve_32f_C1IR((nint)greenPlane, greenPlane.Stride, rect, greenTable.Table, greenTable.Count);
            }
            if(blueTable != null)
            {
                SSE.Curve_32f_C1IR((nint)bluePlane, bluePlane.Stride, rect, blueTable.Table, blueTable.Count);
            }
            if(alphaTable != null)
            {
                SSE.Curve_32f_C1IR((nint)alphaPlane, alphaPlane.Stride, rect, alphaTable.Table, alphaTable.Count);
            }
            IPP.Copy_32f_P4C4R([(nint)redPlane, (nint)greenPlane, (nint)bluePlane, (nint)alphaPlane], redPlane.Stride, buffer, stride, rect);
            // The planes are released after merging, leaving the result only in the caller's
            // buffer.
            redPlane.Dispose();
            greenPlane.Dispose();
            bluePlane.Dispose();
            alphaPlane.Dispose();
        }
    }

    public new ToneMapedBitmap2 Clone()
    {
        return (ToneMapedBitmap2)base.Clone();
    }
    public new ToneMapedBitmap2 CloneCurrentValue()
    {
        return (ToneMapedBitmap2)base.CloneCurrentValue();
    }

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        var toneMapedBitmap = (ToneMapedBitmap2)sourceBitmap;
        masterTable = toneMapedBitmap.masterTable;
        redTable = toneMapedBitmap.redTable;
        greenTable = toneMapedBitmap.greenTable;
        blueTable = toneMapedBitmap.blueTable;
        alphaTable = toneMapedBitmap.alphaTable;
    }
}
