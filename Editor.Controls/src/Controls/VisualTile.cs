using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Controls
{
    /// <summary>
    /// Представление карты.
    /// </summary>
    /// <remarks>Класс реализует механизм изменения параметров <see cref="_source"/> средствами <see cref="System.ComponentModel.INotifyPropertyChanged"/>.</remarks>
    public class VisualTile : INotifyPropertyChanged
    {
        /// <summary>
        /// Multiplier for source-rectangle values; it only ever holds 1.0, so Left, Top and pixel
        /// sizes equal the rectangle from the tile source.
        /// </summary>
        static double _yDiv = 1.0;
        static VisualTile()
        {
            typeof (SystemParameters).GetProperty(
                "Dpi", BindingFlags.NonPublic | BindingFlags.Static);
            typeof (SystemParameters).GetProperty("PixelPerDip",
                                                    BindingFlags.NonPublic | BindingFlags.Static);

            _yDiv = 1.0;
        }
        public VisualTile(Tile tile, IMultiScaleTileSource tileSource)
        {
            ZIndex = tile.Level;

            ZIndex = tile.Level;
            var overlapped = tileSource.GetTileSourceRect(tile.Level, tile.Column, tile.Row, false);
            Left = overlapped.X * _yDiv;
            Top = overlapped.Y * _yDiv;
            PixelWidth = overlapped.Width * _yDiv;
            PixelHeight = overlapped.Height * _yDiv;
            // Inverse of the level scale: a ScaleAtLevel of 0.25 gives Scale 4, and a zero scale
            // gives positive infinity.
            Scale = 1.0 / tileSource.ScaleAtLevel(tile.Level);
        }
        /// <summary>
        /// Source is set after the geometry; no handler can be attached yet, so the change events
        /// raised here reach nobody.
        /// </summary>
        public VisualTile(Tile tile, IMultiScaleTileSource tileSource, BitmapSource source)
            : this(tile, tileSource)
        {
            Source = source;
        }
        #region Properties
        public int Num { get; set; }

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
        /// Builds a new brush on every read, so each binding refresh gets a brush over the current
        /// Source.
        /// </summary>
        public ImageBrush OpacityMask
        {
            get
            {
                return new ImageBrush(Source);
            }
        }

        /// <summary>
        /// Возвращает само видео представление карты.
        /// </summary>
        public BitmapSource Source
        {
            get { return _source; }
            internal set
            {
                _source = value;
                RaisePropertyChanged("Source");
                // OpacityMask is derived from Source, so bindings to it must be told to re-read as
                // well.
                RaisePropertyChanged("OpacityMask");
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
        /// Raises the <see cref="VisualTile.PropertyChanged"/> event.
        /// </summary>
        /// <param name="name">The name of the property that has changed.</param>
        protected void RaisePropertyChanged(string name)
        {
            // With no subscribers the raise does nothing.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion

    }
}
