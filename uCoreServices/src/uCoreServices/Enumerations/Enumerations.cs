namespace uCoreServices.Enumerations
{
    /// <summary>How a stored path is given: whole, or relative to its first path.</summary>
    public enum TypeOfPath { Full, Relative }

    /// <summary>Where a picture stands in face detection and recognition.</summary>
    public enum FaceRecognitionState { NotProcessed, Detected, Recognized, Failed }

    /// <summary>Results of the selfie check of a picture, kept as text on the picture.</summary>
    public static class SelfieResult
    {
        public const string Yes = "Yes";
        public const string No = "No";
    }

    /// <summary>Kind of medium a file holds.</summary>
    public enum MediaType { IMAGE, VIDEO }

    /// <summary>Size of the title text under thumbnails.</summary>
    public enum TitleTextSize { Small, Normal, Large }

    /// <summary>Problems found by the image checks of a file.</summary>
    public enum file_OCVEIssues { None, Blurred, Dark }

    /// <summary>Which web service an object belongs to.</summary>
    public enum Enum_BeTag { None, Flickr, Google, SmugMug }

    /// <summary>State of a queued web upload.</summary>
    public enum WebAlbumTaskStatus { Queued, Running, Finished, FinishedWithError }

    /// <summary>The confirmation state a face thumbnail shows.</summary>
    public enum ThumbConfirmation { None, None_Hover, Face, TemporaryDelete, TemporaryReject, NewPerson, ConfirmFaceQuestion }

    /// <summary>Load state of a thumbnail.</summary>
    public enum ThumbState { NotLoaded, Loading, Loaded, Failed }

    /// <summary>Kind of item shown in the thumbnail grid.</summary>
    public enum ItemType { Photo, RawImage, Video, Folder, Other }

    /// <summary>Why a file operation failed.</summary>
    public enum FileError { None, ArgumentIsNull, NotFound, AccessDenied }
}
