using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace Calretec.Boost
{
	/// <summary>
	/// Where the companion programs are installed. Each path comes from the program's entry under
	/// the shell's "App Paths" registry key (machine first, then user); a program that is not
	/// registered gives null.
	/// </summary>
	public static class AppEnvironment
	{
		private const string AppPathsKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\";

		public static string OneSafeBackupPath => FindApp("OneSafeBackup.exe");
		public static string InstaCardsPath => FindApp("InstaCards.exe");
		public static string LauncherPC7Path => FindApp("PhotoClip7Launcher.exe");
		public static string LauncherPC8Path => FindApp("PhotoClip8Launcher.exe");
		public static string PhotoClipPath => FindApp("PhotoClip.exe");
		public static string PhotoDenoisePath => FindApp("PhotoDenoise.exe");
		public static string PhotoEditorPath => FindApp("PhotoEditor.exe");
		public static string PhotoEraserPath => FindApp("PhotoEraser.exe");
		public static string PhotoFocusPath => FindApp("PhotoFocus.exe");
		public static string PhotoMaximizerPath => FindApp("PhotoMaximizer.exe");
		public static string PhotoPrintPath => FindApp("PhotoPrint.exe");

		/// <summary>
		/// True when the file exists and its file version is at least <paramref name="minVersion"/>.
		/// </summary>
		public static bool CheckPathAndVersion(string path, Version minVersion)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
				return false;
			var info = FileVersionInfo.GetVersionInfo(path);
			var version = new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
			return version >= minVersion;
		}

		private static string FindApp(string exeName)
		{
			if (!OperatingSystem.IsWindows())
				return null;
			try
			{
				return (Registry.LocalMachine.GetXValue(AppPathsKey + exeName, null)
					?? Registry.CurrentUser.GetXValue(AppPathsKey + exeName, null)) as string;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
