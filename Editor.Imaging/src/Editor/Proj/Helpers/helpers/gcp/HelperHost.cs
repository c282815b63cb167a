/*
 * Holds one PerfCounter field that the empty constructor does not assign.
 */
using System.Runtime;
using System.Runtime.Versioning;

namespace Editor.Proj.Helpers.helpers.gcp;

internal sealed class HelperHost
{
	private PerfCounter counter;

	[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
	internal HelperHost()
	{
	}
}
