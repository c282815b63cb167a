/*
 * Progress stages: PrepareMask is 0, GrabCut is 1 and RefineEdges is 2.
 */
namespace Calretec.Imaging;

public enum GrabCutProgressOperation
{
    PrepareMask,
    GrabCut,
    RefineEdges
}
