using System.Collections.Generic;
namespace uStorage.Command{public class Album_Merge:BaseCommand{internal override void __n97aceb03f8f51841993943cb(){
// Sources travel as a list of ids, not album objects, so the command holds only ids until it runs
// and resolves them then.
nw.yv(bdh(nt[0]), bdn(nt[1] as System.Collections.Generic.List<int>));
}public Album_Merge(Data.Album target, System.Collections.Generic.List<Data.Album> sources):base(null){nt=new System.Collections.Generic.List<object>(){target.ObjID,nx(sources)};}}
/// <summary>
/// Returns the new clone produced from the album resolved by id; the source album is left in place.
/// </summary>
public class Album_Duplicate:CommandWithReturnValue<Data.Album>{internal override void __n97aceb03f8f51841993943cb(){
returnValue=nw.Clone_Album(bdh(nt[0]));
}public Album_Duplicate(Data.Album album):base(null){nt=new System.Collections.Generic.List<object>(){album.ObjID};}}
/// <summary>
/// The stored order is folder id first, album id second, but the call passes the album first, so
/// keep the indexes paired when editing.
/// </summary>
public class AlbumBase_MoveToFolder:BaseCommand{internal override void __n97aceb03f8f51841993943cb(){
nw.ys.lq(bdj(nt[1]), bde(nt[0]));
}public AlbumBase_MoveToFolder(Data.Folder folder, Data.Albums.AlbumBase album):base(null){nt=new System.Collections.Generic.List<object>(){folder.ObjID,album.ObjID};}}
/// <summary>
/// Creates the album inside the folder through the same member used for moving, here with a name in
/// place of an album.
/// </summary>
public class Album_CreateNewInFolder:CommandWithReturnValue<Data.Album>{internal override void __n97aceb03f8f51841993943cb(){
returnValue=nw.ys.lq((string)nt[1], bde(nt[0]));
}public Album_CreateNewInFolder(Data.Folder target, string newAlbumName):base(null){nt=new System.Collections.Generic.List<object>(){target.ObjID,newAlbumName};}}
}
namespace uStorage{public class CalendarYear_SetCover:Command.BaseCommand{internal override void __n97aceb03f8f51841993943cb(){
// Ids that don't resolve to a calendar-year album are ignored, so the command quietly does nothing
// for them.
var a=nw.Obj((int)nt[0]);if (a is Data.Albums.CalendarYearQueryAlbum) {
(a as Data.Albums.CalendarYearQueryAlbum).sg=bdg(nt[1]).ObjID;(a as Data.Albums.CalendarYearQueryAlbum).UserCover=true;(a as Data.Albums.CalendarYearQueryAlbum).UpdateCoverBitmap=true;nw.Thumbnails_CalendarGet(a as Data.Albums.CalendarYearQueryAlbum);
}
}public CalendarYear_SetCover(Data.Albums.CalendarYearQueryAlbum target, Data.PictureFile cover):base(null){nt=new System.Collections.Generic.List<object>(){target.ObjID, cover.ObjID};}}
}
namespace uStorage.Command{public class AddFirstPathCommand:CommandWithReturnValue<Data.FirstPath>{internal override void __n97aceb03f8f51841993943cb(){
// The picture file is stored by its sh value, not its ObjID, and resolved again when run.
var a=bdg(nt[0]);returnValue=nw.Library.yp.ji(a.uf().Path);
}public AddFirstPathCommand(Data.PictureFile file):base(null){nt=new System.Collections.Generic.List<object>(){file.sh};}}
public class AddMemoryCardFileCommand:Command.BaseCommand{internal override void __n97aceb03f8f51841993943cb(){
// RemovableFiles is a HashSet, so adding a file equal to one already present leaves the set
// unchanged.
var a=(Data.RemovableFile)nt[0];nw.Library.yp.RemovableFiles.Add(a);
}public AddMemoryCardFileCommand(Data.RemovableFile file):base(null){nt=new System.Collections.Generic.List<object>(){file};}}
/// <summary>
/// The out flag from AddKeyword becomes the return value; multiple may be null when only one
/// keyword is given.
/// </summary>
public class AddKeywordsToPictureFile:CommandWithReturnValue<bool>{internal override void __n97aceb03f8f51841993943cb(){
bool a;nw.AddKeyword(bdg(nt[0]), (string)nt[1],out a, (System.Collections.Generic.List<string>)nt[2]);returnValue=a;
}public AddKeywordsToPictureFile(Data.PictureFile target, string keyword, System.Collections.Generic.List<string> multiple=null):base(null){nt=new System.Collections.Generic.List<object>(){target.ObjID,keyword,multiple};}}
}
