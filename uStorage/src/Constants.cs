namespace uStorage
{
    /// <summary>Fixed texts shared between the library and the views.</summary>
    public static class Constants
    {
        /// <summary>Starts the drag text of thumbnails; the object ids follow, separated by commas.</summary>
        public const string MediaItemPrefix = "MediaItems:";
    }
}
