using uStorage.Data;

namespace Calretec.BusinessLogic
{
    /// <summary>The state of a web album changed: its bar is drawn again.</summary>
    public class WebRefreshBar
    {
        public WebAlbum album;
        public WebRefreshBar(WebAlbum album) { this.album = album; }
    }
}

namespace Calretec.BusinessLogic.Notifications
{
    /// <summary>Progress of a web album upload: Left of Total pictures still to send.</summary>
    public class Notification_WebAlbumUploading
    {
        public WebAlbum Album { get; set; }

        public int Total { get; set; }

        public int Left { get; set; }

        public string Status { get; set; }

        /// <summary>The progress is unknown (an indeterminate bar).</summary>
        public bool Marqueue { get; set; }
    }

    public class Notification_WebAlbumUploadComplete
    {
        public WebAlbum Album { get; set; }
    }
}
