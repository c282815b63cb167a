using System.Diagnostics;

namespace Calretec.Platform.Win
{
    /// <summary>The programs the user can edit photos with: their names and icons, from the program files.</summary>
    public static class FileAssociations
    {
        /// <summary>A program: its display name and path.</summary>
        public class AssociationDescriptor
        {
            public string AppName { get; set; }

            public string AppPath { get; set; }
        }

        /// <summary>The icons of the programs described so far, by program name.</summary>
        public static IDictionary<string, System.Drawing.Bitmap> Icons { get; } = new Dictionary<string, System.Drawing.Bitmap>();

        /// <summary>The program at a path (its file description, else its file name), or null when there is none.</summary>
        public static AssociationDescriptor GetApplicationDescriptor(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }
            string name = FileVersionInfo.GetVersionInfo(path).FileDescription;
            if (string.IsNullOrWhiteSpace(name))
            {
                name = Path.GetFileNameWithoutExtension(path);
            }
            if (!Icons.ContainsKey(name))
            {
                try
                {
                    using System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(path);
                    Icons[name] = icon?.ToBitmap();
                }
                catch (Exception ex) when (ex is ArgumentException || ex is PlatformNotSupportedException || ex is TypeInitializationException)
                {
                    Icons[name] = null;
                }
            }
            return new AssociationDescriptor { AppName = name, AppPath = path };
        }
    }
}
