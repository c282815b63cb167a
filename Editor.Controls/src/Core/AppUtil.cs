namespace Calretec.Core
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    
    /// <summary>
    /// Finds the program, user and temp folders, picks translated files, upgrades saved settings
    /// and starts processes and web links.
    /// </summary>
    public static class AppUtil
    {
        public static void UpdateSettings(IEnumerable<ApplicationSettingsBase> settingsCollection)
        {
            foreach (ApplicationSettingsBase settings in settingsCollection)
            {
                if ((bool)settings["Upgrade"])
                {
                    settings.Upgrade();
                    settings["Upgrade"] = false;
                }
            }

            // The settings folder sits under a per-version folder, so its parent holds one
            // subfolder per version of the program; upgrades must run before those folders are
            // deleted below.
            string rootPath = GetParentDirectory(AppUtil.ConfigDirectory);
            Version.TryParse(Path.GetFileName(AppUtil.ConfigDirectory), out Version currentVersion);

            #region Delete Old Config

            if (Directory.Exists(rootPath))
            {
                // Only folders of older versions (named as a version, 1.0.0.0) are removed. The
                // current one keeps the user.config that Upgrade has just written, as Save below
                // writes only the values changed since they were loaded. The user folders beside
                // them (presets, caches, downloads, reports) stay.
                foreach (string versionDirs in System.IO.Directory.GetDirectories(rootPath))
                {
                    if (Version.TryParse(Path.GetFileName(versionDirs), out Version version) && version < currentVersion)
                    {
                        System.IO.Directory.Delete(versionDirs, recursive: true);
                    }
                }
            }

            #endregion

            // Saving writes the changed values, including the cleared Upgrade flag, so the next
            // start does not upgrade again.
            foreach (ApplicationSettingsBase settings in settingsCollection)
            {
                settings.Save();
            }
        }

        public static string AppDirectory
        {
            get
            {
                return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            }
        }

        public static string AppParentDirectory
        {
            get
            {
                return Directory.GetParent(AppDirectory).FullName;
            }
        }

        private static TempFileManager tempFileManager = new TempFileManager();
        public static TempFileManager TempFileManager
        {
            get { return tempFileManager; }
        }

        public static string TempPath
        {
            get
            {
                return Path.Combine(Path.GetTempPath(), "XenonEditor");
            }
        }

        /// <summary>
        /// For a rooted name, tries "name.en-US.ext", then "name.en.ext", then the plain name; for
        /// a relative name, looks first in the parent of the program folder, then in the program
        /// folder itself.
        /// </summary>
        public static string GetLocalizedFileName(string fileName, bool useDefault = true, bool inParentAppDir = true)
        {
            if (Path.IsPathRooted(fileName))
            {
                string directory = Path.GetDirectoryName(fileName);
                string file = Path.GetFileNameWithoutExtension(fileName);
                string ext = Path.GetExtension(fileName);

                // First try for a full locale code.
                string fullCultureName = CultureInfo.CurrentUICulture.Name;
                string fullCultureFileName = Path.Combine(directory, $"{file}.{fullCultureName}{ext}");
                if (File.Exists(fullCultureFileName))
                {
                    return fullCultureFileName;
                }

                // Next, try for a language code.
                string shortCultureName = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                string shortCultureFileName = Path.Combine(directory, $"{file}.{shortCultureName}{ext}");
                if (File.Exists(shortCultureFileName))
                {
                    return shortCultureFileName;
                }

                // Returns null so a recursive caller can tell "not found" from "fall back to the
                // default".
                if (!useDefault)
                {
                    return null;
                }

                // Finally, return the default, non-localized name.
                return fileName;
            }
            else
            {
                // If we are not trying to use a default, we are being called recursively in the parent,
                // or secondary directory check above, and we cannot rely on not having it checked in the
                // parent directory, so we simply will not check here at all, and save a few checks.
                // If we are going to use the default, do this final application directory check.
                string localizedFileName = null;

                if (inParentAppDir)
                {
                    // Passing false for both flags keeps the recursive call from recursing again
                    // and from returning an unlocalized name.
                    localizedFileName = GetLocalizedFileName(Path.Combine(AppUtil.AppParentDirectory, fileName), false, false);
                }

                if (localizedFileName == null)
                {
                    localizedFileName = GetLocalizedFileName(Path.Combine(AppUtil.AppDirectory, fileName), false, false);
                }

                // If we will use the default, at least glom on to the app directory.
                if (useDefault && localizedFileName == null)
                {
                    // Only this call may return the plain, unlocalized path, always rooted in the
                    // program folder.
                    localizedFileName = GetLocalizedFileName(Path.Combine(AppUtil.AppDirectory, fileName), useDefault, false);
                }
                return localizedFileName;
            }
        }

        /// <summary>
        /// Returns true when either the temp path or the user Temp folder can be written; any
        /// exception yields false.
        /// </summary>
        public static bool CheckForValidTempDirectory()
        {
            bool result = false;
            try
            {
                // See if we can write to the temporary directory...
                string validatedPath = ValidatePath(AppUtil.TempPath);
                if (validatedPath != null)
                {
                    // ...yes, we can.
                    result = true;
                }
                else
                {
                    // ...no, we can't. See if we can write to the user's application data
                    // directory instead.
                    string userPath = GetUserDirectory("Temp");
                    if (userPath != null)
                    {
                        // Points the TMP variable, which Path.GetTempPath and so TempPath read
                        // first, at the user Temp folder in place of the unwritable one.
                        Environment.SetEnvironmentVariable("TMP", userPath);
                        result = true;
                    }
                }
            }
            catch
            {
                // Fail invisibly.
            }
            return result;
        }

        // Opens the URL in whatever browser was selected by the user.
        public static OpenUrlResult OpenUrl(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                return OpenUrlResult.Success;
            }
            catch (Win32Exception e)
            {
                // This error code indicates that the user has no browser configured.
                if (e.ErrorCode == unchecked((int)0x80004005))
                {
                    Process.Start("IExplore.exe", url);
                    return OpenUrlResult.Win32NoBrowser;
                }
                else
                {
                    // This is some other exception, not dealt with suitably here.
                    Process.Start("IExplore.exe", url);
                    return OpenUrlResult.Win32Other;
                }
            }
            catch (Exception)
            {
                // Something else failed - just force use of IExplore.
                Process.Start("IExplore.exe", url);
                return OpenUrlResult.ForceIExplore;
            }
        }

        public static Process RunApp(string appExe, string arguments, EventHandler exitedHandler, bool wait)
        {
            return RunApp(appExe, arguments, exitedHandler, wait, true);
        }

        public static Process RunApp(string appExe, string arguments,
            EventHandler exitedHandler, bool wait, bool defaultStartParameters)
        {
            return RunApp(appExe, arguments, exitedHandler, wait, defaultStartParameters, false);
        }

        /// <summary>
        /// Throws when starting or waiting fails, and throws when a waited process exits nonzero
        /// unless ignoreExitCode is set; without waiting the exit code stays 0, so no exit check
        /// happens.
        /// </summary>
        public static Process RunApp(string appExe, string arguments,
            EventHandler exitedHandler, bool wait, bool defaultStartParameters, bool ignoreExitCode)
        {
            int exitCode = 0;
            Process result;

            try
            {
                result = BeginRunApp(appExe, arguments, defaultStartParameters);
                if (result != null)
                {
                    if (exitedHandler != null)
                    {
                        // Exited is only raised when EnableRaisingEvents is set.
                        result.EnableRaisingEvents = true;
                        result.Exited += exitedHandler;
                    }
                    if (wait)
                    {
                        // EndRunApp disposes the process, so with wait set the returned Process is
                        // already disposed.
                        exitCode = EndRunApp(result);
                    }
                }
            }
            catch (Exception exc)
            {
                // In the event of a thrown exception, make sure to invoke the exited
                // handler, so as to properly shut down the UI, at least.
                if (exitedHandler != null)
                {
                    // The sender is null here because no process object may exist.
                    exitedHandler(null, EventArgs.Empty);
                }
                throw new Exception(string.Format(Properties.StringTable.UnableToRunApp, appExe), exc);
            }

            if (exitCode != 0 && !ignoreExitCode)
            {
                throw new Exception(string.Format(Properties.StringTable.CommandFailedWithExitCode, appExe, exitCode));
            }

            return result;
        }

        public static Process BeginRunApp(string appExe, string arguments)
        {
            return BeginRunApp(appExe, arguments, true);
        }

        public static Process BeginRunApp(string appExe, string arguments, bool defaultStartParameters)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(appExe, arguments);
            // Non-default parameters start the program directly, without the shell and without a
            // console window.
            if (!defaultStartParameters)
            {
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
            }
            return Process.Start(startInfo);
        }

        /// <summary>
        /// Blocks until exit and always disposes the process, even when waiting throws.
        /// </summary>
        public static int EndRunApp(Process process)
        {
            try
            {
                process.WaitForExit();
                return process.ExitCode;
            }
            finally
            {
                process?.Dispose();
            }
        }

        public static string ConfigDirectory
        {
            get
            {
                // Path of the per-user local settings file; its folder name depends on the program
                // version.
                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
                return Path.GetDirectoryName(config.FilePath);
            }
        }

        public static string GetParentDirectory(string path)
        {
            return Directory.GetParent(path).FullName;
        }

        public static string UserAppDataDirectory
        {
            get
            {
                string local = ConfigDirectory;
                // Cuts the path at the last "Local", keeping everything before it; throws if the
                // path holds no "Local".
                return ValidatePath(local.Substring(0, local.LastIndexOf("Local")));
            }
        }

        public static string CalretecDownloadDirectory
        {
            get
            {
                // Two levels above the settings folder, in a shared "Calretec\Download" folder
                // rather than a per-program one.
                return ValidatePath(Path.Combine(GetParentDirectory(GetParentDirectory(ConfigDirectory)), "Calretec", "Download"));
            }
        }

        /// <summary>
        /// The folder sits beside the version folders under the settings root; returns null when it
        /// cannot be created or written.
        /// </summary>
        public static string GetUserDirectory(string name)
        {
            return ValidatePath(Path.Combine(GetParentDirectory(ConfigDirectory), name));
        }

        public static string CacheDirectory
        {
            get
            {
                return GetUserDirectory("Caches");
            }
        }

        public static string ExportPresetDirectory
        {
            get
            {
                return GetUserDirectory("ExportPresets");
            }
        }

        public static string BackdropDirectory
        {
            get
            {
                return GetUserDirectory("Backdrops");
            }
        }

        public static string RenderPresetDirectory
        {
            get
            {
                return GetUserDirectory("RenderPresets");
            }
        }

        public static string CachesDirectory
        {
            get
            {
                return GetUserDirectory("Caches");
            }
        }

        public static string DownloadDirectory
        {
            get
            {
                return GetUserDirectory("Download");
            }
        }

        public static string CrashReportsDirectory
        {
            get
            {
                return GetUserDirectory("CrashReports");
            }
        }

        public static string WarningReportsDirectory
        {
            get
            {
                return GetUserDirectory("WarningReports");
            }
        }

        /// <summary>
        /// Proves write access by creating and deleting a randomly named empty file; returns the
        /// path unchanged on success and null on any failure.
        /// </summary>
        public static string ValidatePath(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
                string checkFileName = Path.Combine(path, Path.GetRandomFileName());
                File.WriteAllText(checkFileName, string.Empty);
                File.Delete(checkFileName);
            }
            catch
            {
                path = null;
            }
            return path;
        }
    }
}
