using uPhoto.Controls;

namespace Calretec.BusinessLogic
{
    public class ToolbarClickHandler
    {
        public ContextItem item;
        public ToolbarClickHandler(ContextItem item) { this.item = item; }
    }

    public class FilmstripImageTapped
    {
        public ThumbInfo thumb;
        public FilmstripImageTapped(ThumbInfo thumb) { this.thumb = thumb; }
    }

    /// <summary>
    /// animate chooses between a smooth scroll and a jump to the target.
    /// </summary>
    public class FilmstripScrollTo
    {
        public ThumbInfo target;
        public bool animate;
        public FilmstripScrollTo(ThumbInfo target, bool animate) { this.target = target; this.animate = animate; }
    }

    public class InfoPanelAddFace
    {
        public ThumbInfo thumb;
        public InfoPanelAddFace(ThumbInfo thumb) { this.thumb = thumb; }
    }
}
