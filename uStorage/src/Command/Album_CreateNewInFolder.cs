/*
 * Command creating a named album inside a folder through the link manager and returning it; the
 * folder is kept by ObjID.
 */
namespace uStorage.Command{
public class Album_CreateNewInFolder:CommandWithReturnValue<Data.Album>{internal override void ExecuteCore(){
returnValue=executor.linkManager.CreateAlbumInFolder((string)args[1], GetFolder(args[0]));
}public Album_CreateNewInFolder(Data.Folder target, string newAlbumName):base(null){args=new System.Collections.Generic.List<object>(){target.ObjID,newAlbumName};}}
}
