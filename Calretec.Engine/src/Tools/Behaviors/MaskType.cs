/*
 * Lists the mask kinds: graduated, radial, brush, path and luminosity.
 */
using Newtonsoft.Json;

namespace Calretec.Engine.Tools.Behaviors
{
    public enum MaskType
    {
        Graduated,
        Radial,
        Brush,
        Path,
        Luminosity
    }
}
