/*
 * Command adding a keyword, or an optional keyword list, to a picture and returning the executor's
 * doWrite flag.
 */
namespace uStorage.Command{
public class AddKeywordsToPictureFile:CommandWithReturnValue<bool>{internal override void ExecuteCore(){
// The list may be null and is passed through as given.
bool doWrite;executor.AddKeyword(GetPictureFile(args[0]), (string)args[1],out doWrite, (System.Collections.Generic.List<string>)args[2]);returnValue=doWrite;
}public AddKeywordsToPictureFile(Data.PictureFile target, string keyword, System.Collections.Generic.List<string> multiple=null):base(null){args=new System.Collections.Generic.List<object>(){target.ObjID,keyword,multiple};}}
}
