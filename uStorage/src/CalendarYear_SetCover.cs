/*
 * Command making a picture the user-chosen cover of a calendar-year album; both are stored as
 * ObjIDs and resolved again when run.
 */
namespace uStorage{public class CalendarYear_SetCover:Command.BaseCommand{internal override void ExecuteCore(){
// A target that is not a calendar-year album is ignored; the flags mark the cover as user-set and
// due for a new bitmap.
var album=executor.Obj((int)args[0]);if (album is Data.Albums.CalendarYearQueryAlbum) {
(album as Data.Albums.CalendarYearQueryAlbum).CoverFileId=GetPictureFile(args[1]).ObjID;(album as Data.Albums.CalendarYearQueryAlbum).UserCover=true;(album as Data.Albums.CalendarYearQueryAlbum).UpdateCoverBitmap=true;executor.Thumbnails_CalendarGet(album as Data.Albums.CalendarYearQueryAlbum);
}
}public CalendarYear_SetCover(Data.Albums.CalendarYearQueryAlbum target, Data.PictureFile cover):base(null){args=new System.Collections.Generic.List<object>(){target.ObjID, cover.ObjID};}}
}
