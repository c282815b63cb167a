using System.Collections.Concurrent;
internal sealed class ThumbEntry{public uCoreServices.Interfaces.IThumbObject Item;public int Order=0;public ThumbEntry(uCoreServices.Interfaces.IThumbObject item,string text){Item=item;Text=text;}public n State;public string Text;public ThumbEntry(uCoreServices.Interfaces.IThumbObject item,n state,string text){Item=item;State=state;Text=text;}}
