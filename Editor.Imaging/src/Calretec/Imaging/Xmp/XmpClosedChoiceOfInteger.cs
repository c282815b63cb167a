/*
 * Integer choice type that passes both constructors to XmpInteger and adds nothing else.
 */
namespace Calretec.Imaging.Xmp
{
    public class XmpClosedChoiceOfInteger : XmpInteger
    {
        public XmpClosedChoiceOfInteger(int value) : base(value) { }
        public XmpClosedChoiceOfInteger(string value) : base(value) { }
    }
}
