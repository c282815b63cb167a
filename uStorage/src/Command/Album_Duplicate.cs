/*
 * Command returning a copy of an album, made by the executor from the album's stored ObjID.
 */
namespace uStorage.Command{
public class Album_Duplicate:CommandWithReturnValue<Data.Album>{internal override void ExecuteCore(){
returnValue=executor.Clone_Album(GetAlbum(args[0]));
}public Album_Duplicate(Data.Album album):base(null){args=new System.Collections.Generic.List<object>(){album.ObjID};}}
}
