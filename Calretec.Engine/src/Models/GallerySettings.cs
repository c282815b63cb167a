namespace Calretec.Engine.Models
{
    public static class GallerySettings
    {
        /// <summary>
        /// Diagonal, in pixels, of the image the preset gallery renders its icons from.
        /// </summary>
        public static double GalleryThumbnailPreferedDiagonal = 128;
    }
}
