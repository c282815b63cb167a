/*
 * Holds an XMP alternative array as a dictionary from query name, without its leading '/', to
 * items. It reads the array from an "xmpalt" BitmapMetadata and writes it back in the same shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Reflection;

namespace Calretec.Imaging.Xmp
{
    public class XmpAlt<T> : Dictionary<string, T>, IXmpObject where T : IXmpObject
    {
        /// <summary>
        /// Stores the value under "x-default", the key ToString reads.
        /// </summary>
        public XmpAlt(T defaultValue)
        {
            base.Add(@"x-default", defaultValue);
        }

        /// <summary>
        /// Throws InvalidOperationException for any other format. Each item is built through the T
        /// constructor whose parameter type equals the value's runtime type, and values with no
        /// such constructor are skipped. The query "/x-default" becomes the key "x-default", and
        /// GetValue adds the '/' back.
        /// </summary>
        public XmpAlt(BitmapMetadata metadata)
        {
            if (metadata.Format != @"xmpalt")
            {
                throw new InvalidOperationException("metadata is not an Alt");
            }

            Type itemType = typeof(T);
            foreach (string q in metadata)
            {
                object value = metadata.GetQuery(q);
                ConstructorInfo ctor = itemType.GetConstructor(new System.Type[] { value.GetType() });
                if (ctor != null)
                {
                    T xmpItem = (T)ctor.Invoke(new object[] { value });
                    if (xmpItem != null)
                        base.Add(q.Substring(1), xmpItem);
                }
            }
        }

        public override string ToString()
        {
            // Throws KeyNotFoundException when there is no "x-default" entry.
            return (this[@"x-default"]).ToString();
        }

        public object GetValue()
        {
            BitmapMetadata bm = new BitmapMetadata(@"xmpalt");

            foreach (KeyValuePair<string, T> item in this)
            {
                bm.SetQueryIfNotNull(@"/" + item.Key, item.Value.GetValue());
            }

            // Returns null when no query was written, so an empty alternative reaches
            // SetQueryIfNotNull as null.
            if (bm.Any() == false)
                return null;
            else
                return bm;
        }
    }
}
