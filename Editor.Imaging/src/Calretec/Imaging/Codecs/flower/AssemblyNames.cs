/*
 * Holds one static dictionary that maps each Assembly to a string.
 */
using System.Collections.Generic;

namespace Calretec.Imaging.Codecs.flower;

internal sealed class AssemblyNames
{
	private static Dictionary<System.Reflection.Assembly, string> names = new Dictionary<System.Reflection.Assembly, string>();
}
