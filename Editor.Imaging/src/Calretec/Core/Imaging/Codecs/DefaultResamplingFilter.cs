/*
 * Sets the kernel radius to 2.0 for the default resampling filter.
 */
namespace Calretec.Core.Imaging.Codecs;

internal sealed partial class DefaultResamplingFilter : ResamplingFilter
{
	internal DefaultResamplingFilter()
	{
		filterRadius = 2.0;
	}
}
