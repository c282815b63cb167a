namespace Calretec.Engine
{
    /// <summary>
    /// Folder names, file-name markers and metadata queries of the frame, texture and LUT
    /// catalogues (Converters/*IdTo*Converter).
    /// </summary>
    public static class EngineContants
    {
        public const string AssetsFolder = "Assets";
        public const string FramesFolder = "Frames";
        public const string TexturesFolder = "Textures";
        public const string PreviewFolder = "Previews";
        public const string ReproLabFolder = "ReproLab";
        public const string LensfunFolder = "Lensfun";
        public const string ThemeAssets = "ThemeAssets\\";

        public const string WildCard = "*";
        public const string WildcardFramePreview = "_preview.png";
        public const string ThumbExtension = ".thumb";
        public const string MaskExtension = ".mask";
        public const string WhiteDotPng = "white.png";

        public const string Slash = "\\";
        public const string Colon = ": ";
        public const string Comma = ",";
        public const char DotChar = '.';
        public const char ExclamationChar = '!';
        public const string Underline = "_";
        public const char UnderlineChar = '_';

        // Folder-name markers of a frame category.
        public const string Colorizable = ".color";
        public const string Clipped = ".clip";
        public const string FeaturedFrame = ".star";
        public const string OneDir = ".onedir";

        // Sorting prefixes stripped from category names.
        public const string Prefix0 = "0.";
        public const string Prefix1 = "1.";
        public const string Prefix2 = "2.";
        public const string Prefix3 = "3.";

        /// <summary>StringTable key prefix of a category name (e.g. "Category.Light_Leak").</summary>
        public const string Category = "Category.";

        // Licence level of an asset, read from its metadata.
        public const string LightroomFilter = "/xmp/xmp:Label";
        public const string LightroomPropertyRating = "/app1/ifd/{ushort=18246}";
        public const string FreeMode = "Free";
        public const string PlusMode = "Plus";
        public const string ProMode = "Pro";
    }
}
