/*
 * Wraps a boolean for XMP, parsed from text and written as the string "True" or "False".
 */
using System;

namespace Calretec.Imaging.Xmp
{
    public class XmpBool : IXmpObject
    {
        private readonly bool _value;
        public XmpBool(bool value)
        {
            _value = value;
        }

        public XmpBool(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // After trimming, bool.Parse accepts "true" or "false" in any letter case, so " TRUE "
            // gives true; any other text throws FormatException.
            _value = bool.Parse(value.Trim());
        }

        public override string ToString()
        {
            return (string)GetValue();
        }

        public object GetValue()
        {
            return _value ? "True" : "False";
        }
    }
}
