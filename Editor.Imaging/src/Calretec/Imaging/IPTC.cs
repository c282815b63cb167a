using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging
{
    public class IPTC
    {
        /// <summary>
        /// Source of every query result; it is assigned once, in the constructor.
        /// </summary>
        private BitmapMetadata _metadata;

        /// <summary>
        /// Policies keyed by name; AddPolicy fills it, and a name can be registered only once.
        /// </summary>
        public Dictionary<string, IPTC.Policy> _policies = new Dictionary<string, IPTC.Policy>();
        private List<ExifItem> _exifItems = new List<ExifItem>();

        /// <summary>
        /// Cache of query path to result, filled by GetQuery. The stored value is whatever the
        /// first successful read returned, which includes a substituted default.
        /// </summary>
        private Dictionary<string, object> _queries = new Dictionary<string, object>();

        /// <summary>
        /// This constructor reads queries from the given metadata object.
        /// </summary>
        public IPTC(BitmapMetadata metadata)
        {
            _metadata = metadata;
        }

        /// <summary>
        /// Passes the container format straight to BitmapMetadata, so an unsupported format fails
        /// here, before any policy is added.
        /// </summary>
        public IPTC(string containerFormat)
        {
            _metadata = new BitmapMetadata(containerFormat);
            AddPolicy("IPTC", new string[] { "/app13/irb/iptc/subifd:{uint=0}/Headline", "/app13/irb/iptc/subifd:{uint=0}/ByLine", "/app13/irb/iptc/subifd:{uint=0}/Copyright",
                                                   "/app13/irb/iptc/subifd:{uint=0}/Category"}
                                                 , new string[] { "/app13/irb/iptc/subifd:{uint=0}/Category", "/app13/irb/iptc/subifd:{uint=0}/Copyright", "/app13/irb/iptc/subifd:{uint=0}/ByLine",
                                                     "/app13/irb/iptc/subifd:{uint=0}/Headline"}
                                                 , new string[] {"/app13/irb/iptc/subifd:{uint=0}/Category", "/app13/irb/iptc/subifd:{uint=0}/ByLine",
                                                     "/app13/irb/iptc/subifd:{uint=0}/Headline"});
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if policyName is already registered.
        /// </summary>
        private void AddPolicy(string policyName, IEnumerable<string> readPaths, IEnumerable<string> writePaths, IEnumerable<string> removePaths)
        {
            _policies.Add(policyName, new Policy(policyName, readPaths, writePaths, removePaths));
        }

        /// <summary>
        /// Serves repeat queries from the cache. A null read stores defaultValue, so a later call
        /// with a different default still gets the first one. A thrown read returns defaultValue
        /// without caching, so the path is read again next time.
        /// </summary>
        public object GetQuery(string query, object defaultValue)
        {
            if (_queries.ContainsKey(query))
                return _queries[query];
            try
            {
                var result = _metadata.GetQuery(query) ?? defaultValue;
                _queries.Add(query, result);
                return result;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public object GetQuery(string query)
        {
            // Missing values come back as an empty string rather than null.
            return GetQuery(query, string.Empty);
        }

        public string Author
        {
            get
            {
                // The cast expects the stored ByLine value to be a string.
                return (string)GetQuery("/app13/irb/iptc/subifd:{uint=0}/ByLine", string.Empty);
            }
        }

        public string Copyright
        {
            get
            {
                // This reads the Copyright path.
                return (string)GetQuery("/app13/irb/iptc/subifd:{uint=0}/Copyright", string.Empty);
            }
        }

        /// <summary>
        /// Named set of metadata paths for reading, writing and removal.
        /// </summary>
        public class Policy
        {
            private List<string> _readPaths;
            private List<string> _writePaths;
            private List<string> _removePaths;

            private string _name;

            /// <summary>
            /// Copies each sequence into a new list, so later changes to the caller's arrays do not
            /// affect the policy.
            /// </summary>
            public Policy(string name, IEnumerable<string> readPaths, IEnumerable<string> writePaths, IEnumerable<string> removePaths)
            {
                SetName(name);

                _readPaths = new List<string>(readPaths);
                _writePaths = new List<string>(writePaths);
                _removePaths = new List<string>(removePaths);
            }

            public string Name
            {
                get
                {
                    return _name;
                }
            }

            private void SetName(string v)
            {
                _name = v;
            }

            public ReadOnlyCollection<string> ReadPaths
            {
                get
                {
                    // Each call returns a new read-only wrapper over the internal list, so callers
                    // cannot add or remove paths.
                    return new ReadOnlyCollection<string>(_readPaths);
                }
            }

            public ReadOnlyCollection<string> WritePaths
            {
                get
                {
                    return new ReadOnlyCollection<string>(_writePaths);
                }
            }

            public ReadOnlyCollection<string> RemovePaths
            {
                get
                {
                    return new ReadOnlyCollection<string>(_removePaths);
                }
            }
        }

        public class RawMetadata
        {
            private string _key;

            public RawMetadata() { }
            public string Key
            {
                get
                {
                    return _key;
                }

                set
                {
                    _key = value;
                }
            }

            private object _value;
            public object Value
            {
                get
                {
                    return _value;
                }

                set
                {
                    _value = value;
                }
            }
        }
    }

}
