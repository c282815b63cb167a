/*
 * Defines the root of the persisted object tree. DbBase stores the id, the object date and the
 * thumbnail length. DbPhysical adds name, description and the protected and built-in flags, builds
 * the thumbnail path from ObjID and compares objects by name. Event is a picture parent with a
 * date range, and EventSet and EventSet_LastImport hold event groups. With SkipConstructor,
 * loading runs no constructors or field initializers, so a string that was never stored stays
 * null.
 */
using ProtoBuf;
using System;
using System.IO;
using uCoreServices;
using uCoreServices.Enumerations;
using uCoreServices.Interfaces;
using uCoreServices.TreeView;
using uStorage.Data.Albums;

namespace uStorage.Data;

[ProtoContract(SkipConstructor = true)]
[ProtoInclude(tag: 98, typeof(DbPhysical))]
[ProtoInclude(tag: 99, typeof(EventSet))]
[ProtoInclude(tag: 100, typeof(Face))]
[ProtoInclude(tag: 101, typeof(Location))]
[ProtoInclude(tag: 102, typeof(Person))]
[ProtoInclude(tag: 103, typeof(Safe))]
[ProtoInclude(tag: 104, typeof(SafeSet))]
[ProtoInclude(tag: 105, typeof(Trash))]
[ProtoInclude(tag: 106, typeof(FirstPath))]
[ProtoInclude(tag: 107, typeof(TrashObject))]
public partial class DbBase
{
    [ProtoMember(1)]
    internal int ID;

    [ProtoMember(2)]
    internal DateTime ObjectDate;

    /// <summary>
    ///     File length. Stores in memory.
    /// </summary>
    [ProtoMember(3)]
    public long ThumbnailLength;

    internal DbBase()
    { }

    /// <summary>
    /// Overridable, and used by ThumbnailUrl to name the thumbnail file.
    /// </summary>
    public virtual int ObjID => ID;
}

[ProtoContract(SkipConstructor = true)]
[ProtoInclude(tag: 200, typeof(PictureFile))]
[ProtoInclude(tag: 201, typeof(AlbumBase))]
[ProtoInclude(tag: 202, typeof(Folder))]
public abstract partial class DbPhysical : DbBase, IThumbObject, IComparable
{
    [ProtoMember(1)]
    internal string Description = string.Empty;

    [ProtoMember(2)]
    internal string name = string.Empty;

    [ProtoMember(3)]
    internal bool isProtected;

    [ProtoMember(4)]
    internal bool builtIn;

    public abstract SpecialEffect GetEffectType();

    public DbPhysical()
    { }

    /// <summary>
    /// Example: ObjID 42 gives "42.jpg" under the generic thumbnails path.
    /// </summary>
    public string ThumbnailUrl => Path.Combine(ThumbnailsEngine.PathGeneric, $"{ObjID}.jpg");

    public DbBase SetName(string nameObj)
    {
        name = nameObj;
        return this;
    }

    /// <summary>
    /// Throws ArgumentException for any argument that is not a DbPhysical, including null.
    /// Otherwise it orders by Name with culture-sensitive string.Compare, where a null name sorts
    /// first.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (!(obj is DbPhysical)) throw new ArgumentException("Компаратор получил не объекты типа DBPhysical");

        return string.Compare(Name, (obj as DbPhysical).Name);
    }

    internal string GetDescriptionProtected()
    {
        return Description;
    }

    public string GetDescription()
    {
        return GetDescriptionProtected();
    }

    public string Name { get => name; }

    internal void SetNameInternal(string newName)
    {
        name = newName;
    }

    public bool IsProtected { get => isProtected; }

    internal void SetProtected(bool val)
    {
        isProtected = val;
    }

    public bool BuiltIn { get => builtIn; }

    /// <summary>
    /// Defaults to ObjectDate. Calendar albums override it with their start date.
    /// </summary>
    public virtual DateTime SortDate => ObjectDate;

    public virtual string GetName()
    {
        return name;
    }
}

[ProtoContract(SkipConstructor = true)]
public sealed partial class Event : PictureFileParent, ICalendarObject
{
    [ProtoMember(1)]
    public DateTime CreationTime;
    [ProtoMember(2)]

    internal DateTime DateStart;
    [ProtoMember(3)]
    internal DateTime DateEnd;
    [ProtoMember(4)]

    public string Tag;

    internal Event()
    {
        // Set only when an event is created in code. A loaded event keeps its stored value.
        CreationTime = DateTime.Now;
    }

    public DateTime DtStart => DateStart;

    internal void SetDateStart(DateTime v)
    {
        DateStart = v;
    }

    public DateTime DtEnd => DateEnd;

    internal void SetDateEnd(DateTime v)
    {
        DateEnd = v;
    }

    public override SpecialEffect GetEffectType()
    {
        return SpecialEffect.Shine;
    }

    public override int GetCoverFileId()
    {
        return CoverFileId;
    }
}

[ProtoContract(SkipConstructor = true)]
[ProtoInclude(100, typeof(EventSet_LastImport))]
public class EventSet : DbBase, ITreeNodeItemsCount
{
    public EventSet()
    { }
}

[ProtoContract(SkipConstructor = true)]
public sealed class EventSet_LastImport : EventSet
{
    /// <summary>
    /// Changed only through SetLastUpdeteIncrease and stored as protobuf member 1.
    /// </summary>
    [ProtoMember(1)] private int lastUpdateIncrease;

    public EventSet_LastImport()
    { }

    public int LastUpdateIncrease => lastUpdateIncrease;

    internal void SetLastUpdeteIncrease(int v)
    {
        lastUpdateIncrease = v;
    }
}
