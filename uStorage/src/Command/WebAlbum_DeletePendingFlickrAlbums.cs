/*
 * Detaches the upload task from every Flickr album whose task finished with an error. For each
 * such album it stops the task, empties its picture lists, clears the retry flag and writes the
 * album back through the executor. It resets the executor's cache once after the loop.
 * DB.ExecCommand must set executor before ExecuteCore runs.
 */
using uCoreServices.Enumerations;
using System.Collections.Generic;
using System.Linq;
using uStorage.Data;

namespace uStorage.Command;

public class WebAlbum_DeletePendingFlickrAlbums : BaseCommand
{
    public WebAlbum_DeletePendingFlickrAlbums() : base(null!)
    {
        args = new List<object>();
    }

    internal override void ExecuteCore()
    {
        foreach (var webAlbum in DB.DBInstance.Executor.Flickr_GetAlbums().Where(x=>x.Task!=null&& x.Task.Status==WebAlbumTaskStatus.FinishedWithError))
        {
            webAlbum.Task.Running = false;
            webAlbum.Task.PicturesToPutInSet.Clear();
            webAlbum.Task.PicturesToUpload.Clear();
            webAlbum.Task.AllPictures.Clear();
            webAlbum.Task = null;
            webAlbum.HaveToRetry = false;
            executor.AppendOrUpdatePictureFileParent(webAlbum);
        }

        // Reset once after every album has been written back, so later reads are rebuilt from the
        // changed albums.
        executor.ResetCache();
    }
}
