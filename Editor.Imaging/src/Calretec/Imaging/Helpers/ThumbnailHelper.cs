namespace Calretec.Imaging
{
    /// <summary>
    /// Small previews and sizes of image files.
    /// </summary>
    public static class ThumbnailHelper
    {
        /// <summary>
        /// The image decoded to at most size pixels wide, frozen; with useEmbeddedThumbnail the
        /// file's own thumbnail is taken when it has one. Null when the file cannot be read.
        /// </summary>
        public static BitmapSource LoadThumbnail(string path, int size, BitmapCreateOptions createOptions, bool useEmbeddedThumbnail)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            try
            {
                if (useEmbeddedThumbnail)
                {
                    using var stream = File.OpenRead(path);
                    var frame = BitmapDecoder.Create(stream, createOptions, BitmapCacheOption.OnLoad).Frames[0];
                    if (frame.Thumbnail != null)
                    {
                        frame.Thumbnail.Freeze();
                        return frame.Thumbnail;
                    }
                }
                var image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(path, UriKind.Absolute);
                image.DecodePixelWidth = size;
                image.CreateOptions = createOptions;
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception ex) when (ex is IOException || ex is NotSupportedException || ex is UnauthorizedAccessException || ex is FileFormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// Pixel size of the first frame, read without decoding the pixels.
        /// </summary>
        public static Int32Size GetImageSize(string path)
        {
            using var stream = File.OpenRead(path);
            var frame = BitmapDecoder.Create(stream, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None).Frames[0];
            return new Int32Size(frame.PixelWidth, frame.PixelHeight);
        }
    }
}

namespace Calretec.Imaging.BitmapSources
{
    /// <summary>
    /// Where the texture files live under the program directory.
    /// </summary>
    internal static class Pattern
    {
        public const string PatternDirName = "Textures";
        public const string HiResTextureFileName = "HiRes.jpg";
    }
}
