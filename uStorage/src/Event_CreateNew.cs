/*
 * Command that makes a named event with an optional tag and returns it.
 */
using uStorage;
using uStorage.Command;
using uStorage.Data;
public class Event_CreateNew:CommandWithReturnValue<Event>{internal override void ExecuteCore(){
// The tag stays null when the constructor got none.
var ev=Fabric.ConstructEvent();ev.SetNameInternal((string)args[0]);ev.Tag=(string)args[1];returnValue=ev;
}public Event_CreateNew(string name,string tag=null):base(null){args=new System.Collections.Generic.List<object>(){name,tag};}}
