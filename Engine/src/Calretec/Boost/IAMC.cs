/*
 * Managed wrapper around the native IAMCu.dll content-zone library. All settings live in static
 * fields, so every instance shares and overwrites the same values. The constructor fills in the
 * default local page and, when given a registry key name, the master id. OnInit copies the
 * settings into an IAMCSETTING, starts the library and adds a zone for a window. That window's
 * messages are then passed to OnWinProcIAMC, where a URL-return message creates the native child
 * window, and OnClose shuts the library down.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Calretec.Boost
{
	public class IAMC
	{
		private static string _keyProd, _masterId, _defaultLocalUrl;
		private static int _typeId = 1;
		private static int _countryCode = 16;
		private static string _tag = @"http://www.NetRatingsWeb.com/";
		private static string _Serial = "";
		private static int _priority = 0;

		[DllImport("user32.dll", EntryPoint = "GetClientRect")]
		private static extern bool GetClientRect(IntPtr hWnd, out RECT lpRect);
		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		[DllImport("User32.dll", EntryPoint = "GetDlgItem")]
		private static extern IntPtr GetDlgItem(IntPtr hDlg, int nIDDlgItem);
		public enum DisplayMode
		{
			unknown = 0,
			embedded = 1,
			popup = 2
		}

		/// <summary>
		/// Sequential Unicode layout with strings passed as wide-character pointers; field order is
		/// the order the native side reads, so it must not change.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct IAMCSETTING
		{
			public int nTypeID;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string lpszMasterID;
			public int nCountryCode;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string lpszTag;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string lpszSerial;
			public int nPriority;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string lpszDefaultLocalURL;
			public int nZoneID;
		}
		/// <summary>
		/// Read from the lParam of the URL-return message; code is private, and only msg is
		/// exposed.
		/// </summary>
		public struct IAMMsg
		{
			[MarshalAs(UnmanagedType.LPWStr)]
			public string msg;
			private int code;
		}

		/// <summary>
		/// The entry points use the cdecl convention and Unicode strings; a call throws
		/// DllNotFoundException if IAMCu.dll cannot be loaded.
		/// </summary>
		[DllImport("IAMCu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		public static extern bool StartIAMC();

		[DllImport("IAMCu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		public static extern void ShutDownIAMC();

		[DllImport("IAMCu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		public static extern bool AddIAMCZone(IntPtr hWndParent, ref IAMCSETTING pIAMCSetting);

		[DllImport("IAMCu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		public static extern bool RemoveIAMCZone(int zoneID);

		[DllImport("IAMCu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		public static extern IntPtr CreateIAMCWindow(
			int x, int y, int width, int height,
			IntPtr wndParent,
			uint id,
			IntPtr lparam, int zoneID
			);

		/// <summary>
		/// Library message ids run consecutively from the 0x0F00 base, and OnWinProcIAMC handles
		/// those from 0x0F01 to 0x0F04.
		/// </summary>
		public const int MSG_IAMC_USER = 0x0F00;
		public const int MSG_WEBSERVICE_URL_RETURN = 0x0F01;
		public const int MSG_BEFORE_NAVIGATE_TO_URL = 0x0F02;
		public const int MSG_BEFORE_NEW_WINDOW = 0x0F03;
		public const int MSG_IAMC_WINDOW_DESTROY = 0x0F04;
		static int _zoneID = 0;

		public IAMC()
			: this(null)
		{
		}

		/// <summary>
		/// A null KeyName keeps the current master id and skips the registry.
		/// </summary>
		public IAMC(string KeyName)
		{
			if (_defaultLocalUrl == null)
			{
				_defaultLocalUrl = @"file:///" + Calretec.Core.AppUtil.AppDirectory + "\\" + @"ad\ad.html";
			}
			_keyProd = KeyName;
			if (_keyProd == null)
				return;
			// The key is opened read-only under HKEY_LOCAL_MACHINE; an existing key without a
			// string MasterId value leaves the master id null.
			using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(_keyProd))
			{
				if (key != null)
				{
					_masterId = key.GetValue(@"MasterId", null) as string;
				}
				else
				{
					// A missing key falls back to a fixed master id.
					_masterId = @"YOUR_MASTER_ID";
				}
			}
		}

		/// <summary>
		/// These instance properties read and write the shared static fields, so a change through
		/// any instance affects every IAMC.
		/// </summary>
		public int nTypeID
		{
			get { return _typeId; }
			set { _typeId = value; }
		}
		public string szMasterID
		{
			get { return _masterId; }
			set { _masterId = value; }
		}
		public int nCountryCode
		{
			get { return _countryCode; }
			set { _countryCode = value; }
		}
		public string szTag
		{
			get { return _tag; }
			set { _tag = value; }
		}
		public int nPriority
		{
			get { return _priority; }
			set { _priority = value; }
		}
		public string szLocalURL
		{
			get { return _defaultLocalUrl; }
			set
			{
				_defaultLocalUrl = value;
			}
		}
		public int nZoneID
		{
			get { return _zoneID; }
			set { _zoneID = value; }
		}
		public string szSerial
		{
			get { return _Serial; }
		}
		/// <summary>
		/// The only way to change the serial: true sets it to TRIAL and false to empty, and OnInit
		/// passes it to the library.
		/// </summary>
		public bool trial
		{
			set
			{
				_trial = value;
				_Serial = _trial ? "TRIAL" : "";
			}
			get { return _trial; }
		}

		public string szKeyProd
		{
			get { return IAMC._keyProd; }
			set { IAMC._keyProd = value; }
		}
		/// <summary>
		/// Handle of the native window created on URL return; it is cleared when the library
		/// reports its destruction with a zero lParam.
		/// </summary>
		static IntPtr hIAMCHandle = IntPtr.Zero;
		static IntPtr parentHandle = IntPtr.Zero;
		static bool _trial = false;
		/// <summary>
		/// Returns true for the four library messages it recognises and false for all others, so
		/// the caller can pass those on to default handling.
		/// </summary>
		public bool OnWinProcIAMC(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
		{
			switch (msg)
			{
				case MSG_WEBSERVICE_URL_RETURN:
					{
						IAMMsg message = (IAMMsg)Marshal.PtrToStructure(lParam, typeof(IAMMsg));
						// Only a zero wParam creates the window: a 640 by 480 child at the origin
						// of hwnd, with lParam passed through and zone id 0; exceptions are
						// printed to the console.
						if ((int)wParam == 0)
						{
							try
							{
								hIAMCHandle = CreateIAMCWindow(0, 0, 640, 480, hwnd, 0, lParam, (int)wParam);
							}
							catch (Exception e)
							{
								Console.WriteLine(e);
							}
						}
						return true;
					}
				// Both navigation notices are answered true after reading the Unicode text in
				// lParam.
				case MSG_BEFORE_NAVIGATE_TO_URL:
					{
						string str = Marshal.PtrToStringUni(lParam);
						return true;
					}
				case MSG_BEFORE_NEW_WINDOW:
					{
						string str = Marshal.PtrToStringUni(lParam);
						return true;
					}
				case MSG_IAMC_WINDOW_DESTROY:
					{
						if ((int)lParam == 0)
							hIAMCHandle = IntPtr.Zero;
						return true;
					}
			}
			return false;
		}

		/// <summary>
		/// Sends the current shared settings to the library, StartIAMC first and then AddIAMCZone
		/// for hWnd; any exception is written to the console and not rethrown.
		/// </summary>
		public void OnInit(IntPtr hWnd)
		{
			try
			{
				IAMCSETTING param = new IAMCSETTING();
				param.nTypeID = _typeId;
				param.lpszMasterID = _masterId;
				param.nCountryCode = _countryCode;
				param.lpszTag = _tag;
				param.lpszSerial = _Serial;
				param.nPriority = _priority;
				param.lpszDefaultLocalURL = _defaultLocalUrl;
				param.nZoneID = _zoneID;

				StartIAMC();
				AddIAMCZone(hWnd, ref param);
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
			}
		}

		/// <summary>
		/// Shuts down the whole library rather than a single zone; exceptions are printed and
		/// swallowed.
		/// </summary>
		public void OnClose()
		{
			try
			{
				ShutDownIAMC();
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
			}
		}
	}
}
