using System;
using System.IO;

namespace AppSettings
{
    /// <summary>
    /// Where the library lives: its root folder and the database, backup, temporary and face-index
    /// files in it. A root chosen for the next start (RootPathToSwitch) is kept by Save() in a small
    /// file under the user's application data, and taken as the root on the next start.
    /// </summary>
    public static class AppSetting
    {
        private const string DbFileName = "OregonPhotos.BDB";

        private static string rootPath;

        /// <summary>Folder of the per-user application data (holds the saved root choice).</summary>
        public static string AppDataFolder =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Photolife");

        private static string SwitchFile => Path.Combine(AppDataFolder, "library.path");

        /// <summary>The library root; the saved choice, else a folder under the user's pictures.</summary>
        public static string RootPath
        {
            get
            {
                if (rootPath == null)
                {
                    string saved = null;
                    try { if (File.Exists(SwitchFile)) saved = File.ReadAllText(SwitchFile).Trim(); } catch (IOException) { }
                    rootPath = !string.IsNullOrEmpty(saved)
                        ? saved
                        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "Photolife Library");
                }
                return rootPath;
            }
            set => rootPath = value;
        }

        /// <summary>The root to use from the next start on; written by Save().</summary>
        public static string RootPathToSwitch;

        public static string Folder_Db => RootPath;
        public static string DbFile => Path.Combine(Folder_Db, DbFileName);
        public static string DbFileTemp => DbFile + ".tmp";
        public static string DbFileBackUp => DbFile + ".bak";
        public static string DbUsearchIndexFile => Path.Combine(Folder_Db, "faces.usearch");
        public static string Folder_Thumbnails => Path.Combine(Folder_Db, "Thumbnails");

        public static void Save()
        {
            if (string.IsNullOrEmpty(RootPathToSwitch)) return;
            Directory.CreateDirectory(AppDataFolder);
            File.WriteAllText(SwitchFile, RootPathToSwitch);
        }
    }
}
