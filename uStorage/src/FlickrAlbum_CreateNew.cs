/*
 * Command that makes a Flickr album with the name, adds it to the web-album set and returns it.
 */
using uStorage;
using uStorage.Command;
using uStorage.Data;
public class FlickrAlbum_CreateNew:CommandWithReturnValue<FlickrAlbum>{internal override void ExecuteCore(){
var album=Fabric.ConstructFlickrAlbum(args[0] as string);executor.WebAlbum_AddToSet(album);returnValue=album;
}public FlickrAlbum_CreateNew(string name):base(null){args=new System.Collections.Generic.List<object>(){name};}}
