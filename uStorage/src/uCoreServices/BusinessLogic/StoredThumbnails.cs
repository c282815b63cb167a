using System.IO;
using uCoreServices;
using uStorage;
using uStorage.Data;
using uStorage.ViewModel;

namespace uCoreServices.BusinessLogic
{
    /// <summary>
    /// The covers the library makes itself from the thumbnails it already keeps: an album or
    /// event cover is its picture's stored thumbnail, a person's cover is the chip of its face.
    /// Used until the program registers an implementation that renders new images.
    /// </summary>
    public sealed class StoredThumbnails : IDBToBusinessLogic
    {
        public void SquareThumbSized(PictureFile picture, int ThumbnailSize, bool optimizeForFaces, out bool Result, out MemoryStream Stream)
        {
            var bytes = picture == null ? null : ThumbnailsEngine.GetThumbnailBytes(picture.ObjID);
            Result = bytes != null;
            Stream = bytes != null ? new MemoryStream(bytes) : null;
        }

        public void PersonThumb(FaceViewModel face)
        {
            if (face?.Face == null || face.Person == null) return;
            string chip = Path.Combine(ThumbnailsEngine.PathFaces, $"{face.Face.ObjID}.jpg");
            if (!File.Exists(chip)) return;
            Directory.CreateDirectory(ThumbnailsEngine.PathPerson);
            File.Copy(chip, Path.Combine(ThumbnailsEngine.PathPerson, $"{face.Person.ObjID}.jpg"), true);
        }
    }
}
