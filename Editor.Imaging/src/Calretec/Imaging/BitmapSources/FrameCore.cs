/*
 * Serves the side images of one frame design at power-of-two reduced sizes. The constructor
 * resolves each side path under the Design folder and reads image dimensions: the long edge comes
 * from the first side's width, and the min and max thickness from all sides' heights.
 * GetSideByIndex wraps the side index and decodes the file at the width needed for the level. It
 * then converts the image to premultiplied float RGBA, through an sRGB-to-ProPhoto conversion
 * unless IgnoreColorProfile is set. Results are cached weakly in a static table shared by all
 * instances, keyed by id, side and level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Core;
using Calretec.Imaging;
using Calretec.Imaging.Helpers;

namespace Calretec.Imaging.BitmapSources
{
    public class FrameCore
    {
        private string[] m_SidesPath;
        private string m_FrameId;

        private int m_OpaqueWidth;
        private int m_level;

        private int m_minWidth;
        private int m_maxWidth;
        private int m_longEdge;

        /// <summary>
        /// Static, so it affects every instance, and only bitmaps decoded after the change; cached
        /// ones keep their earlier conversion.
        /// </summary>
        private static bool m_ignoreColorProfile;
        /// <summary>
        /// Shared by all instances. Values are WeakReferences, so an entry lives only while some
        /// caller holds the bitmap.
        /// </summary>
        private static Hashtable m_imageCache = new Hashtable();
        private static int m_maxCache = 300;
        private static object m_lockObject = new object();

        /// <summary>
        /// Source profile for the color conversion, built once from the sRGB color context's
        /// profile bytes.
        /// </summary>
        private static System.Colorimetry.ICCProfile m_tracker = new System.Colorimetry.ICCProfile(ColorContextHelper.sRgbColorContext.GetProfileBytes());

        public static bool IgnoreColorProfile
        {
            get { return m_ignoreColorProfile; }
            set { m_ignoreColorProfile = value; }
        }

        /// <summary>
        /// Empty path entries stay null and are served as placeholders later; only the first
        /// frame's dimensions are read for each side.
        /// </summary>
        private FrameCore(string id, string[] paths, int opaqueWidth, int level)
        {
            m_FrameId = id;
            m_SidesPath = new string[paths.Length];

            for (int i = 0; i < m_SidesPath.Length; i++)
            {
                if (!string.IsNullOrEmpty(paths[i]))
                {
                    m_SidesPath[i] = Path.Combine(Path.Combine(AppUtil.AppDirectory, "Design"), paths[i]);

                    var decoder = BitmapDecoder.Create(
                        new Uri(GetPathByIndex(i), UriKind.Absolute),
                        BitmapCreateOptions.DelayCreation,
                        BitmapCacheOption.None);

                    // The first non-empty side seeds all three values, and later sides only widen
                    // the height range. Width is treated as the long edge and height as the
                    // thickness.
                    if (m_longEdge == 0)
                    {
                        m_minWidth = m_maxWidth = decoder.Frames[0].PixelHeight;
                        m_longEdge = decoder.Frames[0].PixelWidth;
                    }
                    else
                    {
                        m_minWidth = Math.Min(decoder.Frames[0].PixelHeight, m_minWidth);
                        m_maxWidth = Math.Max(decoder.Frames[0].PixelHeight, m_maxWidth);
                    }
                }
            }

            m_level = level;
            m_OpaqueWidth = opaqueWidth;
        }

        /// <summary>
        /// The level count is log2 of the larger level-0 dimension rounded up, e.g. a 2000-pixel
        /// long edge gives levels 0 to 10. Each of the four sides is decoded at every level, but
        /// the results are held only through weak references.
        /// </summary>
        public void LoadAll(int maxLevel = 0)
        {
            var minsz = GetMinSizeByLevel(0);
            var longEdge = (int)Math.Ceiling(Math.Log(Math.Max(minsz.Width, minsz.Height), 2));
            for (int i = 0; i < 4; i++)
            {
                for (int level = 0; level < longEdge; level++)
                {
                    GetSideByIndex(i, level);
                }
            }
        }

        public void LoadLevel(int level)
        {
            for (int i = 0; i < 4; i++)
            {
                GetSideByIndex(i, level);
            }
        }

        public int LongEdge
        {
            get
            {
                return m_longEdge;
            }
        }

        public int MinWidth
        {
            get { return m_minWidth; }
        }

        public int MaxWidth
        {
            get { return m_maxWidth; }
        }

        public static FrameCore Create(string id, string[] path, int opaqueWidth, int level)
        {
            return new FrameCore(id, path, opaqueWidth, level);
        }

        public int SideCount
        {
            get { return m_SidesPath.Length; }
        }

        /// <summary>
        /// Wraps the index into range, e.g. with four sides -1 maps to 3 and 5 maps to 1; with a
        /// single side, the first path is always returned.
        /// </summary>
        public string GetPathByIndex(int index)
        {
            int sideCount = this.SideCount;

            if (sideCount == 1)
            {
                return m_SidesPath[0];
            }

            while (index < 0)
            {
                index += sideCount;
            }

            while (index >= sideCount)
            {
                index -= sideCount;
            }

            return m_SidesPath[index];
        }

        /// <summary>
        /// Scales by 0.5 per level and rounds, with a floor of 1. For example, a long edge of 2000
        /// and a min width of 150 at level 2 give 500 by 38, since 37.5 rounds to even.
        /// </summary>
        public Size GetMinSizeByLevel(int level)
        {
            var rate = Math.Pow(0.5, level);
            return new Size((int)Math.Max(1, Math.Round(LongEdge * rate)), (int)Math.Max(1, Math.Round(MinWidth * rate)));
        }

        public Size GetMaxSizeByLevel(int level)
        {
            var rate = Math.Pow(0.5, level);
            return new Size((int)Math.Max(1, Math.Round(LongEdge * rate)), (int)Math.Max(1, Math.Round(MaxWidth * rate)));
        }

        /// <summary>
        /// Matches by prefix, so it also removes entries of any other id that starts with this id
        /// followed by an underscore.
        /// </summary>
        public void Clean()
        {
            lock (m_imageCache)
            {
                var arrayList = new ArrayList();
                foreach (DictionaryEntry entry in m_imageCache)
                {
                    if (((string)entry.Key).StartsWith(m_FrameId + "_"))
                    {
                        arrayList.Add(entry.Key);
                    }
                }
                foreach (object obj in arrayList)
                {
                    m_imageCache.Remove(obj);
                }
            }
        }

        /// <summary>
        /// Index wrapping matches GetPathByIndex, so equivalent indexes share one cache key.
        /// </summary>
        public MemoryBitmap GetSideByIndex(int index, int level)
        {
            int sideCount = this.SideCount;
            if (sideCount == 1)
            {
                index = 0;
            }

            while (index < 0)
            {
                index += sideCount;
            }

            while (index >= sideCount)
            {
                index -= sideCount;
            }
            MemoryBitmap memoryBitmapInMemory = null;
            var key = string.Format("{0}_{1}_{2}", m_FrameId, index, level);
            // The decode width is the level's long edge, e.g. 1000 for a 2000-pixel side at level
            // 1; WPF scales the height proportionally when only the width is set.
            var maxNeed = (int)GetMaxSizeByLevel(level).Width;
            // The whole lookup and decode runs under the lock, so concurrent callers wait and a
            // second request for the same key reuses the first result.
            lock (m_imageCache)
            {
                var weakRef = m_imageCache[key] as WeakReference;
                if (weakRef != null)
                {
                    memoryBitmapInMemory = weakRef.Target as MemoryBitmap;
                }
                if (memoryBitmapInMemory == null)
                {
                    // Dead weak entries are pruned only at exactly 300 entries; if none can be
                    // pruned, the call throws rather than letting the cache grow past the cap.
                    if (m_imageCache.Count == m_maxCache)
                    {
                        var removeArray = new ArrayList();
                        foreach (DictionaryEntry entry in m_imageCache)
                        {
                            var weak = entry.Value as WeakReference;
                            if (weak != null && weak.Target == null)
                            {
                                removeArray.Add(entry.Key);
                            }
                        }
                        foreach (object key1 in removeArray)
                        {
                            m_imageCache.Remove(key1);
                        }
                    }
                    if (m_imageCache.Count == m_maxCache)
                    {
                        throw new InvalidOperationException("Image cache is full of items with strong references");
                    }

                    var decodedPath = GetPathByIndex(index);

                    if (!string.IsNullOrEmpty(decodedPath))
                    {
                        var site = new BitmapImage();
                        site.BeginInit();
                        site.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                        site.UriSource = new Uri(decodedPath, UriKind.Absolute);
                        site.DecodePixelWidth = maxNeed;
                        site.EndInit();

                        // Without profile handling only the pixel format is converted; otherwise
                        // colors are mapped from the sRGB profile into ProPhoto space.
                        if (m_ignoreColorProfile)
                        {
                            memoryBitmapInMemory = new MemoryBitmap(
                                new BetterFormatConvertedBitmap(site, PixelFormats.Prgba128Float),
                                new Int32Rect(0, 0, site.PixelWidth, site.PixelHeight), 16, new Int32Size(16, 2), new Int32Size(1, 1));
                        }
                        else
                        {
                            memoryBitmapInMemory = new MemoryBitmap(
                                 new ColorSpaceConvertedBitmap(
                                     site,
                                     m_tracker, dng_space_ProPhoto.Instance, PixelFormats.Prgba128Float),
                                 new Int32Rect(0, 0, site.PixelWidth, site.PixelHeight), 16, new Int32Size(16, 2), new Int32Size(1, 1));
                        }
                        // Frozen before caching so that the shared instance cannot be modified.
                        memoryBitmapInMemory.Freeze();
                    }
                    else
                    {
                        // A side with no path gets a 2048 by 1 bitmap in the same float format, so
                        // callers always receive a bitmap.
                        memoryBitmapInMemory = new MemoryBitmap(2048, 1, PixelFormats.Prgba128Float, 16, new Int32Size(16, 2), new Int32Size(1, 1));
                    }
                    // Stored weakly without resurrection tracking; once collected, the entry is
                    // decoded again on the next request.
                    m_imageCache[key] = new WeakReference(memoryBitmapInMemory, false);
                }
            }

            return memoryBitmapInMemory;
        }

        public int OpaqueWidth
        {
            get
            {
                return m_OpaqueWidth;
            }
        }
    }
}
