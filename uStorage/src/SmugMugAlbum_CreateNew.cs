/*
 * Creates a SmugMug album named by the command's one argument, adds it to the web album set and
 * returns it.
 */
using uStorage;
using uStorage.Command;
using uStorage.Data;
public class SmugMugAlbum_CreateNew:CommandWithReturnValue<SmugMugAlbum>{internal override void ExecuteCore(){
var album=Fabric.ConstructSmugMugAlbum(args[0] as string);executor.WebAlbum_AddToSet(album);returnValue=album;
}public SmugMugAlbum_CreateNew(string name):base(null){args=new System.Collections.Generic.List<object>(){name};}}
