/*
 * Maps GPS and IPTC blocks of a WPF BitmapMetadata tree onto typed properties, matching each
 * metadata query key to the property whose attribute carries that key. Each Read method first
 * finds its block, descending from a parent to the app1 IFD GPS path or the app13 IPTC path. It
 * then walks the block's query strings, strips the leading slash and assigns the matching property
 * by reflection. GPS also turns packed 64-bit values into Rational arrays and derives signed
 * decimal latitude and longitude once Read has filled the coordinate properties. Values that
 * cannot be matched or assigned are kept per instance, keyed by the full query string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Xmp.Schemas;

namespace Calretec.Imaging.Xmp
{
    public class GPS
    {
        /// <summary>
        /// Holds read values with no matching property or a failed assignment, keyed by the full
        /// query string including its slash; Dictionary.Add throws if the same key is stored twice,
        /// for example when Read runs again on this instance.
        /// </summary>
        private Dictionary<string, object> _unknowns = new Dictionary<string, object>();

        public GPS() { }

        /// <summary>
        /// PropertyId strings are query keys with the leading slash removed, so the key
        /// "/{ushort=2}" in the GPS block resolves to GPSLatitude through FindProperty.
        /// </summary>
        [Exif(PropertyId = "{ushort=0}")]
        public byte[] GPSVersionID { get; set; }

        [Exif(PropertyId = "{ushort=1}")]
        public string GPSLatitudeRef { get; set; }

        /// <summary>
        /// Holds degrees, minutes and optionally seconds; GetLatitude accepts only 2 or 3 elements
        /// here.
        /// </summary>
        [Exif(PropertyId = "{ushort=2}")]
        public Rational[] GPSLatitude { get; set; }

        [Exif(PropertyId = "{ushort=3}")]
        public string GPSLongitudeRef { get; set; }

        [Exif(PropertyId = "{ushort=4}")]
        public Rational[] GPSLongitude { get; set; }

        [Exif(PropertyId = "{ushort=5}")]
        public byte? GPSAltitudeRef { get; set; }

        [Exif(PropertyId = "{ushort=6}")]
        public Rational? GPSAltitude { get; set; }

        [Exif(PropertyId = "{ushort=7}")]
        public Rational[] GPSTimeStamp { get; set; }

        [Exif(PropertyId = "{ushort=8}")]
        public string GPSSatellites { get; set; }

        [Exif(PropertyId = "{ushort=9}")]
        public string GPSStatus { get; set; }

        [Exif(PropertyId = "{ushort=10}")]
        public string GPSMeasureMode { get; set; }

        [Exif(PropertyId = "{ushort=11}")]
        public Rational? GPSDOP { get; set; }

        [Exif(PropertyId = "{ushort=12}")]
        public string GPSSpeedRef { get; set; }

        [Exif(PropertyId = "{ushort=13}")]
        public Rational? GPSSpeed { get; set; }

        [Exif(PropertyId = "{ushort=14}")]
        public string GPSTrackRef { get; set; }

        [Exif(PropertyId = "{ushort=15}")]
        public Rational? GPSTrack { get; set; }

        [Exif(PropertyId = "{ushort=16}")]
        public string GPSImgDirectionRef { get; set; }

        [Exif(PropertyId = "{ushort=17}")]
        public Rational? GPSImgDirection { get; set; }

        [Exif(PropertyId = "{ushort=18}")]
        public string GPSMapDatum { get; set; }

        [Exif(PropertyId = "{ushort=19}")]
        public string GPSDestLatitudeRef { get; set; }

        [Exif(PropertyId = "{ushort=20}")]
        public Rational[] GPSDestLatitude { get; set; }

        [Exif(PropertyId = "{ushort=21}")]
        public string GPSDestLongitudeRef { get; set; }

        [Exif(PropertyId = "{ushort=22}")]
        public Rational[] GPSDestLongitude { get; set; }

        [Exif(PropertyId = "{ushort=23}")]
        public string GPSDestBearingRef { get; set; }

        [Exif(PropertyId = "{ushort=24}")]
        public Rational? GPSDestBearing { get; set; }

        [Exif(PropertyId = "{ushort=25}")]
        public string GPSDestDistanceRef { get; set; }

        [Exif(PropertyId = "{ushort=26}")]
        public Rational? GPSDestDistance { get; set; }

        [Exif(PropertyId = "{ushort=27}")]
        public string GPSProcessingMethod { get; set; }

        [Exif(PropertyId = "{ushort=28}")]
        public string GPSAreaInformation { get; set; }

        [Exif(PropertyId = "{ushort=29}")]
        public string GPSDateStamp { get; set; }

        [Exif(PropertyId = "{ushort=30}")]
        public ushort? GPSDifferential { get; set; }

        /// <summary>
        /// Splits a packed 64-bit value: the low 32 bits become the first Rational argument and the
        /// high 32 bits the second, with a zero high word replaced by 1. For example, (1 &lt;&lt;
        /// 32) | 5 gives (5, 1), and plain 7 gives (7, 1).
        /// </summary>
        public Rational GetRational(ulong val)
        {
            int d = (int)(val >> 32);
            return new Rational((int)(val & unchecked((uint)-1)), d == 0 ? 1 : d);
        }

        /// <summary>
        /// Same split for a signed value; &gt;&gt; on a long keeps the sign, and the masked low
        /// word is reinterpreted as an int, so 0xFFFFFFFF becomes -1.
        /// </summary>
        public Rational GetRational(long val)
        {
            int d = (int)(val >> 32);
            return new Rational((int)(val & uint.MaxValue), d == 0 ? 1 : d);
        }

        /// <summary>
        /// Returns null unless GPSLongitude has 2 or 3 parts, which also keeps GetCoordinate from
        /// indexing past a shorter array.
        /// </summary>
        public double? GetLongitude(bool isEast = true)
        {
            if (GPSLongitude == null || (GPSLongitude.Length != 2 && GPSLongitude.Length != 3)) return null;

            double d = GetCoordinate(GPSLongitude);
            // Any reference other than "E" makes the value negative, while a null or empty
            // reference counts as east. With parts converting to 122, 30 and 0 and reference "W",
            // the result is -122.5.
            if (!String.IsNullOrEmpty(GPSLongitudeRef) && GPSLongitudeRef != "E")
                d = -d;
            return d;
        }

        /// <summary>
        /// Works like GetLongitude: any reference other than "N" negates the value, and a missing
        /// reference counts as north.
        /// </summary>
        public double? GetLatitude(bool isNorth = true)
        {
            if (GPSLatitude == null || (GPSLatitude.Length != 2 && GPSLatitude.Length != 3)) return null;

            double d = GetCoordinate(GPSLatitude);
            if (!String.IsNullOrEmpty(GPSLatitudeRef) && GPSLatitudeRef != "N")
                d = -d;
            return d;
        }

        /// <summary>
        /// Converts degree/minute[/second] parts to decimal degrees. With three parts converting to
        /// 10, 30 and 36, the result is 10 + 30/60 + 36/3600 = 10.51. Any length other than 3 takes
        /// the two-part branch, which needs at least 2 elements or indexing throws.
        /// </summary>
        public double GetCoordinate(Rational[] val)
        {
            if (val.Length == 3)
            {
                double deg = val[0].ToDouble();
                double min = val[1].ToDouble();
                double sec = val[2].ToDouble();
                double mindeg = min / 60.0;
                return deg + mindeg + sec / 3600f;
            }
            else
            {
                // Two-part form: degrees plus minutes, where the minutes may carry a fraction in
                // place of seconds.
                return val[0].ToDouble() + val[1].ToDouble() / 60.0;
            }
        }

        /// <summary>
        /// Tries an exact property name first, then scans public properties for an ExifAttribute
        /// whose PropertyId equals the key. It returns null when neither matches.
        /// </summary>
        PropertyInfo FindProperty(string str)
        {
            PropertyInfo pInfo = GetType().GetProperty(str);
            if (pInfo == null)
            {
                foreach (PropertyInfo pi in GetType().GetProperties())
                {
                    ExifAttribute ea = pi.GetCustomAttributes(false).OfType<ExifAttribute>().FirstOrDefault();
                    if (ea != null && ea.PropertyId == str)
                    {
                        pInfo = pi;
                        break;
                    }
                }
            }
            return pInfo;
        }

        /// <summary>
        /// Fills properties from a GPS block, or from a parent whose format is "ifd", and returns
        /// silently when no GPS block is found.
        /// </summary>
        public void Read(BitmapMetadata metadata)
        {
            // Descends only when the node has entries and its format is "ifd"; if the cast yields
            // null, the next check returns.
            if (metadata.Extract(false).Keys.Count > 0 && metadata.Format !=  "gps" && metadata.Format ==  "ifd")
            {
                metadata = metadata.GetQuery( "/app1/ifd/gps") as BitmapMetadata;
            }
            if (metadata == null || metadata.Format !=  "gps") return;

            foreach (string s in metadata)
            {
                // Enumerated keys start with "/", which is removed so they can match the
                // PropertyId form.
                PropertyInfo pinfo = FindProperty(s.Substring(1));
                object val = null;
                try
                {
                    // A failing query leaves val null, and null values are skipped entirely: they
                    // are neither assigned nor stored in _unknowns.
                    val = metadata.GetQuery(s);
                }
                catch (Exception ex)
                {
                }

                if (pinfo != null && val != null)
                {
                    try
                    {
                        // Packed rational arrays cannot be assigned to Rational[] directly, so
                        // each element is unpacked through ToRational; the overload follows the
                        // array's element type.
                        if (val.GetType() == typeof(ulong[]) && pinfo.PropertyType == typeof(Rational[]))
                        {
                            ulong[] vals = (ulong[])val;
                            pinfo.SetValue(this, vals.Select(ToRational).ToArray(), null);
                        }
                        else if (val.GetType() == typeof(long[]) && pinfo.PropertyType == typeof(Rational[]))
                        {
                            long[] vals = (long[])val;
                            pinfo.SetValue(this, vals.Select(ToRational).ToArray(), null);
                        }
                        else
                        {
                            // Direct assignment throws when the value's runtime type differs from
                            // the property type, which sends control to the fallback below.
                            pinfo.SetValue(this, val, null);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Fallback: look for a constructor on the property type that takes the
                        // value's exact type and assign the built instance. If none exists or it
                        // fails, the raw value goes to _unknowns.
                        try
                        {
                            ConstructorInfo cinfo = pinfo.PropertyType.GetConstructor(new Type[] { val.GetType() });
                            if (cinfo != null)
                            {
                                object instance = cinfo.Invoke(new object[] { val });
                                if (instance != null)
                                {
                                    pinfo.SetValue(this, instance, null);
                                }
                                else
                                {
                                    _unknowns.Add(s, val);
                                }
                            }
                            else
                            {
                                _unknowns.Add(s, val);
                            }
                        }
                        catch (Exception ex2)
                        {
                            if (val != null) _unknowns.Add(s, val);
                        }
                    }
                }
                else
                {
                    // Reached for keys with no matching property; their non-null values are kept
                    // raw.
                    if (val != null) _unknowns.Add(s, val);
                }
            }
        }

        /// <summary>
        /// Overloads that wrap GetRational so Select can take them as a method group for ulong[]
        /// and long[] arrays.
        /// </summary>
        Rational ToRational(ulong val)
        {
            return GetRational(val);
        }

        Rational ToRational(long val)
        {
            return GetRational(val);
        }
    }

    /// <summary>
    /// Same reflection mapping as GPS, but for the IPTC block, using IptcAttribute ids.
    /// </summary>
    public class IPTC
    {
        private Dictionary<string, object> _unknowns = new Dictionary<string, object>();

        public IPTC() { }

        [Iptc(PropertyId = "{ushort=256}")]
        public uint? ImageWidth { get; set; }

        [Iptc(PropertyId = "{ushort=257}")]
        public uint? ImageLength { get; set; }

        [Iptc(PropertyId = "{ushort=258}")]
        public ushort[] BitsPerSample { get; set; }

        [Iptc(PropertyId = "{ushort=259}")]
        public ushort? Compression { get; set; }

        [Iptc(PropertyId = "{ushort=262}")]
        public ushort? PhotometricInterpretation { get; set; }

        [Iptc(PropertyId = "{ushort=274}")]
        public ushort? Orientation { get; set; }

        [Iptc(PropertyId = "{ushort=277}")]
        public ushort? SamplesPerPixel { get; set; }

        [Iptc(PropertyId = "{ushort=284}")]
        public ushort? PlanarConfiguration { get; set; }

        [Iptc(PropertyId = "{ushort=530}")]
        public XmpClosedChoiceOfSeqInteger YCbCrSubSampling { get; set; }

        [Iptc(PropertyId = "{ushort=531}")]
        public ushort? YCbCrPositioning { get; set; }

        [Iptc(PropertyId = "{ushort=282}")]
        public ulong? XResolution { get; set; }

        [Iptc(PropertyId = "{ushort=283}")]
        public ulong? YResolution { get; set; }

        [Iptc(PropertyId = "{ushort=296}")]
        public ushort? ResolutionUnit { get; set; }

        [Iptc(PropertyId = "{ushort=301}")]
        public XmpSeq<XmpInteger> TransferFunction { get; set; }

        [Iptc(PropertyId = "{ushort=318}")]
        public XmpSeq<XmpRational> WhitePoint { get; set; }

        [Iptc(PropertyId = "{ushort=319}")]
        public XmpSeq<XmpRational> PrimaryChromaticities { get; set; }

        [Iptc(PropertyId = "{ushort=529}")]
        public XmpSeq<XmpRational> YCbCrCoefficients { get; set; }

        [Iptc(PropertyId = "{ushort=532}")]
        public XmpSeq<XmpRational> ReferenceBlackWhite { get; set; }

        [Iptc(PropertyId = "{ushort=306}")]
        public string DateTime { get; set; }

        [Iptc(PropertyId = "{ushort=270}")]
        public string ImageDescription { get; set; }

        [Iptc(PropertyId = "{ushort=271}")]
        public string Make { get; set; }

        [Iptc(PropertyId = "{ushort=272}")]
        public string Model { get; set; }


        [Iptc(PropertyId = "{ushort=305}")]
        public string Software { get; set; }

        [Iptc(PropertyId = "{ushort=315}")]
        public string Artist { get; set; }

        [Iptc(PropertyId = "{ushort=33432}")]
        public string Copyright { get; set; }

        [Iptc(PropertyId = "{ushort=700}")]
        public BitmapMetadata XMP { get; set; }

        /// <summary>
        /// Same lookup as in GPS: exact name first, then IptcAttribute.PropertyId.
        /// </summary>
        PropertyInfo FindProperty(string str)
        {
            PropertyInfo pInfo = GetType().GetProperty(str);
            if (pInfo == null)
            {
                foreach (PropertyInfo pi in GetType().GetProperties())
                {
                    IptcAttribute ea = pi.GetCustomAttributes(false).OfType<IptcAttribute>().FirstOrDefault();
                    if (ea != null && ea.PropertyId == str)
                    {
                        pInfo = pi;
                        break;
                    }
                }
            }
            return pInfo;
        }

        /// <summary>
        /// A failed query or a result that is not BitmapMetadata becomes null, so Read returns
        /// without changes when there is no IPTC block.
        /// </summary>
        public void Read(BitmapMetadata metadata)
        {
            try
            {
                if (metadata.Format !=  "iptc")
                {
                    metadata = (BitmapMetadata)metadata.GetQuery( "/app13/irb/8bimiptc/iptc");
                }
            }
            catch (Exception ex)
            {
                metadata = null;
            }
            if (metadata == null || metadata.Format !=  "iptc") return;
            foreach (string s in metadata)
            {
                PropertyInfo pinfo = FindProperty(s.Substring(1));
                // Unlike GPS.Read, query exceptions here are not caught, and null values are
                // stored in _unknowns too.
                object val = metadata.GetQuery(s);
                if (pinfo != null)
                {
                    try
                    {
                        // Any value whose type does not fit the property is stored raw in
                        // _unknowns, with no conversion attempt.
                        pinfo.SetValue(this, val, null);
                    }
                    catch (Exception ex)
                    {
                        _unknowns.Add(s, val);
                    }
                }
                else
                {
                    _unknowns.Add(s, val);
                }
            }
        }
    }
    /// <summary>
    /// Marks IPTC properties; FindProperty compares PropertyId to the query key without its leading
    /// slash.
    /// </summary>
    public class IptcAttribute : Attribute
    {
        public IptcAttribute() { }

        public string PropertyId { get; set; }
    }

    public class Namespaces
    {
        public const string Iptc4xmpCore =  "Iptc4xmpCore";

        /// <summary>
        /// Written with backslash-escaped punctuation, the same form used by AuxSchema.Namespace.
        /// </summary>
        public const string Iptc4xmpExt =  "http\\:\\/\\/iptc.org\\/std\\/Iptc4xmpExt\\/2008-02-29\\/";
    }
}
