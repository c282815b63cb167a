/*
 * Real-number choice type that passes both constructors to XmpReal and adds nothing else.
 */
namespace Calretec.Imaging.Xmp
{
    public class XmpClosedChoiceOfReal : XmpReal
    {
        public XmpClosedChoiceOfReal(double value) : base(value) { }
        public XmpClosedChoiceOfReal(string value) : base(value) { }
    }
}
