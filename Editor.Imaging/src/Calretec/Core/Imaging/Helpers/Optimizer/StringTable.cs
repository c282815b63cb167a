/*
 * The static constructor runs once, before any member is used. It creates the thread-safe cache
 * from int keys to strings, adds the Loaded bit to flags and adds a value derived from two locals
 * to counter. ChunkReader pairs a stream with a 4-byte scratch buffer.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;

namespace Calretec.Core.Imaging.Helpers.Optimizer;

internal static partial class StringTable
{
	private static int counter;

	private static ChunkReader reader;

	private static int position;

	private static int length;

	private static ConcurrentDictionary<int, string> cache;

	private static byte[] data;

	private static short marker;

	private static byte[] extra;

	private static TableFlags flags;

	[MethodImpl(MethodImplOptions.NoInlining)]
	static StringTable()
	{
		int offset;
		int start = -49256067;
		offset = 1994021391 - start;
		cache = new ConcurrentDictionary<int, string>();
		flags = TableFlags.Loaded | flags;
		counter += -~~-(-~-~~((start ^ 1865757257) + offset));
	}

	private sealed class ChunkReader
	{
		private Stream stream;

		private byte[] buffer;

		public ChunkReader(Stream stream)
		{
			this.stream = stream;
			buffer = new byte[4];
		}
	}
}
