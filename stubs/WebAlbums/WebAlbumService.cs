// Stand-in for the web album services (Flickr, Google Photos): their clients and the program's
// keys for them are held by no part. It connects to nothing: every upload or sync is refused with
// "not connected" and nothing is sent. (Built into 001 on every host; see README.)
using System.Collections.Generic;
using uPhoto;
using uPhoto.Controls;
using uStorage.Data;

namespace Calretec.BusinessLogic.WebAlbums
{
    public static class WebAlbumService
    {
        /// <summary>
        /// Sends the pictures to the service of the item (an upload) or brings the album shown up
        /// to date with it (a sync). Answers whether it was done; the reason when not.
        /// </summary>
        public static bool Send(ContextItem service, IReadOnlyList<PictureFile> files, WebAlbum album, out string error)
        {
            error = ResourceStrings.SharePhotos.Not_connected;
            return false;
        }
    }
}
