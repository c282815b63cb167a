/*
 * Describes one texture entry: plain metadata properties (id, file paths, categories, tier flags,
 * blend mode, priority), plus image data read lazily from files under the application's pattern
 * directory. EnsureInitialized reads only the pixel size, once, and Width, Height and GetBitmap
 * call it before they use that size. GetBitmap decodes the file at a power-of-two downscale level
 * and keeps the result in a static pool of weak references shared by all textures. The pool object
 * is also the lock for initialization. Thumbnail and GenerateThumbnail produce small previews;
 * GenerateThumbnail does so by blending this texture over a high-resolution image through
 * TexturedBitmap.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Core;
using Newtonsoft.Json;
using System.Collections;
using Calretec.Controls.Properties;

namespace Calretec.Imaging.BitmapSources
{
    public class Texture : INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Filled lazily by Thumbnail and frozen there, so each texture reuses one preview.
        /// </summary>
        BitmapSource _Thumbnail;
        bool _IsFavorite = false;
        /// <summary>
        /// Placeholder shared by every texture and built on the first read of NoPreview.
        /// </summary>
        static BitmapSource _NoPreview = null;
        /// <summary>
        /// Stays null until EnsureInitialized has read the pixel size. A non-null value is the
        /// signal that _PixelWidth and _PixelHeight are valid.
        /// </summary>
        string _FullPath;
        int _PixelWidth;
        int _PixelHeight;
        /// <summary>
        /// Maps keys of the form "id|level|linear" to WeakReference entries that hold frozen
        /// MemoryBitmap instances. Because it is static, it is shared across all textures, and it
        /// also serves as the lock object.
        /// </summary>
        static Hashtable _ImagePool = new Hashtable();
        /// <summary>
        /// Count at which GetBitmap sweeps out dead entries and, if none can be removed, refuses to
        /// add more.
        /// </summary>
        static int _ImagePoolUpperLimit = 300;
        string _Id;
        string _Text;
        string _Preview;
        string _Path;
        string _OriginalCategory;
        string _DisplayCategory;
        TextureBlendMode _DefaultBlendMode;
        int _Priority;
        string _Name;
        bool _IsFeatured;
        bool _IsPlus;
        bool _IsPro;

        public string Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        public string Text
        {
            get { return _Text; }
            set { _Text = value; }
        }

        public string Preview
        {
            get { return _Preview; }
            set { _Preview = value; }
        }

        public string Path
        {
            get { return _Path; }
            set { _Path = value; }
        }

        public string OriginalCategory
        {
            get { return _OriginalCategory; }
            set { _OriginalCategory = value; }
        }

        public TextureBlendMode DefaultBlendMode
        {
            get { return _DefaultBlendMode; }
            set { _DefaultBlendMode = value; }
        }

        public int Priority
        {
            get { return _Priority; }
            set { _Priority = value; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }


        public static BitmapSource NoPreview
        {
            get
            {
                if (_NoPreview == null)
                {
                    // Loaded from an embedded pack resource, decoded fully on load and frozen, so
                    // the single instance can be handed to any caller.
                    _NoPreview = new CachedBitmap(
                        BitmapDecoder.Create(
                        UriHelper.MakePackUri(@"Imaging/BitmapSources/TextureThumbnails/No Preview.jpg",
                        typeof(TexturedBitmap).Assembly),
                        BitmapCreateOptions.None,
                        BitmapCacheOption.Default).Frames[0],
                        BitmapCreateOptions.None,
                        BitmapCacheOption.OnLoad);
                    _NoPreview.Freeze();
                }
                return _NoPreview;
            }
        }

        /// <summary>
        /// Without a high-resolution file beside the texture, returns the ordinary 150-pixel
        /// thumbnail of the texture file. Otherwise it decodes that file, picks the texture level
        /// whose size best fits it, blends the texture over it and returns a frozen Bgr24 copy.
        /// </summary>
        public BitmapSource GenerateThumbnail()
        {
            int width;
            int height;
            double downScaleRatio;
            int level;
            string full_path = System.IO.Path.Combine(System.IO.Path.Combine(AppUtil.AppDirectory, Pattern.PatternDirName), Path);
            // The high-resolution file is looked up in the same folder as the texture file, under
            // the name Pattern.HiResTextureFileName.
            string hires_path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(full_path), Pattern.HiResTextureFileName);
            if (!File.Exists(hires_path))
            {
                return ThumbnailHelper.LoadThumbnail(full_path, 150, BitmapCreateOptions.None, false);
            }

            level = 0;
            var srcBmp = new IppMemoryBitmap(new IppFormatConvertedBitmap(new BitmapImage(new Uri(hires_path)), PixelFormats.Rgba128Float));
            width = Width;
            height = Height;
            var srcWidth = srcBmp.PixelWidth;
            var srcHeight = srcBmp.PixelHeight;
            // When both images are non-square and their orientations differ, width and height are
            // swapped so the ratio below compares matching sides. TexturedBitmap applies the same
            // rule when it rotates the texture.
            if (width != height && srcWidth != srcHeight && (srcWidth > srcHeight) != (width > height))
            {
                var tmp = width;
                width = height;
                height = tmp;
            }
            // Counts how many times the texture can be halved while still covering the source.
            // Example: a 500x500 source over a 2000x2000 texture starts at 0.25, doubles to 0.5
            // and then 1.0, and stops at level 2, where the texture is 500x500. The zero check
            // stops a ratio of 0, which doubling never changes, from looping forever.
            for (downScaleRatio = Math.Max(srcWidth / (double)width, srcHeight / (double)height); !downScaleRatio.IsZero() && downScaleRatio * 2.0 <= 1.000001; downScaleRatio *= 2.0)
            {
                level++;
            }

            // The high-res image is the source; fill is true, with zero offsets and full
            // intensity, so the texture is stretched over the whole image.
            var bmp = new TexturedBitmap(srcBmp, this, DefaultBlendMode, false, 1.0, true, 0, 0, level);
            var tex = System.Windows.Media.ColorMatrix.Identity;

            var format = PixelFormats.Bgr24;
            // Converted to Bgr24 and frozen so the thumbnail can be shared across threads.
            var mbmp = new MemoryBitmap(new IppFormatConvertedBitmap(bmp, format), 16);
            mbmp.Freeze();
            return mbmp;

        }
        [JsonIgnore]
        public BitmapSource Thumbnail
        {
            get
            {
                if (_Thumbnail == null)
                {
                    // Preference order: the Preview image if set, else a 150-pixel thumbnail of
                    // the texture file if Path is set, else the shared NoPreview placeholder.
                    _Thumbnail = this.Preview == null ? (this.Path != null ? ThumbnailHelper.LoadThumbnail(System.IO.Path.Combine(System.IO.Path.Combine(AppUtil.AppDirectory, Pattern.PatternDirName), Path), 150, BitmapCreateOptions.None, false) : NoPreview) : new BitmapImage(new Uri(System.IO.Path.Combine(System.IO.Path.Combine(AppUtil.AppDirectory, Pattern.PatternDirName), Preview)));
                    // A failed load falls back to a blank 1x1 bitmap, so the getter never returns
                    // null and the load is not retried.
                    if (_Thumbnail == null)
                        _Thumbnail = new WriteableBitmap(1, 1, 96, 96, PixelFormats.Pbgra32, null);
                    _Thumbnail.Freeze();
                }
                return _Thumbnail;
            }
        }

        public bool IsFavorite
        {
            get { return _IsFavorite; }
            set
            {
                // Setting the same value raises nothing. Category depends on this flag, so its
                // change is announced as well.
                if (_IsFavorite == value)
                    return;
                _IsFavorite = value;
                RaisePropertyChanged(nameof(IsFavorite));
                RaisePropertyChanged(nameof(Category));
            }
        }
        public int HierarchicalIndex
        {
            get
            {
                // 0 for uncategorized textures, 1 for those with an OriginalCategory.
                return string.IsNullOrEmpty(OriginalCategory) ? 0 : 1;
            }
        }

        public string Category
        {
            // Favorites are grouped under the localized favorites label instead of their own
            // category; clearing the flag restores OriginalCategory.
            get { return IsFavorite ? StringTable.Lister_Favorites : OriginalCategory; }
        }



        public string DisplayCategory
        {
            // The setter stores the value even while the texture is a favorite; it stays hidden
            // until IsFavorite is cleared.
            get { return IsFavorite ? StringTable.Lister_Favorites : _DisplayCategory; }
            set
            {
                _DisplayCategory = value;
            }
        }

        public bool IsFeatured
        {
            get
            {
                return _IsFeatured;
            }

            set
            {
                _IsFeatured = value;
            }
        }

        public bool IsPlus
        {
            get
            {
                return _IsPlus;
            }

            set
            {
                _IsPlus = value;
            }
        }

        public bool IsPro
        {
            get
            {
                return _IsPro;
            }

            set
            {
                _IsPro = value;
            }
        }

        public bool IsPlusOrPro
        {
            get
            {
                return IsPro || IsPlus;
            }
        }
        public int Width
        {
            get
            {
                // The first access opens the file to read its header, so it can throw if the file
                // is missing.
                EnsureInitialized();
                return _PixelWidth;
            }
        }

        public int Height
        {
            get
            {
                EnsureInitialized();
                return _PixelHeight;
            }
        }

        /// <summary>
        /// Double-checked initialization. The unlocked test skips the lock once the size is known.
        /// The second test inside the lock stops two threads that both saw null from reading the
        /// file twice. The lock is the static pool, so initialization is serialized across all
        /// textures.
        /// </summary>
        public void EnsureInitialized()
        {
            if (_FullPath != null)
                return;

            lock (_ImagePool)
            {
                if (_FullPath != null)
                    return;

                // Must be set only after the size is read; any thread that sees _FullPath non-null
                // skips the lock. The file is opened with FileShare.ReadWrite so another process
                // holding it open does not block the read.
                var fullPath = System.IO.Path.Combine(System.IO.Path.Combine(AppUtil.AppDirectory, Pattern.PatternDirName), Path);

                using (var image = File.Open(fullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // DelayCreation with no caching lets the decoder read just enough of the file
                    // to report the first frame's size, without decoding pixels.
                    var decoder = BitmapDecoder.Create(
                        image,
                        BitmapCreateOptions.DelayCreation,
                        BitmapCacheOption.None);
                    _PixelWidth = decoder.Frames[0].PixelWidth;
                    _PixelHeight = decoder.Frames[0].PixelHeight;
                }
                _FullPath = fullPath;
            }
        }

        /// <summary>
        /// Halves each side once per level and rounds. A 1000x600 texture gives 500x300 at level 1
        /// and 250x150 at level 2. It reads the size fields directly, so EnsureInitialized must
        /// have run first.
        /// </summary>
        public Size GetMaxSizeByLevel(int level)
        {
            var downRatio = Math.Pow(0.5, level);
            return new Size(
                (int)Math.Round(_PixelWidth * downRatio),
                (int)Math.Round(_PixelHeight * downRatio));
        }

        public MemoryBitmap GetBitmap(int level, bool linear)
        {
            EnsureInitialized();

            MemoryBitmap image = null;
            // For example, id "abc" at level 2, non-linear, gives "abc|2|0"; each combination is
            // cached separately.
            string key = $"{Id}|{level}|{(linear ? 1 : 0)}";
            var downRatio = Math.Pow(0.5, level);
            var maxSize = GetMaxSizeByLevel(level);
            // The scaled length of the longer side; a square texture uses the height.
            var decodeMax = (int)(Width > Height ? maxSize.Width : maxSize.Height);

            lock (_ImagePool)
            {
                // A hit needs both the entry and its target to still be alive. A collected target
                // counts as a miss; the bitmap is decoded again and overwrites the stale entry.
                var r = _ImagePool[key] as WeakReference;
                if (r != null)
                {
                    image = r.Target as MemoryBitmap;
                }
                if (image == null)
                {
                    // Dead entries are swept only once the pool is full. If every entry still
                    // refers to a live bitmap, the request throws instead of growing the pool.
                    if (_ImagePool.Count == _ImagePoolUpperLimit)
                    {
                        var removes = new ArrayList();
                        foreach (DictionaryEntry i in _ImagePool)
                        {
                            var wr = i.Value as WeakReference;
                            if (wr != null && wr.Target == null)
                            {
                                removes.Add(i.Key);
                            }
                        }
                        foreach (var item in removes)
                        {
                            _ImagePool.Remove(item);
                        }
                    }
                    if (_ImagePool.Count == _ImagePoolUpperLimit)
                    {
                        throw new InvalidOperationException("Too many cache created.");
                    }
                    // Opened with FileShare.ReadWrite, as in EnsureInitialized. OnLoad caching
                    // decodes everything before EndInit returns, so the stream can close when the
                    // using block ends.
                    using (var image_file = File.Open(_FullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {

                        var bitmap = new BitmapImage();
                        bitmap.BeginInit();


                        // PreservePixelFormat keeps the file's own format. Both branches below
                        // then convert it to Prgba128Float: through the Ipp converter when linear
                        // is false, and through WPF's FormatConvertedBitmap when it is true.
                        bitmap.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                        bitmap.StreamSource = image_file;
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        // The decode limit goes on the longer side. decodeMax is derived from
                        // that same side, so for portrait textures it is the scaled height.
                        if (Width > Height)
                            bitmap.DecodePixelWidth = decodeMax;
                        else
                            bitmap.DecodePixelHeight = decodeMax;
                        bitmap.EndInit();
                        image = !linear
                            ? new MemoryBitmap(new IppFormatConvertedBitmap(bitmap, PixelFormats.Prgba128Float), new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight), 16, new Int32Size(16, 2), new Int32Size(1, 1))
                            : new MemoryBitmap(new FormatConvertedBitmap(bitmap, PixelFormats.Prgba128Float, null, 0), new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight), 16, new Int32Size(16, 2), new Int32Size(1, 1));
                    }
                    // Frozen before caching so the same instance can be returned to every caller,
                    // on any thread.
                    image.Freeze();
                    // A short weak reference: the pool keeps the bitmap only while some caller
                    // still holds it.
                    _ImagePool[key] = new WeakReference(image, false);
                }
            }
            return image;
        }
        #endregion
        #region Constructor

        public Texture()
        {
            // New textures default to Overlay blending unless a caller or deserialization sets
            // another mode.
            DefaultBlendMode = TextureBlendMode.Overlay;
        }

        #endregion


        #region PropertyNotifications
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null test and the call cannot cause a NullReferenceException.
            var ev = PropertyChanged;
            if (ev == null)
                return;

            ev(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

    }

    public class TextureCollection : System.Collections.Generic.List<Texture>
    {
    }
}
