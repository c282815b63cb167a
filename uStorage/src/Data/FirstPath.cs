/*
 * Holds a stored root path together with the form it was first given in, serialized by
 * protobuf-net.
 */
using System.IO;
using ProtoBuf;

namespace uStorage.Data
{
    [ProtoContract(SkipConstructor = true)]
    public sealed class FirstPath : DbBase
    {
        /// <summary>
        /// Serialized even though it is private; RenameTo can change it while Original keeps its
        /// value.
        /// </summary>
        [ProtoMember(1)]
        private string path = string.Empty;

        [ProtoMember(2)] 
        public string Original;

        private FirstPath()
        {
        }

        internal FirstPath(string name, string org)
        {
            path = name;
            Original = org;
        }

        public string Path => path;

        public override string ToString()
        {
            return Path;
        }

        internal void RenameTo(string p)
        {
            path = p;
        }
    }
}
