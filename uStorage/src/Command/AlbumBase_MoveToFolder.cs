/*
 * Command moving an album into a folder; both are kept as ObjIDs, folder first, album second.
 */
namespace uStorage.Command{
public class AlbumBase_MoveToFolder:BaseCommand{internal override void ExecuteCore(){
executor.linkManager.MoveToFolder(GetAlbumBase(args[1]), GetFolder(args[0]));
}public AlbumBase_MoveToFolder(Data.Folder folder, Data.Albums.AlbumBase album):base(null){args=new System.Collections.Generic.List<object>(){folder.ObjID,album.ObjID};}}
}
