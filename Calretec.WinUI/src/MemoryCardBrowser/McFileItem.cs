namespace Calretec.WinUI.MemoryCardBrowser
{
    using System;
    using CommunityToolkit.Mvvm.ComponentModel;
    using Microsoft.UI.Xaml.Media.Imaging;
    using uCoreServices.FAL;

    /// <summary>
    ///     Represents one file on a memory card, wrapping its file-system metadata, a media-type flag and
    ///     the thumbnail bitmap that the thumbnail pipeline eventually produces for it.
    /// </summary>
    public partial class McFileItem : ObservableObject, IComparable<McFileItem>, IThumbnailTarget
    {
        ///<summary>
        ///Initializes a new instance of the <see cref="McFileItem"/> class.
        ///</summary>
        ///<param name="info">The file-system entry this item is based on.</param>
        ///<param name="isVideo">
        ///<see langword="true"/> if the file is a (memory-card) video; <see langword="false"/> if it is a photo.
        ///</param>
        public McFileItem(FileInfoExt info, bool isVideo)
        {
            // Info must not be null, since FullPath, GroupDate and CompareTo all read it without a
            // check.
            Info = info;
            // The flag is fixed at construction; the viewer sets it only for files detected as
            // AVI, so other video formats count as photos here.
            IsVideo = isVideo;
        }

        ///<summary>
        ///Gets the file-system entry this item is based on.
        ///</summary>
        ///<returns>
        ///The <see cref="FileInfoExt"/> record of the memory-card file.
        ///</returns>
        public FileInfoExt Info { get; }

        ///<summary>
        ///Gets the full path of the memory-card file.
        ///</summary>
        ///<returns>
        ///The full path of <see cref="Info"/>.
        ///</returns>
        public string FullPath => Info.FullName;

        ///<summary>
        ///Gets a value indicating whether the file is a video (as opposed to a photo).
        ///</summary>
        ///<returns>
        ///<see langword="true"/> for a video file; <see langword="false"/> otherwise.
        ///</returns>
        public bool IsVideo { get; }

        ///<summary>
        ///Gets the date this item is grouped under, i.e. the first day of the file's creation month.
        ///</summary>
        ///<returns>
        ///A <see cref="DateTime"/> with day <c>1</c> and the creation year/month.
        ///</returns>
        public DateTime GroupDate => new(Info.CreationTime.Year, Info.CreationTime.Month, 1);

        ///<summary>
        ///Gets or sets the thumbnail bitmap, as delivered by the thumbnail pipeline.
        ///</summary>
        ///<returns>
        ///The already-decoded <see cref="WriteableBitmap"/>, or <see langword="null"/> if not available yet.
        ///</returns>
        [ObservableProperty]
        private WriteableBitmap? thumbnail;

        ///<summary>
        ///Gets or sets a value indicating whether this item has been imported already.
        ///</summary>
        ///<returns>
        ///<see langword="true"/> if the item has been imported; otherwise <see langword="false"/>.
        ///</returns>
        [ObservableProperty]
        private bool isImported;

        ///<summary>
        ///Compares this item to another one by file creation time.
        ///</summary>
        ///<param name="other">The item to compare to.</param>
        ///<returns>
        ///A value greater than, equal to or smaller than zero, if less, equal or greater in creation time.
        ///</returns>
        public int CompareTo(McFileItem? other) => DateTime.Compare(Info.CreationTime, other!.Info.CreationTime);
    }
}
