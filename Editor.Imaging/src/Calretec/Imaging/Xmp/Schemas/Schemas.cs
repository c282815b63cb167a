/*
 * Declares a schema class for the "aux" XMP prefix and two structure types that hold grid data.
 */
using System;
using Calretec.Imaging.Xmp;

namespace Calretec.Imaging.Xmp.Schemas
{
    [XmpAttribute(Namespace =  "aux")]
    public class AuxSchema : IXmpSchema
    {
        public AuxSchema() { }

        public XmpClosedChoiceOfText Lens { get; set; }

        public XmpClosedChoiceOfText SerialNumber { get; set; }

        public XmpText LensInfo { get; set; }

        public XmpText LensID { get; set; }

        public XmpText ApproximateFocusDistance { get; set; }

        /// <summary>
        /// Returns the full namespace URI in backslash-escaped form, while the class attribute
        /// carries only the short prefix.
        /// </summary>
        public string Namespace { get { return  "http\\:\\/\\/ns.adobe.com\\/exif\\/1.0\\/aux\\/"; } }
    }

    public class CFAPattern : IXmpStructure
    {
        public CFAPattern() { }

        public int Columns { get; set; }

        public int Rows { get; set; }

        public Rational[] Values { get; set; }

        /// <summary>
        /// Always throws, so callers read Columns, Rows and Values directly.
        /// </summary>
        public object GetValue()
        {
            throw new NotSupportedException();
        }
    }

    public class DeviceSettings : IXmpStructure
    {
        public DeviceSettings() { }

        public int Columns { get; set; }

        public int Rows { get; set; }

        public string[] Settings { get; set; }

        /// <summary>
        /// Always throws, like CFAPattern.GetValue; callers read the properties directly.
        /// </summary>
        public object GetValue()
        {
            throw new NotSupportedException();
        }
    }
}
