using System;
using System.Collections.Generic;
using System.Threading;

namespace uCoreServices
{
    /// <summary>
    /// One lock per file path: a caller waits while another works on the same file
    /// (paths compared without case).
    /// </summary>
    public static class FileLock
    {
        private static readonly Dictionary<string, SemaphoreSlim> locks = new Dictionary<string, SemaphoreSlim>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Waits for the file and holds it until the result is disposed.</summary>
        public static IDisposable Wait(string path)
        {
            SemaphoreSlim gate;
            lock (locks)
            {
                if (!locks.TryGetValue(path ?? string.Empty, out gate))
                    locks.Add(path ?? string.Empty, gate = new SemaphoreSlim(1, 1));
            }
            gate.Wait();
            return new Holder(gate);
        }

        private sealed class Holder : IDisposable
        {
            private SemaphoreSlim gate;

            internal Holder(SemaphoreSlim gate) => this.gate = gate;

            public void Dispose() => Interlocked.Exchange(ref gate, null)?.Release();
        }
    }
}
