namespace uStorage{public class CalendarYear_SetCover:Command.BaseCommand{internal override void ExecuteCore(){
// Ids that don't resolve to a calendar-year album are ignored, so the command quietly does nothing
// for them.
var a=executor.Obj((int)args[0]);if (a is Data.Albums.CalendarYearQueryAlbum) {
(a as Data.Albums.CalendarYearQueryAlbum).CoverFileId=GetPictureFile(args[1]).ObjID;(a as Data.Albums.CalendarYearQueryAlbum).UserCover=true;(a as Data.Albums.CalendarYearQueryAlbum).UpdateCoverBitmap=true;executor.Thumbnails_CalendarGet(a as Data.Albums.CalendarYearQueryAlbum);
}
}public CalendarYear_SetCover(Data.Albums.CalendarYearQueryAlbum target, Data.PictureFile cover):base(null){args=new System.Collections.Generic.List<object>(){target.ObjID, cover.ObjID};}}
}
