
/*
 * Scene classification result: class id and score are saved, but ClassName is not.
 */
namespace uStorage.Data;

[ProtoBuf.ProtoContract]
public class SceneResult
{
    [ProtoBuf.ProtoMember(1)]
    public int ClassId;
    [ProtoBuf.ProtoMember(2)]
    public float Score;
    
    [ProtoBuf.ProtoIgnore]
    public string? ClassName;
    
    
}
