using System.ComponentModel;
using Calretec.Editor.Model.Drawing;
using Calretec.Editor.Model.Imaging;
using Calretec.Controls.Common.Drawing.Imaging;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PixelFormat = System.Windows.Media.PixelFormat;

namespace Calretec.Controls
{
    /// <summary>
    /// Представление карты.
    /// </summary>
    /// <remarks>Класс реализует механизм изменения параметров <see cref="_source"/> средствами <see cref="System.ComponentModel.INotifyPropertyChanged"/>.</remarks>
    public class VisualTile2 : INotifyPropertyChanged
    {
        /// <summary>
        /// No level is used here: position and size come straight from the column/row rectangle,
        /// with no scaling. ZIndex and Scale keep their default of 0.
        /// </summary>
        public VisualTile2(Tile2 tile, ITileSource2 tileSource)
        {
            var overlapped = tileSource.GetTileRect(tile.Column, tile.Row);
            Left = overlapped.X;
            Top = overlapped.Y;
            PixelWidth = overlapped.Width;
            PixelHeight = overlapped.Height;
        }
        /// <summary>
        /// Source is set after the geometry; no handler is attached yet, so the change event raised
        /// here reaches nobody.
        /// </summary>
        public VisualTile2(Tile2 tile, ITileSource2 tileSource, BitmapSource source)
            : this(tile, tileSource)
        {
            Source = source;
        }
        #region Properties

        /// <summary>
        /// Индекс маппинга.
        /// </summary>
        public int ZIndex { get; private set; }

        /// <summary>
        /// Смещение карты относительно левой границы:  0..1
        /// </summary>
        public double Left { get; private set; }

        /// <summary>
        /// Смещение карты относительно верхней границы: 0..1
        /// </summary>
        public double Top { get; private set; }

        public double Scale { get; private set; }


        public double PixelWidth { get; set; }
        public double PixelHeight { get; set; }


        /// <summary>
        /// Возвращает само видео представление карты.
        /// </summary>
        public BitmapSource Source
        {
            get { return _source; }
            internal set
            {
                _source = value;
                // Only Source is announced, since this type has no property derived from it.
                RaisePropertyChanged("Source");
            }

        }

        #endregion

        #region Fields
        private BitmapSource _source;
        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="VisualTile2.PropertyChanged"/> event.
        /// </summary>
        /// <param name="name">The name of the property that has changed.</param>
        protected void RaisePropertyChanged(string name)
        {
            // With no subscribers the raise is skipped.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion

    }
}
