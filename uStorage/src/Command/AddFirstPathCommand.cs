namespace uStorage.Command{public class AddFirstPathCommand:CommandWithReturnValue<Data.FirstPath>{internal override void ExecuteCore(){
// The picture file is stored by its ID, not its ObjID, and resolved again when run.
var file=GetPictureFile(args[0]);returnValue=executor.Library.Index.EnsureFirstPath(file.GetFirstPath().Path);
}public AddFirstPathCommand(Data.PictureFile file):base(null){args=new System.Collections.Generic.List<object>(){file.ID};}}
}
