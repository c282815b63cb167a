/*
 * Describes SVG clip-art files under the application's media folder and groups them for browsing.
 * A Clipart stores its file path relative to the clip-art root and reads its size from the SVG
 * text the first time Width or Height is asked for. ClipartSource holds one shared instance whose
 * groups are filled by a single directory scan: loose files go into an uncategorized group and
 * each subfolder becomes its own group. Every static lookup triggers that scan, which returns at
 * once when groups already exist, and then queries the shared groups.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using Calretec.Core;
using Calretec.Core.MVVM;

namespace Calretec.Engine.Tools.Behaviors
{
    public class Clipart : IPhotoMontageMedia
    {
        public static string ClipartRoot = Path.Combine(AppUtil.AppDirectory, "MediaFiles", "Cliparts");
        public string UniqueId { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        [JsonIgnore]
        public string FullName { get { return Path.Combine(ClipartRoot, Url); } }
        [JsonIgnore]
        public string Category { get; set; }
        int _width;
        int _height;
        public int Width { get { FillSize(); return _width; } }
        public int Height { get { FillSize(); return _height; } }
        public Clipart() { }
        public Clipart(string uniqueId, string title, string fileName, int width, int height)
        {
            UniqueId = uniqueId;
            Title = title;
            // A rooted path is assumed to lie under ClipartRoot and is cut back to the relative
            // part, e.g. ClipartRoot\animals\cat.svg becomes animals\cat.svg.
            Url = Path.IsPathRooted(fileName) ? fileName.Substring(ClipartRoot.Length + 1) : fileName;
            _width = width;
            _height = height;
        }

        private void FillSize()
        {
            // A zero width means the size is not known yet, so the file is read only until a
            // nonzero width is found.
            if (_width != 0)
                return;

            var str = File.ReadAllText(FullName);
            var start = str.IndexOf("width=\"");
            if (start < 0)
            {
                // Without a width attribute the viewBox is used; its third and fourth numbers are
                // the width and height, so "0 0 24 24" gives 24 by 24.
                var vb = str.IndexOf("viewBox=\"") + 9;
                var parts = str.Substring(vb, str.IndexOf('"', vb) - vb).Split(new[] { ' ', ',', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                _width = (int)Math.Ceiling(ParseLength(parts[2]));
                _height = (int)Math.Ceiling(ParseLength(parts[3]));
                return;
            }
            start += 7;
            var end = str.IndexOf('"', start) - start;
            var wStr = str.Substring(start, end);
            _width = (int)Math.Ceiling(ParseLength(wStr));
            // Height is searched only after the width value, and both are rounded up, so "10.5px"
            // becomes 11.
            start = str.IndexOf("height=\"", start)+8;
            end = str.IndexOf('"', start) - start;
            var hStr = str.Substring(start, end);
            _height = (int)Math.Ceiling(ParseLength(hStr));

        }

        private static double ParseLength(string s)
        {
            // Only the leading number is kept, dropping units such as px, and parsing uses the
            // invariant culture so a decimal point is read the same in every locale.
            var number = System.Text.RegularExpressions.Regex.Match(s, @"^\s*[-+]?(\d*\.)?\d+([eE][-+]?\d+)?").Value;
            return double.Parse(number, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
        }
        [JsonIgnore]
        public BitmapSource Thumbnail
        {
            get
            {
                // The thumbnail is a PNG beside the SVG with the same base name.
                return new BitmapImage(new Uri(FullName.Replace(".svg", ".png")));
            }
        }
        public override string ToString()
        {
            return Title;
        }

    }

    public class ClipartCollection : NotificationObject
    {
        public ClipartCollection(string uniqueId, string title)
        {
            UniqueId = uniqueId;
            Title = title;
            Cliparts = new System.Collections.ObjectModel.ObservableCollection<Clipart>();
        }

        string _uniqueId;
        public string UniqueId { get { return _uniqueId; } private set { _uniqueId = value; } }
        string _title;
        public string Title { get { return _title; } private set { _title = value; } }

        System.Collections.ObjectModel.ObservableCollection<Clipart> _cliparts;
        public System.Collections.ObjectModel.ObservableCollection<Clipart> Cliparts { get { return _cliparts; } private set { _cliparts = value; } }

        public override string ToString()
        {
            return Title;
        }

    }
    public sealed class ClipartSource
    {
        public const string UncategorizedGroupId = "ab8e53fa-ca3d-438f-a884-2f75980f3f5d";
        System.Collections.ObjectModel.ObservableCollection<ClipartCollection> _groups = new System.Collections.ObjectModel.ObservableCollection<ClipartCollection>();
        public ClipartSource() { }
        static readonly object _mediaLock = new object();
        /// <summary>
        /// This single shared instance backs all the static lookups.
        /// </summary>
        static ClipartSource _ms = new ClipartSource();
        public System.Collections.ObjectModel.ObservableCollection<ClipartCollection> Groups
        {
            get { return this._groups; }
        }



        private void RefreshClipartSourceAsync()
        {
            lock (_mediaLock)
            {
                // A non-empty group list means the scan already ran, so later calls do no file
                // work.
                if (_groups.Count > 0)
                    return;
            }
            try
            {
                string root = System.IO.Path.Combine(System.IO.Path.Combine(AppUtil.AppDirectory, "MediaFiles"), "Cliparts");

                // Files directly in the root go into this first group; subfolders are read one
                // level deep, each using the folder name as both id and title.
                _groups.Add(new ClipartCollection(UncategorizedGroupId, "自定义"));
                foreach (string fileName in Directory.GetFiles(root, "*.svg"))
                {
                    var fn = Path.GetFileNameWithoutExtension(fileName);
                    // Id and title are the bare file name, so files with the same name in
                    // different folders share an id.
                    _groups.Last().Cliparts.Add(new Clipart(fn, fn, fileName, 0, 0));
                }
                foreach (string dir in Directory.GetDirectories(root))
                {
                    string uid = Path.GetFileName(dir);
                    _groups.Add(new ClipartCollection(uid, uid));
                    foreach (string fileName in Directory.GetFiles(dir, "*.svg"))
                    {
                        var fn = Path.GetFileNameWithoutExtension(fileName);
                        _groups.Last().Cliparts.Add(new Clipart(fn, fn, fileName, 0, 0));
                    }
                }

            }
            catch (Exception)
            {
            }
            // Scan errors are ignored; if no group was added, a lone uncategorized group is
            // created so the list is not empty.
            if (_groups.Count > 0)
                return;

            _groups.Add(new ClipartCollection(UncategorizedGroupId, "自定义"));


        }

        public static System.Collections.ObjectModel.ReadOnlyObservableCollection<ClipartCollection> GetGroupsAsync()
        {

            _ms.RefreshClipartSourceAsync();

            // The wrapper is read-only but shares the live collection, so later additions show
            // through.
            return new System.Collections.ObjectModel.ReadOnlyObservableCollection<ClipartCollection>(_ms.Groups);
        }

        public static System.Collections.ObjectModel.ReadOnlyCollection<Clipart> GetClipartsAsync()
        {
            _ms.RefreshClipartSourceAsync();

            // Flattens groups in order into a new list, so the result is a snapshot.
            return new System.Collections.ObjectModel.ReadOnlyCollection<Clipart>((from g in _ms.Groups from m in g.Cliparts select m).ToList());
        }
        public static ClipartCollection GetGroupAsync(string uniqueId)
        {
            // Simple linear search is acceptable for small data sets
            _ms.RefreshClipartSourceAsync();
            var matches = _ms.Groups.Where((group) => group.UniqueId == uniqueId);
            // Returns null when no group has the id.
            return matches.Count() > 0 ? matches.First() : null;
        }
        public static Clipart GetClipartAsync(string uniqueId)
        {
            _ms.RefreshClipartSourceAsync();
            var matches = (from g in _ms.Groups from m in g.Cliparts where m.UniqueId == uniqueId select m);
            // When several cliparts share an id, the one in the earliest group and position wins;
            // null when none match.
            return matches.Count() > 0 ? matches.First() : null;
        }
    }
}
