/*
 * Remaps the first three channels of every pixel through a lookup table once the source pixels
 * have been copied. Tables are built once per gamma value and channel size. They are kept in a
 * static dictionary shared by all instances, so bitmaps with equal settings reuse one array. The
 * table's element type follows the pixel format: ushort for 2-byte channels, float for 4-byte
 * channels, and byte otherwise.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Helpers;

namespace Calretec.Imaging.BitmapSources;

/// <summary>
/// Applies gamma correction through a cached lookup table.
/// </summary>
public class GammaBitmap : ChainedBitmap
{
    /// <summary>
    /// The entry count for float tables. A float channel in (0, 1) is scaled by 16383 to pick an
    /// entry.
    /// </summary>
    private const int TableCapacity = 16384;

    private static readonly object LockObject = new();
    private double _opacity;
    /// <summary>
    /// A cache keyed by gamma and bytes per channel. Both lookups and inserts are guarded by
    /// LockObject.
    /// </summary>
    private static Dictionary<string, Array> _buffer = new();
    private Array _table;

    protected GammaBitmap()
    {
    }

    public GammaBitmap(BitmapSource source, double gamma) : base(source)
    {
        _opacity = gamma;
        CreateLookupTable();
    }

    private void CreateLookupTable()
    {
        if (_table != null)
        {
            return;
        }

        lock (LockObject)
        {
            // The "R" format round-trips the double, so gammas that differ only in late digits get
            // separate tables. For example, gamma 2.2 on 2-byte channels uses the key "2.2_2".
            var key = _opacity.ToString("R") + "_" + Format.BytesPerChannel();
            if (_buffer.TryGetValue(key, out _table))
            {
                return;
            }
			
            // Input and output table types both come from the same channel size, so the table maps
            // values within one format.
            _table = ToneCurveHelper.GetGammaTable(
	            (TableType)Format.BytesPerChannel(),
	            (TableType)Format.BytesPerChannel(),
                _opacity,
                TableCapacity);

            _buffer.Add(key, _table);
        }
    }

    public GammaBitmap Clone()
    {
        return (GammaBitmap)base.Clone();
    }

    public GammaBitmap CloneCurrentValue()
    {
        return (GammaBitmap)base.CloneCurrentValue();
    }

    protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

        var channelCount = Format.ChannelCount();
        if (Format.BytesPerChannel() == 2)
        {
            // Each 16-bit channel value indexes the table directly, so the table must hold an
            // entry for every value up to 65535.
            var table = (ushort[])_table;

            for (var j = 0; j < sourceRect.Height; j++)
            {
                var target = (ushort*)(buffer + j * stride);
                for (var i = 0; i < sourceRect.Width; i++)
                {
                    *target = table[*target];
                    *(target + 1) = table[*(target + 1)];
                    *(target + 2) = table[*(target + 2)];

                    // Only three channels are mapped. Advancing by channelCount leaves any further
                    // channel in the pixel unchanged.
                    target += channelCount;
                }
            }
        }
        else if (Format.BytesPerChannel() == 4)
        {
            var table = (float[])_table;
            var celf = TableCapacity - 1f;

            for (var j = 0; j < sourceRect.Height; j++)
            {
                var target = (float*)(buffer + j * stride);
                for (var i = 0; i < sourceRect.Width; i++)
                {
                    // Indices round to the nearest entry: 0.5 * 16383 + 0.5 = 8192. An index is
                    // read only when its value lies strictly between 0 and 1, which keeps it
                    // within 0..16383. Values at or beyond the ends clamp to 0 or 1.
                    var v1 = (int)(*target * celf + 0.5);
                    var v2 = (int)(*(target + 1) * celf + 0.5);
                    var v3 = (int)(*(target + 2) * celf + 0.5);

                    *target = *target <= 0 ? 0 : *target >= 1 ? 1 : table[v1];
                    *(target + 1) = *(target + 1) <= 0 ? 0 : *(target + 1) >= 1 ? 1 : table[v2];
                    *(target + 2) = *(target + 2) <= 0 ? 0 : *(target + 2) >= 1 ? 1 : table[v3];

                    target += channelCount;
                }
            }
        }
        else
        {
            var table = (byte[])_table;

            for (var j = 0; j < sourceRect.Height; j++)
            {
                var target = (byte*)(buffer + j * stride);
                for (var i = 0; i < sourceRect.Width; i++)
                {
                    *target = table[*target];
                    *(target + 1) = table[*(target + 1)];
                    *(target + 2) = table[*(target + 2)];

                    target += channelCount;
                }
            }
        }
    }

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

        _opacity = ((GammaBitmap)sourceBitmap)._opacity;
        // The table array is shared, not copied, in the same way the cache shares it.
        _table = ((GammaBitmap)sourceBitmap)._table;
    }
}
