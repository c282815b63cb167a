using System.IO;
using Microsoft.IO;

namespace Calretec.Platform.Memory;

/// <summary>
/// The shared pool of memory streams (pooled buffers instead of a fresh array per stream).
/// </summary>
public sealed class Manager
{
	private readonly RecyclableMemoryStreamManager _pool = new();

	public static Manager Instance { get; } = new();

	private Manager()
	{
	}

	/// <summary>An empty stream on pooled buffers; disposing it gives the buffers back.</summary>
	public MemoryStream GetStream() => _pool.GetStream();
}
