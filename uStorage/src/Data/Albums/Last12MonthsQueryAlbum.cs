/*
 * Marks the last-12-months album: the constructor sets the type to Last12Months, and the class
 * adds no fields.
 */
using ProtoBuf;
using uCoreServices.Enumerations;
using uCoreServices.TreeView;

namespace uStorage.Data.Albums
{
    [ProtoContract(SkipConstructor = true)]
    public sealed class Last12MonthsQueryAlbum : QueryAlbum, ITreeNodeItemsCount
    {

        public Last12MonthsQueryAlbum()
        {
            Type = AlbumType.Last12Months;
        }
    }
}
