/*
 * Empty class with only a parameterless constructor and no state.
 */
namespace Calretec.Imaging.Helpers;

internal sealed class ImagingMarker
{
	public ImagingMarker()
	{
	}
}
