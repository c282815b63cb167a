/*
 * Checks two path helpers. FileHelper.GetFileName takes the name after the last separator of
 * either kind. AppUtil.GetLocalizedFileName looks for a copy of a file named after the current UI
 * culture. The second test changes the thread's UI culture and writes into a new temporary folder,
 * and its finally block restores the culture and deletes the folder.
 */
using System;
using System.Globalization;
using System.IO;
using Calretec.Core;
using Calretec.Helpers;
using Xunit;

namespace Editor.Controls.Tests
{
    public class PathHelperTests
    {
        [Fact]
        public void GetFileNameTakesWhatFollowsTheLastSeparator_AndRejectsIllegalCharacters()
        {
            Assert.Equal("b.txt", FileHelper.GetFileName("c:\\a/b.txt"));
            // A path ending in a separator has nothing after it, so the name is an empty string
            // rather than null, while a null path gives null.
            Assert.Equal(string.Empty, FileHelper.GetFileName("c:\\a\\"));
            Assert.Null(FileHelper.GetFileName(null));
            // '|' cannot appear in a file name, so the call throws instead of returning part of
            // the string.
            Assert.Throws<ArgumentException>(() => FileHelper.GetFileName("a|b"));
        }

        [Fact]
        public void ALocalizedFileIsPreferredByFullCultureThenByLanguage()
        {
            CultureInfo saved = CultureInfo.CurrentUICulture;
            string dir = Path.Combine(Path.GetTempPath(), "c002-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
                string name = Path.Combine(dir, "help.html");
                // With no localized copy on disk the default search falls back to the name given,
                // and with useDefault false the same search gives null.
                Assert.Equal(name, AppUtil.GetLocalizedFileName(name));
                Assert.Null(AppUtil.GetLocalizedFileName(name, useDefault: false));

                File.WriteAllText(Path.Combine(dir, "help.de.html"), "");
                Assert.Equal(Path.Combine(dir, "help.de.html"), AppUtil.GetLocalizedFileName(name));

                File.WriteAllText(Path.Combine(dir, "help.de-DE.html"), "");
                // Once both files exist the full culture name wins over the bare language, so the
                // lookup order is de-DE, then de, then the plain name.
                Assert.Equal(Path.Combine(dir, "help.de-DE.html"), AppUtil.GetLocalizedFileName(name));
            }
            finally
            {
                CultureInfo.CurrentUICulture = saved;
                Directory.Delete(dir, true);
            }
        }
    }
}
