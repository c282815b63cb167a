using System.Windows;
using Calretec.Controls;

namespace Calretec.Engine.Views
{
    public partial class EngineView
    {
        /// <summary>
        /// Pan/zoom of the main artboard: the rendered image loads the tiles of the new visible
        /// rectangle (in image pixels), the before artboard follows, and listeners of ZoomFactor
        /// are told.
        /// </summary>
        void OnArtboardChanged(object sender, PanAndZoomChangedEventArgs e)
        {
            _renderedImage?.SetViewRect(new Rect(
                e.HorizontalOffset / e.Zoom, e.VerticalOffset / e.Zoom,
                e.ViewportWidth / e.Zoom, e.ViewportHeight / e.Zoom),
                e.Zoom, false);

            if (_before_artboard != null)
            {
                OnBeforeAfterArtboardChanged(sender, e);
            }

            RaisePropertyChanged(nameof(ZoomFactor));
        }
    }
}
