/*
 * Command that makes a Google album with the name, adds it to the web-album set and returns it.
 */
using uStorage;
using uStorage.Command;
using uStorage.Data;
public class GoogleAlbum_CreateNew:CommandWithReturnValue<GoogleAlbum>{internal override void ExecuteCore(){
var album=Fabric.ConstructGoogleAlbum(args[0] as string);executor.WebAlbum_AddToSet(album);returnValue=album;
}public GoogleAlbum_CreateNew(string name):base(null){args=new System.Collections.Generic.List<object>(){name};}}
