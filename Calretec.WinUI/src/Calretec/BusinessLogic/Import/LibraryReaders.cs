/*
 * Reads a user's Picasa data from local application data for import. Load checks that the filename
 * column exists, reads file paths and album names from .pmp column files through ReadStrings, and
 * maps contact ids to names from contacts.xml. It then runs ReadFolder once for each distinct
 * folder of the listed files. ReadFolder parses that folder's .picasa.ini, filling AlbumFiles and
 * Albums and handing each faces line to AddFaces, which fills Faces with centred rectangles. The
 * progress counters start at zero and are left for an import job to fill.
 */
using System.Text;
using System.Xml.Linq;
using GraphicProcessor;

namespace Calretec.BusinessLogic
{
    /// <summary>
    /// The Picasa library of this user (its db3 database of .pmp column files and its contacts):
    /// the files, albums and people it holds.
    /// </summary>
    public class PicasaDatabase
    {
        /// <summary>
        /// ReadStrings rejects any column file whose first four bytes, read little-endian by
        /// BinaryReader, differ from this value.
        /// </summary>
        private const uint PmpMagic = 0x3fcccccd;

        private static string Root => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Google", "Picasa2");

        private static string Db3 => Path.Combine(Root, "db3");

        public List<string> Files { get; } = new List<string>();

        public List<string> Albums { get; } = new List<string>();

        public List<string> Persons { get; } = new List<string>();

        /// <summary>The files of each album, by album name (from the .picasa.ini of the folders).</summary>
        public Dictionary<string, List<string>> AlbumFiles { get; } = new Dictionary<string, List<string>>();

        /// <summary>The named faces of each file, by its path (from the .picasa.ini of the folders).</summary>
        public Dictionary<string, List<MetaData_Face>> Faces { get; } = new Dictionary<string, List<MetaData_Face>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Progress of an import of the library: files looked at of all, their folders, albums and people.</summary>
        public int FilesCount { get; set; }

        /// <summary>
        /// The number of files to be looked at; FilesCount counts up towards it during an import.
        /// </summary>
        public int TotalCount { get; set; }

        public int FoldersCount { get; set; }

        public int AlbumsAddedCount { get; set; }

        public int PersonsAddedCount { get; set; }

        /// <summary>
        /// Only the filename column has to exist; Load treats the album column and the contacts
        /// file as optional.
        /// </summary>
        public static bool Exists() => File.Exists(Path.Combine(Db3, "imagedata_filename.pmp"));

        /// <summary>Reads the library; null when it is not there or can't be read.</summary>
        public static PicasaDatabase Load()
        {
            if (!Exists())
            {
                return null;
            }
            // Errors of these four kinds are logged and give a null result; any other exception
            // reaches the caller.
            try
            {
                var db = new PicasaDatabase();
                // Files must be read first, because the folders whose .picasa.ini files are read
                // later come from these paths.
                db.Files.AddRange(ReadStrings(Path.Combine(Db3, "imagedata_filename.pmp")));
                string albums = Path.Combine(Db3, "albumdata_name.pmp");
                if (File.Exists(albums))
                {
                    // Empty names are dropped; ReadFolder may still append names that appear only
                    // in the ini files.
                    db.Albums.AddRange(ReadStrings(albums).Where(n => n.Length > 0));
                }
                string contacts = Path.Combine(Root, "contacts", "contacts.xml");
                // A contact without an id is keyed by the empty string, and a later contact with
                // the same id replaces the earlier one's name.
                var names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (File.Exists(contacts))
                {
                    foreach (XElement contact in XDocument.Load(contacts).Descendants("contact"))
                    {
                        string name = (string)contact.Attribute("name");
                        if (!string.IsNullOrEmpty(name))
                        {
                            // Persons gets every named contact, including repeated names.
                            db.Persons.Add(name);
                            names[(string)contact.Attribute("id") ?? string.Empty] = name;
                        }
                    }
                }
                // Folders are visited in first-seen order; a path whose directory name is null,
                // such as a drive root, is skipped.
                foreach (string folder in db.Files.Select(Path.GetDirectoryName).Where(f => f != null).Distinct(StringComparer.OrdinalIgnoreCase))
                {
                    db.ReadFolder(folder, names);
                }
                return db;
            }
            catch (Exception ex) when (ex is IOException || ex is InvalidDataException || ex is System.Xml.XmlException || ex is UnauthorizedAccessException)
            {
                uCoreServices.Logger.Logger.Append("Picasa library: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// A folder's .picasa.ini: sections [.album:id] name the albums; a file's section lists its
        /// albums (albums=id,id) and its faces (faces=rect64(hex),contact id;…), the hex holding
        /// left, top, right and bottom as 16-bit fractions of the picture.
        /// </summary>
        private void ReadFolder(string folder, Dictionary<string, string> contactNames)
        {
            string ini = Path.Combine(folder, ".picasa.ini");
            if (!File.Exists(ini))
            {
                return;
            }
            var albumNames = new Dictionary<string, string>();
            var fileAlbums = new List<(string file, string ids)>();
            // Stays null until the first section header, so key lines above it are ignored.
            string section = null;
            foreach (string raw in File.ReadLines(ini))
            {
                string line = raw.Trim();
                // For example, "[IMG_1.jpg]" makes the section "IMG_1.jpg", which is joined to the
                // folder to give the file's path.
                if (line.StartsWith('[') && line.EndsWith(']'))
                {
                    section = line.Substring(1, line.Length - 2);
                    continue;
                }
                // The split is at the first '=', so a value may itself contain '='.
                int eq = line.IndexOf('=');
                if (section == null || eq < 0)
                {
                    continue;
                }
                string key = line.Substring(0, eq);
                string value = line.Substring(eq + 1);
                // For example, the section ".album:ab12" with name=Trip maps id "ab12" to "Trip";
                // the 7 skipped characters are the ".album:" prefix.
                if (section.StartsWith(".album:", StringComparison.Ordinal) && key == "name")
                {
                    albumNames[section.Substring(7)] = value;
                }
                else if (key == "albums")
                {
                    // Albums lines are only collected here and resolved after the whole file is
                    // read, so an album section placed after a file's section still resolves.
                    fileAlbums.Add((Path.Combine(folder, section), value));
                }
                else if (key == "faces")
                {
                    AddFaces(Path.Combine(folder, section), value, contactNames);
                }
            }
            // Album ids are looked up only among this folder's own ini sections; an id not named
            // there is skipped.
            foreach ((string file, string ids) in fileAlbums)
            {
                foreach (string id in ids.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                {
                    if (albumNames.TryGetValue(id, out string name))
                    {
                        if (!AlbumFiles.TryGetValue(name, out List<string> files))
                        {
                            // The first file for a name creates its list and adds the name to
                            // Albums unless the column file already listed it, so Albums holds
                            // each exact name once.
                            AlbumFiles[name] = files = new List<string>();
                            if (!Albums.Contains(name))
                            {
                                Albums.Add(name);
                            }
                        }
                        // A file that names the same album id twice is added to that album's list
                        // twice.
                        files.Add(file);
                    }
                }
            }
        }

        private void AddFaces(string file, string value, Dictionary<string, string> contactNames)
        {
            // Each entry is expected to look like "rect64(hex),contact id", with entries separated
            // by ';'.
            foreach (string face in value.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                int open = face.IndexOf("rect64(", StringComparison.Ordinal);
                int close = face.IndexOf(')');
                int comma = face.LastIndexOf(',');
                // An entry is skipped when rect64( is missing, when the first ')' comes before it,
                // when the last comma comes before that ')', when the contact id is unknown, or
                // when the hex does not parse.
                if (open < 0 || close < open || comma < close
                    || !contactNames.TryGetValue(face.Substring(comma + 1).Trim(), out string name)
                    || !ulong.TryParse(face.Substring(open + 7, close - open - 7), System.Globalization.NumberStyles.HexNumber, null, out ulong rect))
                {
                    continue;
                }
                // Worked example: rect 0x40004000C000C000 gives left and top 0x4000/65535 ≈ 0.25,
                // and right and bottom 0xC000/65535 ≈ 0.75.
                float left = (rect >> 48) / 65535f, top = ((rect >> 32) & 0xFFFF) / 65535f;
                float right = ((rect >> 16) & 0xFFFF) / 65535f, bottom = (rect & 0xFFFF) / 65535f;
                if (!Faces.TryGetValue(file, out List<MetaData_Face> faces))
                {
                    Faces[file] = faces = new List<MetaData_Face>();
                }
                // Continuing the example, the face gets X = Y = 0.5 and W = H ≈ 0.5, a centre and
                // size in picture fractions; Id and PersonId are left for the import's OnRead to
                // set.
                faces.Add(new MetaData_Face { X = (left + right) / 2, Y = (top + bottom) / 2, W = right - left, H = bottom - top, Name = name });
            }
        }

        /// <summary>
        /// A .pmp column of strings: magic, field type, 0x1332, 2, field type, 0x1332, the count,
        /// then the null-terminated strings.
        /// </summary>
        private static List<string> ReadStrings(string path)
        {
            // The using declaration disposes the reader, and with it the file stream, on every
            // return or throw.
            using var reader = new BinaryReader(File.OpenRead(path), Encoding.UTF8);
            if (reader.ReadUInt32() != PmpMagic)
            {
                throw new InvalidDataException("Not a Picasa column file: " + path);
            }
            // Only the magic and this type are compared; the other header fields are read past,
            // and a non-zero type gives an empty list once the header is consumed.
            ushort type = reader.ReadUInt16();
            reader.ReadUInt16();
            reader.ReadUInt32();
            reader.ReadUInt16();
            reader.ReadUInt16();
            uint count = reader.ReadUInt32();
            var result = new List<string>();
            if (type != 0)
            {
                return result;
            }
            var bytes = new List<byte>();
            // Reading stops after count strings or at the end of the stream, whichever comes
            // first; a final string without a terminating zero is still added.
            for (uint i = 0; i < count && reader.BaseStream.Position < reader.BaseStream.Length; i++)
            {
                bytes.Clear();
                byte b;
                while (reader.BaseStream.Position < reader.BaseStream.Length && (b = reader.ReadByte()) != 0)
                {
                    bytes.Add(b);
                }
                // The bytes are collected first and decoded together, so a multi-byte UTF-8
                // character is not split.
                result.Add(Encoding.UTF8.GetString(bytes.ToArray()));
            }
            return result;
        }
    }

    /// <summary>The Windows Live Photo Gallery database of this user.</summary>
    public class WlpgDatabase
    {
        /// <summary>
        /// Only the database file's presence is checked; nothing here reads it.
        /// </summary>
        public static bool Exists() => File.Exists(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft", "Windows Photo Gallery", "Pictures.pd6"));
    }

    /// <summary>
    /// A library of the program's older version. Its place and file layout are held by no part, so
    /// none is found: Exists answers false and Load null.
    /// </summary>
    public class PhototecaDatabase
    {
        public List<object> Files { get; } = new List<object>();

        public List<object> Albums { get; } = new List<object>();

        public List<object> LiveAlbums { get; } = new List<object>();

        public List<object> SmartAlbums { get; } = new List<object>();

        public List<object> Persons { get; } = new List<object>();

        /// <summary>
        /// Both members give fixed results that depend on no file on disk.
        /// </summary>
        public static bool Exists() => false;

        public static PhototecaDatabase Load() => null;
    }
}
