/*
 * Callbacks from storage into business logic: square thumbnail rendering that reports success and
 * a stream through out parameters, and person thumbnails.
 */
using uStorage.Data;
using uStorage.ViewModel;

namespace uCoreServices.BusinessLogic
{
    public interface IDBToBusinessLogic
    {
        void SquareThumbSized(PictureFile picture, int ThumbnailSize, bool optimizeForFaces, out bool Result, out MemoryStream Stream);

        void PersonThumb(FaceViewModel face);
    }
}
