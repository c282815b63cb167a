/*
 * Exposes a video's metadata as a read-only GraphicProcessor.MetaData_VideoItem value.
 */
namespace uCoreServices.Interfaces
{
    public interface IVideoFile
    {
        GraphicProcessor.MetaData_VideoItem MetaDataArrayVideo { get; }

    }
}
