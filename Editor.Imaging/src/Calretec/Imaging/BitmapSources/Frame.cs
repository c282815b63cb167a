/*
 * Holds a catalog entry whose artwork is four side images under the application's Design folder,
 * along with a lazily loaded thumbnail and lazily decoded side bitmaps. Create expands a path
 * pattern into the four side paths, and EnsureLoaded decodes them into float bitmaps on demand.
 * The favorite flag switches the reported category to the favorites label and raises change
 * notifications. GetLevelFromImageSize counts how many halvings below a 2048-pixel diagonal a
 * target image sits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using Calretec.Core;
using Calretec.Controls.Properties;

namespace Calretec.Imaging.BitmapSources
{
    public class Frame : INotifyPropertyChanged
    {
        /// <summary>
        /// Null until EnsureLoaded succeeds, and reset to null if loading fails.
        /// </summary>
        private List<MemoryBitmap> m_SidesData;
        private List<string> m_SidePaths = new List<string>();
        /// <summary>
        /// Set while EnsureLoaded is decoding, so that a second load starting before the first
        /// finishes can be detected.
        /// </summary>
        private bool _loading;

        public Frame()
        { }

        public string Name { get; set; }
        public bool Colorizable { get; set; }
        public Color DefaultColor { get; set; }
        public string Id { get; set; }
        public string Text { get; set; }
        public int OpaqueWidth { get; set; }
        public string Preview { get; set; }
        public string OriginalCategory { get; set; }
        public bool CanRotate { get; set; }
        public bool Clipped { get; set; }
        public bool IsFeatured { get; set; }
        public bool IsPlus { get; set; }
        public bool IsPro { get; set; }

        public bool IsPlusOrPro
        {
            get { return IsPro || IsPlus; }
        }

        /// <summary>
        /// A path containing %d becomes four paths with 1 to 4 substituted, e.g. side%d.png gives
        /// side1.png through side4.png. Any other non-empty path is repeated four times, and a null
        /// or empty path leaves SidePaths empty.
        /// </summary>
        public static Frame Create(string id, string path, int opaqueWidth, string preview)
        {
            var frame = new Frame();
            frame.Id = id;
            if ((path != null) && (path.Length > 0))
            {
                if (path.Contains("%d"))
                {
                    for (int i = 1; i <= 4; i++)
                    {
                        frame.SidePaths.Add(path.Replace("%d", i.ToString()));
                    }
                }
                else
                {
                    for (int j = 1; j <= 4; j++)
                    {
                        frame.SidePaths.Add(path);
                    }
                }
            }
            frame.OpaqueWidth = opaqueWidth;
            frame.Preview = preview;
            return frame;
        }

        public List<string> SidePaths
        {
            get { return m_SidePaths; }
        }

        [JsonIgnore]
        public List<MemoryBitmap> SideBitmaps
        {
            get { return m_SidesData; }
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// Default thumbnail shared by all frames without a Preview; it is built once from a pack
        /// resource in the assembly that defines TexturedBitmap and then frozen.
        /// </summary>
        private static BitmapSource sm_defThumb;
        private BitmapSource _thumbnail;

        [JsonIgnore]
        public BitmapSource Thumbnail
        {
            get
            {
                if (_thumbnail == null)
                {
                    // The default is returned without being stored in _thumbnail, so a Preview set
                    // later is still picked up.
                    if (Preview == null)
                    {
                        if (sm_defThumb == null)
                        {
                            sm_defThumb = new CachedBitmap(
                                BitmapDecoder.Create(
                                    UriHelper.MakePackUri(@"image2.jpg", typeof(TexturedBitmap).Assembly),
                                    BitmapCreateOptions.None,
                                    BitmapCacheOption.Default).Frames[0],
                                BitmapCreateOptions.None,
                                BitmapCacheOption.OnLoad);
                            sm_defThumb.Freeze();
                        }
                        return sm_defThumb;
                    }
                    else
                    {
                        // Loads the preview from the Design folder at size 150. A failed load
                        // falls back to a 1×1 Pbgra32 bitmap, so this branch does not return null.
                        _thumbnail = ThumbnailHelper.LoadThumbnail(
                            Path.Combine(Path.Combine(AppUtil.AppDirectory, "Design"), Preview), 150, BitmapCreateOptions.PreservePixelFormat, false);
                        if (_thumbnail == null)
                            _thumbnail = new WriteableBitmap(1, 1, 96, 96, PixelFormats.Pbgra32, null);
                        _thumbnail.Freeze();
                    }
                }
                return _thumbnail;
            }
        }

        private bool _isFavorite;

        public bool IsFavorite
        {
            get { return _isFavorite; }
            set
            {
                if (_isFavorite != value)
                {
                    _isFavorite = value;
                    // Category is derived from IsFavorite, so both notifications are raised.
                    RaisePropertyChanged("IsFavorite");
                    RaisePropertyChanged("Category");
                }
            }
        }

        public int HierarchicalIndex
        {
            get
            {
                // 0 for frames without an original category and 1 otherwise.
                return string.IsNullOrEmpty(OriginalCategory) ? 0 : 1;
            }
        }

        public int Priority { get; set; }

        public string Category
        {
            get
            {
                return IsFavorite ? StringTable.Lister_Favorites : OriginalCategory;
            }
        }

        public string DisplayCategory
        {
            get
            {
                return IsFavorite ? StringTable.Lister_Favorites : _displayCategory;
            }
            set
            {
                _displayCategory = value;
            }
        }

        private string _displayCategory;

        /// <summary>
        /// Does nothing once the sides are loaded. SidePaths must hold four entries because it is
        /// indexed 0 to 3. Null entries are skipped, so the list can end up shorter than four.
        /// </summary>
        public void EnsureLoaded()
        {
            if (m_SidesData == null)
            {
                // A call arriving while a load is in progress shows an error message instead of
                // loading again, and SideBitmaps stays null.
                if (!_loading)
                {
                    _loading = true;
                    try
                    {
                    m_SidesData = new List<MemoryBitmap>(4);
                    string designDirectory = Path.Combine(AppUtil.AppDirectory, "Design");
                    for (int i = 0; i < 4; i++)
                    {
                        if (SidePaths[i] != null)
                        {
                            using (var fs = File.OpenRead(Path.Combine(designDirectory, SidePaths[i])))
                            {
                                // Each side is decoded from its stream and converted to 128-bit
                                // float RGBA before being wrapped.
                                m_SidesData.Add(
                                    new MemoryBitmap(
                                        new FormatConvertedBitmap(
                                            BitmapDecoder.Create(fs, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None).Frames[0],
                                            PixelFormats.Rgba128Float, null, 0),
                                        16));
                            }
                        }
                    }
                    }
                    catch
                    {
                        // Clearing the partial list lets a later call retry from scratch, while
                        // the exception still reaches the caller.
                        m_SidesData = null;
                        throw;
                    }
                    finally
                    {
                        _loading = false;
                    }
                }
                else
                {
                    MessageBox.Show(StringTable.Multithreading_Error_C);
                }
            }
        }

        /// <summary>
        /// Counts how often diagonal/2048 can be doubled while staying below 1. For example,
        /// 400×300 gives a diagonal of 500 and a ratio of 0.244, so the count is 2, while 1000×800
        /// gives level 0. With outside true, OpaqueWidth is added on every side. The diagonal must
        /// be positive, since a zero ratio never reaches 0.5.
        /// </summary>
        public int GetLevelFromImageSize(int width, int height, bool outside)
        {
            double totalEdge = outside ? this.OpaqueWidth : 0;
            double widthToTest = width + 2 * totalEdge;
            double heightToTest = height + 2 * totalEdge;
            var trueRatio = Math.Sqrt(widthToTest * widthToTest + heightToTest * heightToTest) / 2048;
            int level = 0;
            for (double tratio = trueRatio; tratio * 2 < 1; tratio *= 2)
            {
                level++;
            }
            return level;
        }
    }
}
