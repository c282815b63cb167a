using System.Collections.Generic;
namespace uStorage.Command{public class Album_Merge:BaseCommand{internal override void ExecuteCore(){
// Sources travel as a list of ids, not album objects, so the command holds only ids until it runs
// and resolves them then.
executor.yv(GetAlbum(args[0]), ToAlbums(args[1] as System.Collections.Generic.List<int>));
}public Album_Merge(Data.Album target, System.Collections.Generic.List<Data.Album> sources):base(null){args=new System.Collections.Generic.List<object>(){target.ObjID,ToIDs(sources)};}}
/// <summary>
/// Returns the new clone produced from the album resolved by id; the source album is left in place.
/// </summary>
public class Album_Duplicate:CommandWithReturnValue<Data.Album>{internal override void ExecuteCore(){
returnValue=executor.Clone_Album(GetAlbum(args[0]));
}public Album_Duplicate(Data.Album album):base(null){args=new System.Collections.Generic.List<object>(){album.ObjID};}}
/// <summary>
/// The stored order is folder id first, album id second, but the call passes the album first, so
/// keep the indexes paired when editing.
/// </summary>
public class AlbumBase_MoveToFolder:BaseCommand{internal override void ExecuteCore(){
executor.ys.lq(GetAlbumBase(args[1]), GetFolder(args[0]));
}public AlbumBase_MoveToFolder(Data.Folder folder, Data.Albums.AlbumBase album):base(null){args=new System.Collections.Generic.List<object>(){folder.ObjID,album.ObjID};}}
/// <summary>
/// Creates the album inside the folder through the same member used for moving, here with a name in
/// place of an album.
/// </summary>
public class Album_CreateNewInFolder:CommandWithReturnValue<Data.Album>{internal override void ExecuteCore(){
returnValue=executor.ys.lq((string)args[1], GetFolder(args[0]));
}public Album_CreateNewInFolder(Data.Folder target, string newAlbumName):base(null){args=new System.Collections.Generic.List<object>(){target.ObjID,newAlbumName};}}
}
namespace uStorage{public class CalendarYear_SetCover:Command.BaseCommand{internal override void ExecuteCore(){
// Ids that don't resolve to a calendar-year album are ignored, so the command quietly does nothing
// for them.
var a=executor.Obj((int)args[0]);if (a is Data.Albums.CalendarYearQueryAlbum) {
(a as Data.Albums.CalendarYearQueryAlbum).CoverFileId=GetPictureFile(args[1]).ObjID;(a as Data.Albums.CalendarYearQueryAlbum).UserCover=true;(a as Data.Albums.CalendarYearQueryAlbum).UpdateCoverBitmap=true;executor.Thumbnails_CalendarGet(a as Data.Albums.CalendarYearQueryAlbum);
}
}public CalendarYear_SetCover(Data.Albums.CalendarYearQueryAlbum target, Data.PictureFile cover):base(null){args=new System.Collections.Generic.List<object>(){target.ObjID, cover.ObjID};}}
}
namespace uStorage.Command{public class AddFirstPathCommand:CommandWithReturnValue<Data.FirstPath>{internal override void ExecuteCore(){
// The picture file is stored by its sh value, not its ObjID, and resolved again when run.
var a=GetPictureFile(args[0]);returnValue=executor.Library.Index.ji(a.GetFirstPath().Path);
}public AddFirstPathCommand(Data.PictureFile file):base(null){args=new System.Collections.Generic.List<object>(){file.ID};}}
public class AddMemoryCardFileCommand:Command.BaseCommand{internal override void ExecuteCore(){
// RemovableFiles is a HashSet, so adding a file equal to one already present leaves the set
// unchanged.
var a=(Data.RemovableFile)args[0];executor.Library.Index.RemovableFiles.Add(a);
}public AddMemoryCardFileCommand(Data.RemovableFile file):base(null){args=new System.Collections.Generic.List<object>(){file};}}
/// <summary>
/// The out flag from AddKeyword becomes the return value; multiple may be null when only one
/// keyword is given.
/// </summary>
public class AddKeywordsToPictureFile:CommandWithReturnValue<bool>{internal override void ExecuteCore(){
bool a;executor.AddKeyword(GetPictureFile(args[0]), (string)args[1],out a, (System.Collections.Generic.List<string>)args[2]);returnValue=a;
}public AddKeywordsToPictureFile(Data.PictureFile target, string keyword, System.Collections.Generic.List<string> multiple=null):base(null){args=new System.Collections.Generic.List<object>(){target.ObjID,keyword,multiple};}}
}
