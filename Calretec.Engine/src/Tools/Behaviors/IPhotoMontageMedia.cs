/*
 * A photo montage media item that supplies a thumbnail bitmap.
 */
using Newtonsoft.Json;
using Calretec.Engine.ViewModels;
using System.Windows.Media.Imaging;

namespace Calretec.Engine.Tools.Behaviors
{
    public interface IPhotoMontageMedia
    {
        BitmapSource Thumbnail { get; }
    }
}
