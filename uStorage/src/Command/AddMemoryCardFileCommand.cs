/*
 * Command appending the removable file object itself, not an ID, to the index's removable-file
 * list.
 */
namespace uStorage.Command{
public class AddMemoryCardFileCommand:Command.BaseCommand{internal override void ExecuteCore(){
var file=(Data.RemovableFile)args[0];executor.Library.Index.RemovableFiles.Add(file);
}public AddMemoryCardFileCommand(Data.RemovableFile file):base(null){args=new System.Collections.Generic.List<object>(){file};}}
}
