/*
 * Reads photo metadata from a WPF BitmapMetadata by query string and pairs each value with a
 * localized description. The exif helper fetches the query through SafeGetQuery, turns a COM
 * FILETIME into a UTC DateTime, casts the result to the requested type with default on a mismatch,
 * and looks up a description in the string resources keyed by the third dot-separated token of the
 * query. ExifItem and ExifTag only hold a name and a value, plus a query string and an expected
 * type for tags.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging
{
    /// <summary>
    /// EXIF 태그를 담은 클래스 입니다. 
    /// </summary>
    public class EXIF
    {
        private Dictionary<string, object> _queries = new Dictionary<string, object>();
        private List<ExifTag> _tags = new List<ExifTag>();
        private BitmapMetadata _metadata;

        public  EXIF(BitmapMetadata metadata)
        {
            _metadata = metadata;
            _tags.Add(new ExifTag("위도", typeof(double?)));
            _tags.Add(new ExifTag("경도", typeof(double?)));

        }

        public MetadataProperty<double?> ExposureTime => exif<double?>("System.Photo.ExposureTime");

        public MetadataProperty<double?> FNumber => exif<double?>("System.Photo.FNumber");

        /// <summary>
        /// The stored value is read as uint? and converted to the enum; a missing value stays null
        /// through the nullable conversion, and the description of the underlying query is kept.
        /// </summary>
        public MetadataProperty<ExifExposureProgram?> ExposureProgram
        {
            get
            {
                var p = exif<uint?>("System.Photo.ExposureProgram");
                return new MetadataProperty<ExifExposureProgram?>() { Value = (ExifExposureProgram?)p.Value, Description = p.Description };
            }
        }

        private void Update(ExifTag tag)
        {
            var obj = _metadata.SafeGetQuery(tag.QueryString);
        }

        private MetadataProperty<T> exif<T>(string query)
        {
            T value;
            var temp = _metadata.SafeGetQuery(query);
            // The two 32-bit halves of a FILETIME form the 64-bit tick count; the low half is cast
            // to uint first, so a value with its top bit set is not sign-extended into the high
            // half.
            if (temp is System.Runtime.InteropServices.ComTypes.FILETIME)
            {
                var fileTime = (System.Runtime.InteropServices.ComTypes.FILETIME)temp;
                temp = DateTime.FromFileTimeUtc(((long)fileTime.dwHighDateTime << 32) + (uint)fileTime.dwLowDateTime);
            }
            // Unboxing needs the exact type, so a boxed uint read as double? throws and falls back
            // to default(T), which is null for the nullable types used here.
            try
            {
                value = (T)temp;
            }
            catch (InvalidCastException)
            {
                value = default;
            }
            // For "System.Photo.FNumber" the tokens are System, Photo and FNumber, so name is
            // FNumber.
            var tokens = query.Split('.');
            string name = tokens[2];
            // If the resources have no entry for the formatted key, the short name becomes the
            // description.
            string description = Properties.StringTable.ResourceManager.GetString(string.Format(bb.mr(1699770274), name), Properties.StringTable.Culture);
            return new MetadataProperty<T>() { Value = value, Description = description ?? name };
        }
    }

    /// <summary>
    /// Name and Description are fixed at construction; only Value can change, and ToString prints
    /// "Name : Value".
    /// </summary>
    public class ExifItem
    {
        string _name;
        string _description;

        object _value;

        public ExifItem(string name, string description)
        {
            this.Name = name;
            this.Description = description;
        }

        public string Name
        {
            get { return _name; }
            private set { _name = value; }
        }

        public string Description
        {
            get { return _description; }
            private set { _description = value; }
        }

        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public override string ToString()
        {
            return $"{Name} : {Value}";
        }
    }

    public class ExifTag
    {
        string _name;
        string _queryString;
        Type _valueType;

        object _value;

        public ExifTag(string name, Type valueType, string queryString = null)
        {
            Name = name;
            ValueType = valueType;
            // A null or empty query string falls back to a fixed prefix followed by the tag's
            // name.
            QueryString = !string.IsNullOrEmpty(queryString) ? queryString : (bb.mr(1699765160) + name);
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string QueryString
        {
            get { return _queryString; }
            set { _queryString = value; }
        }

        public Type ValueType
        {
            get { return _valueType; }
            set { _valueType = value; }
        }

        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
