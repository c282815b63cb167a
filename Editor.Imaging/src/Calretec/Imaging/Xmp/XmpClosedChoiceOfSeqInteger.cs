using System.Collections.Generic;

namespace Calretec.Imaging.Xmp
{
    /// <summary>
    /// The items are kept in _value and also in the base list, so anything that reads this object as
    /// a list sees them.
    /// </summary>
    public class XmpClosedChoiceOfSeqInteger : XmpSeq<XmpInteger>
    {
        private XmpSeq<XmpInteger> _value;
        public XmpClosedChoiceOfSeqInteger(XmpSeq<XmpInteger> value)
        {
            _value = value;
            foreach(XmpInteger item in value)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Each int is wrapped as an XmpInteger in input order; an empty sequence gives an empty
        /// list.
        /// </summary>
        public XmpClosedChoiceOfSeqInteger(IEnumerable<int> collection)
        {
            _value = new XmpSeq<XmpInteger>();
            foreach(int item in collection)
            {
                XmpInteger wrapped = new XmpInteger(item);
                _value.Add(wrapped);
                Add(wrapped);
            }
        }
    }
}
