using System;

namespace Calretec.Imaging.Xmp
{
    /// <summary>
    /// Represents IFD.
    /// </summary>
    public class ExifAttribute : Attribute
    {
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public ExifAttribute()
        {
        }

        /// <summary>
        /// The string is compared verbatim with the query minus its leading "/", so its format must
        /// match exactly, for example "{ushort=274}".
        /// </summary>
        private string _PropertyId;
        /// <summary>
        /// Gets the PropertyId that is the ushort for metadata.
        /// </summary>
        /// <example>274 is the ushort for Orientation.</example>
        public string PropertyId
        {
            get { return _PropertyId; }
            set { _PropertyId = value; }
        }

    }
}
