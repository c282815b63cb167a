/*
 * Fetches shell icons for files, folders and icon resources in DLLs or executables through Win32
 * calls, and turns them into WPF BitmapImages. Each native icon handle is cloned into a managed
 * Icon and then released with DestroyIcon, so callers only hold managed copies. GetIconImage
 * re-encodes an Icon as PNG in memory for WPF.
 */
using System;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;

namespace Calretec.Controls.Converters
{
	public static class ShellHelper
	{
		/// <summary>
		/// These are SHGetFileInfo flag values: size 0 asks for the large icon and 1 for the small
		/// one, 0x8 says the first argument is an item ID list, and 0x100 requests an icon handle.
		/// 17 is the folder id of the drives folder.
		/// </summary>
		private const uint ShellIconSizeLarge = 0;
		private const uint ShellIconSizeSmall = 1;
		private const uint AttributesPidl = 0x8;
		private const uint AttributesIcon = 0x100;
		private const int CsidlDrives = 17;

		[DllImport("Shell32.dll")]
		public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, int cbFileInfo, uint uFlags);

		[DllImport("shell32")]
		private static extern int SHGetFileInfo(IntPtr pidl, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

	[DllImport("User32.dll")]
		public static extern int DestroyIcon(IntPtr hIcon);

		[DllImport("shell32.dll")]
		private static extern IntPtr ExtractIcon(IntPtr hInst, string lpszExeFileName, int nIconIndex);

		 [DllImport("shell32", CharSet = CharSet.Auto)]
		 private static extern HResult SHGetFolderLocation(IntPtr hwndOwner, int nFolder, IntPtr hToken, int dwReserved, out IntPtr ppidl);

		public static Icon GetSmallIcon(string fileName)
		{
			return GetIcon(fileName, ShellIconSizeSmall);
		}

		public static BitmapImage GetDllSmallIconImage(string path, int index = 0)
		{
			IntPtr handle = ExtractIcon(System.Diagnostics.Process.GetCurrentProcess().Handle, path, index);
			if (handle == IntPtr.Zero) return null;
			// Icon.FromHandle does not own the handle, so the clone must be taken before
			// DestroyIcon frees it.
			var icon = (Icon)Icon.FromHandle(handle).Clone();
			DestroyIcon(handle);
			// The Icon constructor picks the image closest to 16 by 16 from the cloned icon.
			return GetIconImage(new Icon(icon, 16, 16));
		}

		public static BitmapImage GetDllLargeIconImage(string path, int index = 0)
		{
			IntPtr handle = ExtractIcon(System.Diagnostics.Process.GetCurrentProcess().Handle, path, index);
			if (handle == IntPtr.Zero) return null;
			var icon = (Icon)Icon.FromHandle(handle).Clone();
			DestroyIcon(handle);
			return GetIconImage(icon);
		}

		public static BitmapImage GetIconImage(Icon ico)
		{
			if (ico == null) return null;
			Bitmap bitmap = ico.ToBitmap();
			var stream = new System.IO.MemoryStream();
			bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
			var image = new BitmapImage();
			image.BeginInit();
			// Save left the stream position at the end, and without this rewind EndInit would read
			// nothing.
			stream.Seek(0, System.IO.SeekOrigin.Begin);
			image.StreamSource = stream;
			image.EndInit();
			return image;
		}

		public static BitmapImage GetSmallIconImage(string path)
		{
			return GetIconImage(GetSmallIcon(path));
		}

		public static BitmapImage GetLargeIconImage(string path)
		{
			return GetIconImage(GetLargeIcon(path));
		}

		public static Icon GetLargeIcon(string fileName)
		{
			return GetIcon(fileName, ShellIconSizeLarge);
		}

		private static Icon GetIcon(string path, uint size)
		{
			SHFILEINFO shinfo = new SHFILEINFO();
			IntPtr hImgSmall= IntPtr.Zero;
			// A null path or the solution items folder gets the drives folder's icon, looked up by
			// item ID list. If that lookup fails, the method returns null.
			if (path == null || path == SharedResource.SolutionItemsFolder)
			{
				HResult result = SHGetFolderLocation(IntPtr.Zero, CsidlDrives, IntPtr.Zero, 0, out hImgSmall);
				if (result.IsFailure)
				{
					return null;
				}
				SHGetFileInfo(hImgSmall, 0, ref shinfo, (uint)Marshal.SizeOf(shinfo), AttributesPidl | AttributesIcon | size);
			}
			else
			{
				SHGetFileInfo(path, 0, ref shinfo, Marshal.SizeOf(shinfo), AttributesIcon | size);
			}
			// If no icon handle came back, wrapping it throws and the method returns null.
			try
			{
				var icon = (Icon)Icon.FromHandle(shinfo.hIcon).Clone();
				DestroyIcon(shinfo.hIcon);
				return icon;
			}
			catch (Exception)
			{
				return null;
			}
		}


		/// <summary>
		/// Wraps a native HRESULT: negative values are failures, and zero and above are successes.
		/// </summary>
		public struct HResult
		{
			private int value;
			public int Value { get { return value; } }
			public Exception Exception { get { return Marshal.GetExceptionForHR(value); } }
			public bool IsSuccess { get { return value >= 0; } }
			public bool IsFailure { get { return value < 0; } }
		}


		/// <summary>
		/// Mirrors the native file info structure. The fixed 260- and 80-character buffers keep the
		/// marshalled size passed to SHGetFileInfo in step with it.
		/// </summary>
		public struct SHFILEINFO
		{
			public IntPtr hIcon;
			public IntPtr iIcon;
			public uint dwAttributes;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string szDisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
			public string szTypeName;
		}

	}
}
