/*
 * Command that makes a folder with the given name and returns it as its result.
 */
using uStorage;
using uStorage.Command;
using uStorage.Data;
public class Folder_CreateNew:CommandWithReturnValue<Folder>{internal override void ExecuteCore(){
returnValue=Fabric.ConstructFolder(args[0] as string);
}public Folder_CreateNew(string name):base(null){args=new System.Collections.Generic.List<object>(){name};}}
