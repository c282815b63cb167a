using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

/// <summary>
/// Chained bitmap that holds per-channel red, green and blue tone tables and a code-path choice.
/// </summary>
public class ToneMapedBitmap : ChainedBitmap
{
    private Array redTable;
    private Array greenTable;
    private Array blueTable;
    private bool hasExtraEntry;
    private CodePath codePath;

    protected ToneMapedBitmap() { }

    /// <summary>
    /// The tables are kept by reference, not copied. hasExtraEntry is stored as given.
    /// </summary>
    public ToneMapedBitmap(BitmapSource source, Array redTable, Array greenTable, Array blueTable, bool hasExtraEntry = false) : base(source)
    {
        this.redTable = redTable;
        this.greenTable = greenTable;
        this.blueTable = blueTable;
        this.hasExtraEntry = hasExtraEntry;
    }

    public CodePath CodePath
    {
        get => codePath;
        set => codePath = value;
    }

    /// <summary>
    /// Creates a modifiable clone of this <see cref="Calretec.Imaging.BitmapSources.ToneMapedBitmap" /> object, making deep copies of this object's values.
    ///             When copying dependency properties, this method copies resource references
    ///             and data bindings (but they might no longer resolve) but not animations or their current values.
    /// </summary>
    /// 
    /// <returns>
    /// A modifiable clone of the current object. The cloned object is a  <see cref="Calretec.Imaging.BitmapSources.ToneMapedBitmap" /> object.
    /// </returns>
    public new ToneMapedBitmap Clone()
    {
        return (ToneMapedBitmap)base.Clone();
    }

    /// <summary>
    /// Creates a modifiable clone, making deep copies of this object's current values.
    ///             Resource references, data bindings, and animations are not copied, but
    ///             their current values are.
    /// </summary>
    /// 
    /// <returns>
    /// A modifiable clone of the current object. The cloned object is a  <see cref="Calretec.Imaging.BitmapSources.ToneMapedBitmap" /> object.
    /// </returns>
    public new ToneMapedBitmap CloneCurrentValue()
    {
        return (ToneMapedBitmap)base.CloneCurrentValue();
    }

    /// <summary>
    /// Clones share the same table arrays as the source object. The code path is not copied.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        var toneMapedBitmap = (ToneMapedBitmap)sourceBitmap;
        redTable = toneMapedBitmap.redTable;
        greenTable = toneMapedBitmap.greenTable;
        blueTable = toneMapedBitmap.blueTable;
        hasExtraEntry = toneMapedBitmap.hasExtraEntry;
    }
}
