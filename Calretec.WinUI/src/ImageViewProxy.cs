using Calretec.WinUI.ViewModels;

namespace Calretec.WinUI;

/// <inheritdoc cref="Calretec.WinUI.BaseControl{T}" />
public partial class ImageViewProxy : BaseControl<ImageViewModel>
{
    /// <inheritdoc />
    public ImageViewProxy() : base(null) { }
    /// <inheritdoc />
    public ImageViewProxy(ImageViewModel m) : base(m) { }
}
