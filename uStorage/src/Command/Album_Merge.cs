/*
 * Command merging albums into a target album; the target and the sources are kept as IDs and
 * resolved again when run.
 */
using System.Collections.Generic;
namespace uStorage.Command{public class Album_Merge:BaseCommand{internal override void ExecuteCore(){
executor.MergeAlbums(GetAlbum(args[0]), ToAlbums(args[1] as System.Collections.Generic.List<int>));
}public Album_Merge(Data.Album target, System.Collections.Generic.List<Data.Album> sources):base(null){args=new System.Collections.Generic.List<object>(){target.ObjID,ToIDs(sources)};}}
}
