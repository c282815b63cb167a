/*
 * Keeps one process-wide Hashtable plus a capacity value that starts at 100.
 */
using System.Collections;

namespace Calretec.Imaging.Helpers;

internal static class LookupCache
{
	private static Hashtable entries = new Hashtable();

	private static int capacity = 100;
}
