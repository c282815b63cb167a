using System.Text;
using System.Xml.Linq;

namespace Calretec.BusinessLogic
{
    /// <summary>
    /// The Picasa library of this user (its db3 database of .pmp column files and its contacts):
    /// the files, albums and people it holds.
    /// </summary>
    public class PicasaDatabase
    {
        private const uint PmpMagic = 0x3fcccccd;

        private static string Root => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Google", "Picasa2");

        private static string Db3 => Path.Combine(Root, "db3");

        public List<string> Files { get; } = new List<string>();

        public List<string> Albums { get; } = new List<string>();

        public List<string> Persons { get; } = new List<string>();

        /// <summary>Progress of an import of the library: files looked at of all, their folders, albums and people.</summary>
        public int FilesCount { get; set; }

        public int TotalCount { get; set; }

        public int FoldersCount { get; set; }

        public int AlbumsAddedCount { get; set; }

        public int PersonsAddedCount { get; set; }

        public static bool Exists() => File.Exists(Path.Combine(Db3, "imagedata_filename.pmp"));

        /// <summary>Reads the library; null when it is not there or can't be read.</summary>
        public static PicasaDatabase Load()
        {
            if (!Exists())
            {
                return null;
            }
            try
            {
                var db = new PicasaDatabase();
                db.Files.AddRange(ReadStrings(Path.Combine(Db3, "imagedata_filename.pmp")));
                string albums = Path.Combine(Db3, "albumdata_name.pmp");
                if (File.Exists(albums))
                {
                    db.Albums.AddRange(ReadStrings(albums).Where(n => n.Length > 0));
                }
                string contacts = Path.Combine(Root, "contacts", "contacts.xml");
                if (File.Exists(contacts))
                {
                    db.Persons.AddRange(XDocument.Load(contacts).Descendants("contact")
                        .Select(c => (string)c.Attribute("name")).Where(n => !string.IsNullOrEmpty(n)));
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
        /// A .pmp column of strings: magic, field type, 0x1332, 2, field type, 0x1332, the count,
        /// then the null-terminated strings.
        /// </summary>
        private static List<string> ReadStrings(string path)
        {
            using var reader = new BinaryReader(File.OpenRead(path), Encoding.UTF8);
            if (reader.ReadUInt32() != PmpMagic)
            {
                throw new InvalidDataException("Not a Picasa column file: " + path);
            }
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
            for (uint i = 0; i < count && reader.BaseStream.Position < reader.BaseStream.Length; i++)
            {
                bytes.Clear();
                byte b;
                while (reader.BaseStream.Position < reader.BaseStream.Length && (b = reader.ReadByte()) != 0)
                {
                    bytes.Add(b);
                }
                result.Add(Encoding.UTF8.GetString(bytes.ToArray()));
            }
            return result;
        }
    }

    /// <summary>The Windows Live Photo Gallery database of this user.</summary>
    public class WlpgDatabase
    {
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

        public static bool Exists() => false;

        public static PhototecaDatabase Load() => null;
    }
}
