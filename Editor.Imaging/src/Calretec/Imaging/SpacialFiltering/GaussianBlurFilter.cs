/*
 * Abstract SpacialFilteringOperator that declares no members of its own.
 */
using System.Windows;

namespace Calretec.Imaging.SpacialFiltering
{
	public abstract class GaussianBlurFilter : SpacialFilteringOperator
	{
		public GaussianBlurFilter()
		{
		}
	}
}
