using System.Drawing.Text;

namespace uPhoto.Controls
{
    /// <summary>The fonts the views draw with.</summary>
    public static class FontManager
    {
        private static readonly string[] IconFonts = { "Segoe Fluent Icons", "Segoe MDL2 Assets" };

        private static bool initialized;

        /// <summary>Loads the list of installed fonts once, at start-up, and logs the icon fonts that are missing.</summary>
        public static void Init()
        {
            if (initialized)
            {
                return;
            }
            initialized = true;
            try
            {
                using var fonts = new InstalledFontCollection();
                var names = new HashSet<string>(fonts.Families.Select(f => f.Name), StringComparer.OrdinalIgnoreCase);
                foreach (string font in IconFonts.Where(f => !names.Contains(f)))
                {
                    uCoreServices.Logger.Logger.Append("Font not installed: " + font);
                }
            }
            catch (Exception ex) when (ex is PlatformNotSupportedException || ex is TypeInitializationException)
            {
                uCoreServices.Logger.Logger.Append("Fonts: " + ex.Message);
            }
        }
    }
}
