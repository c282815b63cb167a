/*
 * Tells whether a path part is a segment or a point.
 */
namespace Calretec.Engine.Tools.Behaviors
{
    public enum PartType
    {
        PathSegment,
        PathPoint
    }
}
