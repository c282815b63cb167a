/*
 * Text choice type that passes its constructor to XmpText and adds nothing else.
 */
namespace Calretec.Imaging.Xmp
{
    public class XmpClosedChoiceOfText : XmpText
    {
        public XmpClosedChoiceOfText(string value) : base(value) { }
    }
}
