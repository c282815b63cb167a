/*
 * Stores an XMP bag or sequence as a list of IXmpObject items. The list is built by reflection
 * from BitmapMetadata, and GetValue turns it back into an "xmpbag" block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Reflection;

namespace Calretec.Imaging.Xmp
{
    public class XmpBag<T> : List<T>, IXmpObject where T : IXmpObject
    {
        public XmpBag() { }

        /// <summary>
        /// Accepts "xmpbag" or "xmpseq" and throws InvalidOperationException otherwise. Each value
        /// becomes a T through the constructor whose parameter type equals the value's runtime
        /// type, and values without one are skipped, so Count can be lower than the number of
        /// queries.
        /// </summary>
        public XmpBag(BitmapMetadata metadata)
        {
            if (metadata.Format != @"xmpbag" && metadata.Format != @"xmpseq")
            {
                throw new InvalidOperationException("metadata is not a Bag neither a Seq");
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
                        Add(xmpItem);
                }
            }
        }

        public XmpBag(T item)
            : base(new[] { item })
        {
        }

        public XmpBag(IEnumerable<T> collection)
            : base (collection)
        {
        }

        public object GetValue()
        {
            // Always writes an "xmpbag" container, even when the items were read from an "xmpseq".
            BitmapMetadata bm = new BitmapMetadata(@"xmpbag");

            for (int i = 0; i < Count; i++)
            {
                // Items are written by index, for example "/{ulong=0}", "/{ulong=1}",
                // keeping the list order.
                bm.SetQueryIfNotNull(@"/{ulong=" + i.ToString() + "}", base[i].GetValue());
            }

            // With no items written the result is null.
            if (bm.Any() == false)
                return null;
            else
                return bm;
        }
    }
}
