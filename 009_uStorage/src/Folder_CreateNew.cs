using uStorage;
using uStorage.Command;
using uStorage.Data;
public class Folder_CreateNew:CommandWithReturnValue<Folder>{internal override void ExecuteCore(){
var a=Fabric.ConstructFolder(args[0] as string);returnValue=a;
}public Folder_CreateNew(string name):base(null){args=new System.Collections.Generic.List<object>(){name};}}
