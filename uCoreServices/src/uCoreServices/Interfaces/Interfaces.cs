using System;

namespace uCoreServices.Interfaces
{
    /// <summary>Object that spans a range of dates (events, calendar albums, holidays).</summary>
    public interface ICalendarObject
    {
        DateTime DtStart { get; }
        DateTime DtEnd { get; }
    }

    /// <summary>Object dated by one creation time (pictures, faces).</summary>
    public interface ICalendarObject_2
    {
        DateTime CreationTime { get; }
    }

    /// <summary>Object that can be marked as a favourite.</summary>
    public interface IFavoritedObject { }

    /// <summary>Object that can be flagged.</summary>
    public interface ITaggedObject { }

    /// <summary>A picture of the library, with its metadata.</summary>
    public interface IPictureFile
    {
        GraphicProcessor.MetaData_GeneralItem MetaDataArray { get; }
    }

    /// <summary>A password-protected container of library objects.</summary>
    public interface ISafe { }

    /// <summary>Object that holds pictures (albums, events).</summary>
    public interface IPictureFileParent { }

    /// <summary>A face thumbnail that asks the user to confirm it.</summary>
    public interface IConfirmedObject { }

    /// <summary>A group of files found to be duplicates.</summary>
    public interface IDuplicateObject { }

    /// <summary>Changes found on a file and on its XMP sidecar since they were last read.</summary>
    public class FileChanges
    {
        public bool FileChanged;
        public bool SidecarChanged;
    }

    /// <summary>The change and creation times of a file.</summary>
    public class FileAttribs
    {
        public DateTime Changed;
        public DateTime Created;
    }
}

namespace uCoreServices.Interfaces
{
    /// <summary>The texts shown left and right under a thumbnail, and whether it is in the trash.</summary>
    public class LabelsDescriptor
    {
        public string Left;
        public string Right;
        public bool Trashed;
    }
}
