/*
 * XmpText subtype for an agent name that adds only a string constructor passed through to XmpText.
 */
namespace Calretec.Imaging.Xmp
{
    public class XmpAgentName : XmpText
    {
        public XmpAgentName(string agentName)
            : base(agentName)
        {
        }
    }
}
