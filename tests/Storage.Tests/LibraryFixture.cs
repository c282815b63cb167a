using System;
using System.IO;
using AppSettings;
using uStorage;
using Xunit;

namespace Storage.Tests
{
    /// <summary>
    /// The library is one object per process (DB.DBInstance); the tests that use it run one after
    /// another in this collection, each on a fresh library in its own folder.
    /// </summary>
    [CollectionDefinition("library", DisableParallelization = true)]
    public class LibraryCollection
    {
    }

    public static class TestLibrary
    {
        /// <summary>Points the library at a new empty folder and opens (creates) it there.</summary>
        public static DB CreateNew()
        {
            string dir = Path.Combine(Path.GetTempPath(), "storage-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            AppSetting.RootPath = dir;
            DB.DropInstances();
            return DB.DBInstance;
        }

        /// <summary>Forgets the open library and opens it again from its files.</summary>
        public static DB Reopen()
        {
            DB.DropInstances();
            return DB.DBInstance;
        }
    }
}

namespace Storage.Tests
{
    using System.Collections.Generic;
    using GraphicProcessor;
    using uCoreServices.BusinessLogic;
    using uCoreServices.FAL;
    using uStorage.Data;

    public static class TestPictures
    {
        /// <summary>The smallest JPEG header a format check recognises.</summary>
        private static readonly byte[] Jpeg = { 0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x10, 0x4A, 0x46, 0x49, 0x46, 0x00, 0x01, 0xFF, 0xD9 };

        /// <summary>
        /// Writes a picture file next to the library (in its folder) and adds it with the given
        /// metadata, as the import does after reading the file. The file holds content, or else a
        /// JPEG header.
        /// </summary>
        public static PictureFile Add(DB db, string name, DateTime taken, IEnumerable<string> keywords = null,
            string camera = "", int rating = 0, string description = "", byte[] thumbnail = null,
            IEnumerable<MetaData_Face> faces = null, MetaData_GPS gps = null, MetaData_IPTC iptc = null, string folder = "photos", byte[] content = null)
        {
            string dir = Path.Combine(AppSetting.RootPath, folder);
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, content ?? Jpeg);
            var meta = new MetaData_GeneralItem
            {
                EXIF_TimeDigitized = taken,
                EXIF_CameraModel = camera,
                Rating = rating,
                Description = description,
                IPTC_Keywords = new List<string>(keywords ?? Array.Empty<string>()),
                Length = Jpeg.Length,
                Faces = new List<MetaData_Face>(faces ?? Array.Empty<MetaData_Face>()),
                GPS = gps,
                IPTC = iptc
            };
            var import = new FileImportResult
            {
                Metadata = meta,
                MemoryStream = new MemoryStream(thumbnail ?? Guid.NewGuid().ToByteArray())
            };
            var file = db.Executor.sAddFile(new FileInfoExt(path), import, out _);
            return file;
        }
    }
}
