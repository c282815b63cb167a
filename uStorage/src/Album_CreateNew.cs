/*
 * Command that builds a new album through Fabric.ConstructAlbum, names it with the stored name and
 * returns it.
 */
using uStorage;
using uStorage.Command;
using uStorage.Data;
public class Album_CreateNew:CommandWithReturnValue<Album>{internal override void ExecuteCore(){
returnValue=(uStorage.Data.Album)Fabric.ConstructAlbum().SetName(args[0] as string);
}public Album_CreateNew(string name):base(null){args=new System.Collections.Generic.List<object>(){name};}}
