using System;
using System.Collections.Generic;
using ProtoBuf;

namespace uCoreServices
{
    /// <summary>
    /// The settings of the open library, stored in the library file. The static Settings class
    /// points at the settings of the library in use.
    /// </summary>
    [ProtoContract]
    public class ProjectSettings
    {
        [ProtoMember(1)] public Settings_MainWindow MainWindow = new Settings_MainWindow();
        [ProtoMember(2)] public Settings_ThumbViewer ThumbViewer = new Settings_ThumbViewer();
        [ProtoMember(3)] public Settings_TreePanel TreePanel = new Settings_TreePanel();
        [ProtoMember(4)] public Settings_ImageProcessing ImageProcessing = new Settings_ImageProcessing();
        [ProtoMember(5)] public Settings_InfoPanel InfoPanel = new Settings_InfoPanel();
        [ProtoMember(6)] public Settings_DB DB = new Settings_DB();
        [ProtoMember(7)] public Settings_Family Family = new Settings_Family();
        [ProtoMember(8)] public Settings_ApplicationsToEdit ApplicationsToEdit = new Settings_ApplicationsToEdit();
        [ProtoMember(9)] public Settings_ViewAndSorting ViewAndSorting = new Settings_ViewAndSorting();
        [ProtoMember(10)] public Settings_Keywords Keywords = new Settings_Keywords();
        [ProtoMember(11)] public Settings_Hints Hints = new Settings_Hints();
        /// <summary>The watched folders (moved here from ProjectSettings2).</summary>
        [ProtoMember(12)] public uStorage.Settings_Tracking TrackingFolders = new uStorage.Settings_Tracking();
    }

    /// <summary>The settings of the library in use.</summary>
    public static class Settings
    {
        public static ProjectSettings ProjectSettings { get; set; } = new ProjectSettings();
    }

    public enum WindowBackdrop { Acrylic, Mica, Solid }
    public enum MouseWheel_Action { Zooms, Navigates }
    public enum Tree_FoldersCover { None, Small, Large }
    /// <summary>
    /// Sort order of albums and folders in the tree. The folders menu's Oldest and RecentChanged are
    /// the orders the folder list reads as DateInv and Date (Newest is its default order).
    /// </summary>
    public enum Tree_SortAlbums { ByName, Date, DateInv, NewToOld, OldToNew, Newest, Oldest = DateInv, RecentChanged = Date }
    public enum ThumbnailLayoutMode { Default, Square, LineFlow }

    [ProtoContract]
    public class Settings_MainWindow
    {
        [ProtoMember(1)] public bool InfoPanel = true;
        [ProtoMember(2)] public bool KeywordsPanel;
        [ProtoMember(3)] public WindowBackdrop Backdrop = WindowBackdrop.Mica;
        [ProtoMember(4)] public bool AnimationEffect = true;
        [ProtoMember(5)] public string Lang = string.Empty;
    }

    [ProtoContract]
    public class Settings_ThumbViewer
    {
        [ProtoMember(1)] public ThumbnailLayoutMode LayoutMode;
        [ProtoMember(2)] public bool Stripe_Visibility = true;
        [ProtoMember(3)] public bool Folders_ShowNestedContent;
        [ProtoMember(4)] public bool Thumbnails_ShowBadges = true;
        [ProtoMember(5)] public Enumerations.TitleTextSize TitleTextSize = Enumerations.TitleTextSize.Normal;
        [ProtoMember(6)] public int PeopleSize = 128;
    }

    [ProtoContract]
    public class Settings_TreePanel
    {
        [ProtoMember(1)] public bool LayoutNested = true;
        [ProtoMember(2)] public Tree_FoldersCover FoldersCover;
        [ProtoMember(3)] public Tree_SortAlbums FoldersSort;
        [ProtoMember(4)] public Tree_SortAlbums AlbumsSort;
        [ProtoMember(5)] public bool Show_Numbers = true;
        [ProtoMember(6)] public bool ShowNode_Duplicates = true;
        [ProtoMember(7)] public bool ShowNode_WEB = true;
        [ProtoMember(8)] public bool ShowMediaTypes = true;
        [ProtoMember(9)] public bool ShowTimeline = true;
        [ProtoMember(10)] public bool ShowRecent = true;
        [ProtoMember(11)] public int MonthsCount = 12;

        /// <summary>How many months back the "last months" album reaches.</summary>
        public int GetMonthsCount() => MonthsCount > 0 ? MonthsCount : 12;
    }

    [ProtoContract]
    public class Settings_ImageProcessing
    {
        [ProtoMember(1)] public bool RAWFullDecode;
        [ProtoMember(2)] public bool DontAutoStartFacial;
        [ProtoMember(3)] public bool AddPersonNameToKeywords;
        [ProtoMember(4)] public MouseWheel_Action ViewerMouseWheel;
    }

    [ProtoContract]
    public class Settings_InfoPanel
    {
        [ProtoMember(1)] public double Width = 300;
        [ProtoMember(2)] public string DateFormat;
        [ProtoMember(3)] public bool Basic = true;
        [ProtoMember(4)] public bool Metadata = true;
        [ProtoMember(5)] public bool Faces = true;
        [ProtoMember(6)] public bool Keywords = true;
        [ProtoMember(7)] public bool LCD = true;
        [ProtoMember(8)] public bool AppearsIn = true;
    }

    public enum Import_SkipSmallImages { Yes, No }
    public enum Import_SkipDuplicatesFromMemoryCard { Yes, No }
    public enum Import_DoNotCopyFromNetworkShares { Yes, No }

    [ProtoContract]
    public class Settings_DB
    {
        [ProtoMember(1)] public string LastImportPath;
        [ProtoMember(2)] public string LocalPhotoStorePath;
        [ProtoMember(3)] public Import_SkipSmallImages Import_SkipSmallImages = Import_SkipSmallImages.No;
        [ProtoMember(4)] public Import_SkipDuplicatesFromMemoryCard Import_SkipDuplicatesFromMemoryCard;
        [ProtoMember(5)] public Import_DoNotCopyFromNetworkShares Import_DoNotCopyFromNetworkShares = Import_DoNotCopyFromNetworkShares.No;
    }

    /// <summary>Which holidays are shown.</summary>
    [ProtoContract]
    public class HolidayFilter
    {
        [ProtoMember(1)] public bool Christian = true;
        [ProtoMember(2)] public bool Halloween = true;
        [ProtoMember(3)] public bool Hebrew = true;
        [ProtoMember(4)] public bool USNational = true;
        [ProtoMember(5)] public bool Valentyne = true;

        /// <summary>Every holiday group is shown.</summary>
        public bool All => Christian && Halloween && Hebrew && USNational && Valentyne;
    }

    [ProtoContract]
    public class Settings_Family
    {
        [ProtoMember(1)] public HolidayFilter HolidayFilter = new HolidayFilter();
    }

    [ProtoContract]
    public class Settings_ApplicationsToEdit
    {
        [ProtoMember(1)] public List<string> ApplicationPaths = new List<string>();
        [ProtoMember(2)] public Dictionary<string, string> DefaultEditProgram = new Dictionary<string, string>();
        [ProtoMember(3)] public bool HideDefaultPrograms;
    }

    [ProtoContract]
    public class Settings_ViewAndSorting
    {
        [ProtoMember(1)] public bool HideRemovedFiles = true;
        [ProtoMember(2)] public bool Description = true;
        [ProtoMember(3)] public bool Ratings = true;
        [ProtoMember(4)] public bool Timestamp = true;
    }

    [ProtoContract]
    public class Settings_Keywords
    {
        [ProtoMember(1)] public List<string> Recent = new List<string>();
    }

    [ProtoContract]
    public class Settings_Hints
    {
        [ProtoMember(1)] public bool Shown;
    }

    /// <summary>Filter, sort and media choice of one view, kept per view key.</summary>
    [ProtoContract]
    public class SortFilter
    {
        [ProtoMember(1)] public bool Focus;
        [ProtoMember(2)] public TreeView.CollectionType MediaType;
        [ProtoMember(3)] public uint TypeObject;
    }

    /// <summary>Fixed values shared by the library code.</summary>
    public static class Data
    {
        /// <summary>
        /// The time the file system reports for a file or folder that does not exist
        /// (1601-01-01 UTC, in local time).
        /// </summary>
        public static readonly DateTime DefaultDateTime = DateTime.FromFileTime(0);
    }

    /// <summary>Template texts the settings choose from.</summary>
    public static class TemplateVariables
    {
        public static readonly List<string> Dates = new List<string>
        {
            "{d:d}", "{d:dddd, dd MMMM yyyy}", "{d:dd MMMM yyyy}", "{d:yyyy-MM-dd}"
        };
    }

    /// <summary>Extensions used for stored files.</summary>
    public static class Ext
    {
        public const string Jpg = ".jpg";
    }
}

namespace uCoreServices.uException
{
    /// <summary>The default database folder cannot be created or written.</summary>
    public class DefaultDBPathNoAccessException : Exception
    {
        public DefaultDBPathNoAccessException(string message) : base(message) { }
    }
}

namespace uCoreServices
{
    /// <summary>Bounds of the dates the library treats as real.</summary>
    public static class Interval
    {
        /// <summary>Dates before this are taken as unset.</summary>
        public static readonly DateTime MINDATETIME = new DateTime(1900, 1, 1);
    }
}
