using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Calretec.Imaging;
#nullable disable

/// <summary>
/// Owns unmanaged storage of fCount + 2 floats. Entries 0..fCount sample x = i / fCount, and entry
/// fCount + 1 repeats entry fCount.
/// </summary>
public class dng_1d_table : SafeHandleZeroOrMinusOneIsInvalid
{
    public const int kMinTableSize = 512;
    
    
    readonly int fCount;

    /// <summary>
    /// 1D lookup table, with no associated function. Will be subsampled with linear interpolation.
    /// </summary>
    public dng_1d_table (int count = 4096) : base(true)
    {
        fCount = count;
        // Count must be a power of two and at least 512.
        if (count < kMinTableSize)
            throw new ArgumentException (nameof (count), nameof (count));
	    
        // (count & (count - 1)) is zero only for powers of two; for example, 4096 passes and 4000
        // fails.
        if ((count & (count - 1)) != 0)
            throw new ArgumentException (nameof (count), nameof (count));

        // 4 bytes per float. A count of 4096 gives 4098 floats, which is 16392 bytes.
        int tableSize = (fCount + 2) * 4;
        IntPtr handle = AlignedNative.Alloc (tableSize, 64);
        AlignedNative.Clear (handle, (nuint)tableSize);
        
        SetHandle (handle);
    }

    /// <summary>
    /// 1D lookup table, which is a copy of existing table. For the ease of porting, the first and last
    /// entries are saved twice in the table, so the fCount is 1 less than 
    /// the actual table size.
    /// </summary>
    public dng_1d_table(float[] table) : base(true)
    {
        // The array must hold a power of two plus one entries, for example 4097 for a count of
        // 4096.
        fCount = table.Length - 1;
        if (fCount < kMinTableSize)
            throw new ArgumentException (nameof (fCount), nameof (fCount));
	    
        if ((fCount & (fCount - 1)) != 0)
            throw new ArgumentException (nameof (fCount), nameof (fCount));

        int tableSize = (fCount + 2) * 4;
        IntPtr handle = AlignedNative.Alloc (tableSize, 64);
        AlignedNative.Clear (handle, (nuint)tableSize);
        
        SetHandle (handle);

        for (int i = 0; i <= fCount; i++)
        {
            this[i] = table[i];
        }

        // Adds the padding entry that the copied array lacks.
        this[fCount + 1] = this[fCount];
    }

    protected override bool ReleaseHandle()
    {
        AlignedNative.Free (handle);
        return true;
    }

    public int Count => fCount;


    /// <summary>
    /// Initialize the table.
    /// </summary>
    /// <param name="subSample">Determines whether function will be subsampled. If it is false, the function must be fast.</param>
    public unsafe void Initialize (dng_1d_function function, bool subSample = false)
    {
        // The interpolation function below requires that the first and last entries be
        // equal in order for it to handle an indexing edge case.
        float *table = (float*)handle;

        // Subsampling evaluates both ends first because the recursive fill reads them. The
        // tolerance is 1/256 of their difference but never below 1/256, which is about 0.0039 for
        // outputs from 0 to 1.
        if (subSample)
        {
            table[0] = (float)function.Evaluate (0.0);
            table[fCount] = (float)function.Evaluate (1.0);
            
            // Our error tolerance for linear interpolation is 1/256 of the output value range.

            double tolerance = Math.Max (Math.Abs (table[fCount] - table[0]), 1.0) *
                               (1.0 / 256.0);
		    
            // Fill in the table recursively with linear interpolation.

            dng_1d_table_fill_recursive (function, 0, fCount, (float) tolerance);
        }
        else
        {
            for (int i = 0; i <= fCount; i++)
            {
                double x = i * (1.0 / fCount);
                double y = function.Evaluate (x);
			
                table[i] = (float)y;
            }
        }

        // Padding for Interpolate: at x = 1 it reads entry fCount + 1 with weight 0.
        table[fCount + 1] = table[fCount];
    }
    
    /// <summary>
    /// Evaluate the lookup table at a given x location (0 &lt;= x &lt;= 1) with linear interpolation.
    /// </summary>
    public unsafe float Interpolate (float x)
    {
        float *table = (float*)handle;

        // x must lie in [0, 1]; there is no bounds check. With a count of 4096, x = 0.25 gives lo
        // 1024 and t 0.
        double hi = (double) x * fCount;
        
        int lo = (int) hi;
        
        float t = (float)hi - lo;
        // Note that because we padded the table with a duplicate entry, we don't
        // need to explicitly the index point index == fCount.

        return (float) (table[lo] * (1.0 - t) + table[lo + 1] * t);
    }

    public nint Table => handle;

    /// <summary>
    /// No bounds check; valid indices run from 0 to Count + 1.
    /// </summary>
    public unsafe float this[int index]
    {
        get => *((float*)IntPtr.Add(handle, index * 4));
        set => *((float*)IntPtr.Add(handle, index * 4)) = value;
    }

    /// <summary>
    /// This method expands 1D table of float to 1D table of word.
    /// </summary>
    public void Expand16 (ushort[] table16)
    {
        // Pinned so the collector cannot move the array while it is written through a pointer. The
        // array must hold at least 65536 entries.
        GCHandle h = GCHandle.Alloc(table16, GCHandleType.Pinned);
        Expand16 (h.AddrOfPinnedObject ());
        
        h.Free();
    }

    /// <summary>
    /// This method expands 1D table of float to 1D table of word.
    /// </summary>
    public unsafe void Expand16(nint table16)
    {
        // Each output step moves fCount / 65535 of a table interval, about 0.0625 for 4096, so
        // roughly 16 outputs share one linear segment.
        double delta = fCount / 65535.0;

        float *table = (float*)handle;
        ushort *t16 = (ushort*)table16;

        double x0raw, x1raw;
        double y0, m;
        
        x0raw = this[0];
        x1raw = this[1];
		
        // The + 0.5 makes the ushort cast round to the nearest value instead of truncating.
        y0 = x0raw * 65535.0 + 0.5;
        m = (x1raw - x0raw) * 65535.0;
		
        int sample = 1;
        double sampleX = 0.0;
        
        for (int i = 0; i <= 0xFFFF; i++)
        {
            t16[i] = (ushort)(y0 + m * sampleX);
            
            sampleX += delta;
            
            if (sampleX > 1.0)
            {
                ++sample;
                --sampleX;
			
                x0raw = x1raw;
                x1raw = table[sample];
			
                y0 = x0raw * 65535.0 + 0.5;
                m = (x1raw - x0raw) * 65535.0;
            }
        }
    }

    private unsafe void dng_1d_table_fill_recursive (dng_1d_function function,
        int x0,
        int x1,
        float tolerance)
    {
        float *table = (float*)handle;
        
        int dx = x1 - x0;
		
        // A span is filled linearly only if it covers at most fCount / 256 entries (16 for 4096)
        // and its endpoints differ by no more than the tolerance. Otherwise the midpoint is
        // evaluated and both halves recurse.
        if (dx <= fCount >> 8 &&
            System.Math.Abs (table[x1] - table[x0]) <= tolerance)
        {

            double y = table[x0];
			
            double delta = (table[x1] - y) / dx;
			
            for (int x = x0 + 1; x < x1; x++)
            {
                y += delta;
				
                table[x] = (float) y;
            }

        }
        else
        {

            // Spans are powers of two, so the midpoint is an exact index.
            int xm = (x0 + x1) >> 1;
			
            table[xm] = (float) function.Evaluate (xm * (1.0 / fCount));
			
            // A span of 2 has only the midpoint inside, and that entry is now set.
            if (dx > 2)
            {
				
                dng_1d_table_fill_recursive (function, x0, xm, tolerance);
                dng_1d_table_fill_recursive (function, xm, x1, tolerance);

            }
            
        }
        
    }
}
