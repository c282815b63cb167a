using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;
using uStorage;
using uStorage.Command;
using uStorage.Data;
public class Album_CreateNew:CommandWithReturnValue<Album>{internal override void ExecuteCore(){
var a=(uStorage.Data.Album)Fabric.ConstructAlbum().SetName(args[0] as string);returnValue=a;
}public Album_CreateNew(string name):base(null){args=new System.Collections.Generic.List<object>(){name};}}
public class Event_CreateNew:CommandWithReturnValue<Event>{internal override void ExecuteCore(){
var a=Fabric.ConstructEvent();a.SetNameInternal((string)args[0]);a.Tag=(string)args[1];returnValue=a;
}public Event_CreateNew(string name,string tag=null):base(null){args=new System.Collections.Generic.List<object>(){name,tag};}}
public class FlickrAlbum_CreateNew:CommandWithReturnValue<FlickrAlbum>{internal override void ExecuteCore(){
var a=Fabric.ConstructFlickrAlbum(args[0] as string);executor.WebAlbum_AddToSet(a);returnValue=a;
}public FlickrAlbum_CreateNew(string name):base(null){args=new System.Collections.Generic.List<object>(){name};}}
public class Folder_CreateNew:CommandWithReturnValue<Folder>{internal override void ExecuteCore(){
var a=Fabric.ConstructFolder(args[0] as string);returnValue=a;
}public Folder_CreateNew(string name):base(null){args=new System.Collections.Generic.List<object>(){name};}}
public class GoogleAlbum_CreateNew:CommandWithReturnValue<GoogleAlbum>{internal override void ExecuteCore(){
var a=Fabric.ConstructGoogleAlbum(args[0] as string);executor.WebAlbum_AddToSet(a);returnValue=a;
}public GoogleAlbum_CreateNew(string name):base(null){args=new System.Collections.Generic.List<object>(){name};}}
public class SmugMugAlbum_CreateNew:CommandWithReturnValue<SmugMugAlbum>{internal override void ExecuteCore(){
var a=Fabric.ConstructSmugMugAlbum(args[0] as string);executor.WebAlbum_AddToSet(a);returnValue=a;
}public SmugMugAlbum_CreateNew(string name):base(null){args=new System.Collections.Generic.List<object>(){name};}}
namespace System.Linq{
public static class EnumerableExtensionMethods{
public static System.Collections.Generic.IEnumerable<T> ForEach<T>(this System.Collections.Generic.IEnumerable<T> source, Action<T> action) {
if (action==null) { throw new ArgumentNullException(StringStore.il(-868611370)); }foreach (T x in source) { action(x); }return source;
}
}
}
namespace uCoreServices.BusinessLogic{public class FileImportResult{private MemoryStream nn=null;public MemoryStream MemoryStream {get{return nn;}set{nn=value;}}private GraphicProcessor.MetaData_GeneralItem no=null;public GraphicProcessor.MetaData_GeneralItem Metadata {get{return no;}set{no=value;}}private GraphicProcessor.MetaData_VideoItem np=null;public GraphicProcessor.MetaData_VideoItem VideoMetadata {get{return np;}set{np=value;}}private Dictionary<GraphicProcessor.MetaData_Face,byte[]>nq=null;public Dictionary<GraphicProcessor.MetaData_Face,byte[]>FaceChips {get{return nq;}set{nq=value;}}private int nr=0;public int ImportTime {get{return nr;}set{nr=value;}}}
}
