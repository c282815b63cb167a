using System.IO;
using System.IO.Hashing;

namespace uCoreServices
{
    /// <summary>Helpers over file contents.</summary>
    public static class FileUtilite
    {
        /// <summary>
        /// The 64-bit xxHash of the whole stream (read from its start when it can seek; the
        /// position is put back afterwards).
        /// </summary>
        public static ulong GetxxHash(Stream stream)
        {
            if (stream == null) return 0;
            long position = stream.CanSeek ? stream.Position : 0;
            if (stream.CanSeek) stream.Position = 0;
            var hash = new XxHash64();
            hash.Append(stream);
            if (stream.CanSeek) stream.Position = position;
            return hash.GetCurrentHashAsUInt64();
        }
    }
}
