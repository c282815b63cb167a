/*
 * Supplies typed Clone and CloneCurrentValue wrappers that cast the base class results to
 * SelectiveColorBitmap, plus a CopyCore override that only delegates to the base class.
 */
namespace Calretec.Imaging.BitmapSources;

public unsafe partial class SelectiveColorBitmap : ChainedBitmap
{
    #region Methods

    public SelectiveColorBitmap Clone()
    {
        return (SelectiveColorBitmap)base.Clone();
    }

    public SelectiveColorBitmap CloneCurrentValue()
    {
        return (SelectiveColorBitmap)base.CloneCurrentValue();
    }

    protected override void CopyCore(
        CustomBitmap sourceBitmap,
        bool useCurrentValue,
        bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
    }

    #endregion
}
