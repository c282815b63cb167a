/*
 * Abstract OperatorBase subtype adding no members; its constructor is protected.
 */
namespace Calretec.Imaging.SpacialFiltering
{
	public abstract class SpacialFilteringOperator : OperatorBase
	{
		protected SpacialFilteringOperator()
		{
		}
	}
}
