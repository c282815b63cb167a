/*
 * Reads and writes the Microsoft photo region (people tag) block of an image's XMP metadata
 * through a WPF BitmapMetadata held by BaseProvider. The RegionInfo getter of XmpMicrosoftProvider
 * parses the metadata on every call into a fresh MicrosoftImageRegionInfo, with one
 * MicrosoftImageRegion per entry found under the regions query. The setter compares the new value
 * with that parsed result through ValueHasChanged and MicrosoftImageRegionInfo.Equals. It then
 * resizes the stored list of entries by index and writes or removes each of four string fields per
 * region. RectangleCoordinates is a plain left/top/width/height holder with derived right and
 * bottom edges.
 */
using System;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Calretec.XmpMicrosoft
{
    /// <summary>
    /// Базовый класс для провайдеров XMP, работающих с BitmapMetadata.
    /// </summary>
    public abstract class BaseProvider : IDisposable
    {
        private BitmapMetadata _bitmapMetadata;

        public BaseProvider(BitmapMetadata bitmapMetadata) => BitmapMetadata = bitmapMetadata;

        protected BitmapMetadata BitmapMetadata { get => _bitmapMetadata; set => _bitmapMetadata = value; }

        /// <summary>
        /// Dispose(bool) below is empty in this class, so a subclass that holds resources releases
        /// them by overriding it.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }

        /// <summary>
        /// Null-aware change test for property setters. Two nulls count as unchanged and exactly
        /// one null counts as changed. Otherwise the source's Equals decides, so for
        /// MicrosoftImageRegionInfo the region-by-region comparison below applies.
        /// </summary>
        protected bool ValueHasChanged(object source, object destination)
        {
            if (source == null && destination == null) return false;
            if (source == null && destination != null) return true;
            if (source != null && destination == null) return true;
            return !source.Equals(destination);
        }
    }

    [XmlRoot(ElementName = "GpsCoordinate", Namespace = "http://www.tassography.com/fotofly")]
    public class MicrosoftImageRegionInfo : ICloneable
    {
        private List<MicrosoftImageRegion> _regions;

        [XmlArrayItem("Region")]
        public List<MicrosoftImageRegion> Regions
        {
            // Never returns null: a missing or null-assigned list is replaced by an empty one on
            // first read, so callers can Add and read Count without checks.
            get
            {
                if (_regions == null)
                    _regions = [];

                return _regions;
            }
            set => _regions = value;
        }

        /// <summary>
        /// Equal only when the other object is a MicrosoftImageRegionInfo with the same number of
        /// regions and each pair at the same index is equal, so order matters. Two empty lists
        /// compare equal.
        /// </summary>
        public override bool Equals(object unknownObject)
        {
            if (unknownObject is MicrosoftImageRegionInfo other)
            {
                if (other.Regions.Count == Regions.Count)
                {
                    for (int i = 0; i < Regions.Count; i++)
                    {
                        if (!Regions[i].Equals(other.Regions[i]))
                            return false;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Deep copy: the clone gets a new list filled with clones of each region, so editing a
        /// region of the copy leaves the original's regions untouched.
        /// </summary>
        public object Clone()
        {
            MicrosoftImageRegionInfo clone = new MicrosoftImageRegionInfo();
            clone.Regions = new List<MicrosoftImageRegion>();
            foreach (MicrosoftImageRegion region in Regions)
                clone.Regions.Add(region.Clone() as MicrosoftImageRegion);
            return clone;
        }

        public override int GetHashCode() => base.GetHashCode();
    }

    public class RectangleCoordinates
    {
        private double _left, _top, _width, _height;

        [XmlAttribute] public double Left   { get => _left;   set => _left   = value; }
        [XmlAttribute] public double Top    { get => _top;    set => _top    = value; }
        [XmlAttribute] public double Width  { get => _width;  set => _width  = value; }
        [XmlAttribute] public double Height { get => _height; set => _height = value; }
        /// <summary>
        /// Derived edges are computed on each read and have no setter; for example Left 10 and
        /// Width 5 give Right 15.
        /// </summary>
        [XmlAttribute] public double Right  => Left + Width;
        [XmlAttribute] public double Bottom => Top + Height;
    }

    /// <summary>
    /// Провайдер для работы с метаданными Microsoft Photo Region (People Tag).
    /// </summary>
    public class XmpMicrosoftProvider : BaseProvider
    {
        public XmpMicrosoftProvider(BitmapMetadata bitmapMetadata) : base(bitmapMetadata) { }

        public MicrosoftImageRegionInfo RegionInfo
        {
            // Builds a new object on every read with nothing cached. With no regions node in the
            // metadata, the result has an empty list rather than null.
            get
            {
                MicrosoftImageRegionInfo regionInfo = new MicrosoftImageRegionInfo();

                BitmapMetadata RegionsMetadata =
                    (BitmapMetadata)BitmapMetadata.GetQuery(XmpMicrosoftQueries.Regions.Query);

                if (RegionsMetadata != null)
                {
                    // Enumerating a BitmapMetadata yields the query names of its children. Each
                    // name is appended to the regions query to address one entry.
                    foreach (string regionKey in RegionsMetadata)
                    {
                        string regionQuery = XmpMicrosoftQueries.Regions.Query + regionKey;
                        BitmapMetadata RegionMetadata = (BitmapMetadata)BitmapMetadata.GetQuery(regionQuery);

                        if (RegionMetadata != null)
                        {
                            // A field is copied only when its query exists. An entry with none of
                            // the four queries still adds a region whose fields stay unset.
                            MicrosoftImageRegion gpsCoordinate = new MicrosoftImageRegion();

                            if (RegionMetadata.ContainsQuery(XmpMicrosoftQueries.RegionRectangle.Query))
                                gpsCoordinate.RectangleString = RegionMetadata.GetQuery(XmpMicrosoftQueries.RegionRectangle.Query).ToString();

                            if (RegionMetadata.ContainsQuery(XmpMicrosoftQueries.RegionPersonDisplayName.Query))
                                gpsCoordinate.PersonDisplayName = RegionMetadata.GetQuery(XmpMicrosoftQueries.RegionPersonDisplayName.Query).ToString();

                            if (RegionMetadata.ContainsQuery(XmpMicrosoftQueries.RegionPersonEmailDigest.Query))
                                gpsCoordinate.PersonEmailDigest = RegionMetadata.GetQuery(XmpMicrosoftQueries.RegionPersonEmailDigest.Query).ToString();

                            if (RegionMetadata.ContainsQuery(XmpMicrosoftQueries.RegionPersonLiveIdCID.Query))
                                gpsCoordinate.PersonLiveIdCID = RegionMetadata.GetQuery(XmpMicrosoftQueries.RegionPersonLiveIdCID.Query).ToString();

                            regionInfo.Regions.Add(gpsCoordinate);
                        }
                    }
                }

                return regionInfo;
            }
            set
            {
                // Metadata is touched only when the value differs from what the metadata currently
                // holds, so assigning equal content writes nothing.
                if (ValueHasChanged(value, RegionInfo))
                {
                    // A null value or one with no regions takes the else branch, which drops the
                    // whole region block if present.
                    if (value != null && value.Regions.Count > 0)
                    {
                        // Убеждаемся что RegionInfo и Regions узлы созданы
                        if (!BitmapMetadata.ContainsQuery(XmpMicrosoftQueries.RegionInfo.Query))
                            BitmapMetadata.SetQuery(XmpMicrosoftQueries.RegionInfo.Query,
                                new BitmapMetadata(XmpCoreQueries.StructBlock));

                        if (!BitmapMetadata.ContainsQuery(XmpMicrosoftQueries.Regions.Query))
                            BitmapMetadata.SetQuery(XmpMicrosoftQueries.Regions.Query,
                                new BitmapMetadata(XmpCoreQueries.BagBlock));

                        // Reconciles the number of stored region entries with the new count before
                        // the values are written.
                        // The stored count is read once: each RegionInfo read parses the metadata
                        // again and shrinks while entries are removed.
                        int storedCount = RegionInfo.Regions.Count;
                        // Example: with 3 stored and 1 new, indices 2 then 1 are removed. With 1
                        // stored and 3 new, indices 1 and 2 are added as empty structures, which
                        // the loop below fills.
                        if (value.Regions.Count != storedCount)
                        {
                            // Удаляем сверх нормы, from the last entry down
                            for (int i = storedCount - 1; i >= value.Regions.Count; i--)
                            {
                                string q = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    XmpMicrosoftQueries.Region.Query, i.ToString());
                                BitmapMetadata.RemoveQuery(q);
                            }
                            // Создаём недостающие
                            for (int i = storedCount; i < value.Regions.Count; i++)
                            {
                                string q = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    XmpMicrosoftQueries.Region.Query, i.ToString());
                                BitmapMetadata.SetQuery(q, new BitmapMetadata(XmpCoreQueries.StructBlock));
                            }
                        }

                        // Записываем значения
                        int regionIndex = 0;
                        // Each region is written to the entry at its list position, so the stored
                        // order follows value.Regions.
                        foreach (MicrosoftImageRegion region in value.Regions)
                        {
                            string regionQuery = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                XmpMicrosoftQueries.Region.Query, regionIndex);

                            // A null or empty field removes any existing value at that entry, so
                            // data left at the same index by an earlier assignment does not
                            // survive.
                            if (string.IsNullOrEmpty(region.PersonDisplayName))
                                BitmapMetadata.RemoveQuery(regionQuery + XmpMicrosoftQueries.RegionPersonDisplayName.Query);
                            else
                                BitmapMetadata.SetQuery(regionQuery + XmpMicrosoftQueries.RegionPersonDisplayName.Query,
                                    region.PersonDisplayName);

                            if (string.IsNullOrEmpty(region.PersonEmailDigest))
                                BitmapMetadata.RemoveQuery(regionQuery + XmpMicrosoftQueries.RegionPersonEmailDigest.Query);
                            else
                                BitmapMetadata.SetQuery(regionQuery + XmpMicrosoftQueries.RegionPersonEmailDigest.Query,
                                    region.PersonEmailDigest);

                            if (string.IsNullOrEmpty(region.PersonLiveIdCID))
                                BitmapMetadata.RemoveQuery(regionQuery + XmpMicrosoftQueries.RegionPersonLiveIdCID.Query);
                            else
                                BitmapMetadata.SetQuery(regionQuery + XmpMicrosoftQueries.RegionPersonLiveIdCID.Query,
                                    region.PersonLiveIdCID);

                            if (string.IsNullOrEmpty(region.RectangleString))
                                BitmapMetadata.RemoveQuery(regionQuery + XmpMicrosoftQueries.RegionRectangle.Query);
                            else
                                BitmapMetadata.SetQuery(regionQuery + XmpMicrosoftQueries.RegionRectangle.Query,
                                    region.RectangleString);

                            regionIndex++;
                        }
                    }
                    else if (BitmapMetadata.ContainsQuery(XmpMicrosoftQueries.RegionInfo.Query))
                    {
                        // Удаляем весь RegionInfo если регионов нет
                        BitmapMetadata.RemoveQuery(XmpMicrosoftQueries.RegionInfo.Query);
                    }
                }
            }
        }
    }
}
