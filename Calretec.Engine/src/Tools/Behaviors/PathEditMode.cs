/*
 * Chooses whether path editing targets a scene path or a clipping mask.
 */
namespace Calretec.Engine.Tools.Behaviors
{
    public enum PathEditMode
    {
        ScenePath,
        ClippingMask
    }
}
