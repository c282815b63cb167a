/*
 * Selects the crop guide style: none, thirds or grid.
 */
namespace Calretec.Engine.Tools.Behaviors
{
    public enum CropGuideType
    {
        None,
        Thirds,
        Grid
    }
}
