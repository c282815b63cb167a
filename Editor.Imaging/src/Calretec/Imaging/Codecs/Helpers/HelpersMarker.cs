/*
 * Empty class with only a parameterless constructor and no state.
 */
namespace Calretec.Imaging.Codecs.Helpers;

internal sealed class HelpersMarker
{
	public HelpersMarker()
	{
	}
}
