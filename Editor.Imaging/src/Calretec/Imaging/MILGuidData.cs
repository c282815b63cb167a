namespace Calretec.Imaging;

/// <summary>
/// Interface IDs the WPF interop code queries for.
/// </summary>
internal static class MILGuidData
{
    internal static readonly Guid IID_IWICBitmapSource = new Guid("00000120-a8f2-4877-ba0a-fd2b6645fb94");
}
