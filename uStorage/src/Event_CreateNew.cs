using uStorage;
using uStorage.Command;
using uStorage.Data;
public class Event_CreateNew:CommandWithReturnValue<Event>{internal override void ExecuteCore(){
var a=Fabric.ConstructEvent();a.SetNameInternal((string)args[0]);a.Tag=(string)args[1];returnValue=a;
}public Event_CreateNew(string name,string tag=null):base(null){args=new System.Collections.Generic.List<object>(){name,tag};}}
