using System.Collections.Generic;
using System.IO;
using AppSettings;

namespace uCoreServices
{
    /// <summary>
    /// The thumbnail store of the library: one JPEG per object id in the generic, face and person
    /// folders under the library root.
    /// </summary>
    public static class ThumbnailsEngine
    {
        public static string PathGeneric => Path.Combine(AppSetting.Folder_Thumbnails, "Generic");
        public static string PathFaces => Path.Combine(AppSetting.Folder_Thumbnails, "Faces");
        public static string PathPerson => Path.Combine(AppSetting.Folder_Thumbnails, "Persons");

        private static string FileOf(string folder, int id) => Path.Combine(folder, $"{id}.jpg");

        public static string GetThumbnailUrl(int id) => FileOf(PathGeneric, id);

        public static bool ThumbnailExists(int id) => File.Exists(FileOf(PathGeneric, id));

        public static void DeleteThumbnail(int id)
        {
            string file = FileOf(PathGeneric, id);
            if (File.Exists(file)) File.Delete(file);
        }

        /// <summary>Writes the whole stream (from its start when it can seek) as the thumbnail of the id.</summary>
        public static bool WriteThumbnail(Stream stream, int id)
        {
            if (stream == null) return false;
            try
            {
                if (stream.CanSeek) stream.Position = 0;
                Directory.CreateDirectory(PathGeneric);
                using var fs = new FileStream(FileOf(PathGeneric, id), FileMode.Create, FileAccess.Write);
                stream.CopyTo(fs);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        private static Stream Read(string folder, int id)
        {
            string file = FileOf(folder, id);
            if (!File.Exists(file)) return null;
            return new MemoryStream(File.ReadAllBytes(file));
        }

        public static Stream GetThumbnail(int id) => Read(PathGeneric, id);

        public static byte[] GetThumbnailBytes(int id)
        {
            string file = FileOf(PathGeneric, id);
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }

        public static Stream GetFaceThumbnail(int id) => Read(PathFaces, id);

        public static Stream GetPersonThumbnail(int id) => Read(PathPerson, id);

        /// <summary>Writes face chips (face id → JPEG bytes) to the face folder.</summary>
        public static void WriteFaceChips(Dictionary<int, byte[]> chips)
        {
            Directory.CreateDirectory(PathFaces);
            foreach (var chip in chips)
                File.WriteAllBytes(FileOf(PathFaces, chip.Key), chip.Value);
        }
    }
}
