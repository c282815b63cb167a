using uCoreServices.Enumerations;
using uCoreServices.Interfaces;

namespace uPhoto.Controls
{
    /// <summary>One item of a thumbnail view: the library object it shows and its view state.</summary>
    public class ThumbInfo
    {
        public ThumbInfo(IThumbObject dbObject, ItemType type = ItemType.Photo, DateTime? date = null)
        {
            DBObject = dbObject;
            Type = type;
            Date = date;
        }

        public IThumbObject DBObject { get; set; }

        /// <summary>The library object shown (the same as DBObject).</summary>
        public IThumbObject Thumb => DBObject;

        public ItemType Type { get; set; }

        public DateTime? Date { get; set; }

        public bool IsVisible { get; set; } = true;

        public bool IsVisibleThumb { get; set; }

        public bool IsSelected { get; set; }

        public bool IsPointingMouse { get; set; }

        public DateTime GetDate() => Date ?? DBObject?.SortDate ?? DateTime.MinValue;
    }

    /// <summary>A group of thumbnails (an event, a day...) with its place.</summary>
    public class GroupInfo
    {
        public string Title { get; set; }

        public string Location { get; set; }

        public List<ThumbInfo> Thumbnails { get; set; } = new List<ThumbInfo>();

        public bool IsPointingMouse { get; set; }
    }
}
