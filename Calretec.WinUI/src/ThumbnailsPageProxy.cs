/*
 * Non-generic BaseControl<ThumbsViewModel> base for ThumbnailsPage; the parameterless constructor
 * passes a null model.
 */
using Calretec.ViewModels;

namespace Calretec.WinUI
{
  public class ThumbnailsPageProxy : BaseControl<ThumbsViewModel>
  {
    public ThumbnailsPageProxy(ThumbsViewModel m) : base(m)
    { }

    public ThumbnailsPageProxy() : base(null)
    { }
  }
}
