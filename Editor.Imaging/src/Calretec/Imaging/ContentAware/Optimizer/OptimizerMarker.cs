/*
 * Empty class with only a parameterless constructor and no state.
 */
namespace Calretec.Imaging.ContentAware.Optimizer;

internal sealed class OptimizerMarker
{
	public OptimizerMarker()
	{
	}
}
