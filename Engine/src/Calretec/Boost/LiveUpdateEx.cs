using System;
using System.Runtime.InteropServices;

namespace Calretec.Boost
{
	/// <summary>
	/// Stand-in for the live-update component (no updater ships with this build): it registers
	/// the two window messages the updater sends, so <see cref="AppHelper"/> can recognise them,
	/// and installs nothing.
	/// </summary>
	public class LiveUpdateEx
	{
		public static readonly uint wm_LiveUpdateInstall = RegisterMessage("LiveUpdateInstall");
		public static readonly uint wm_LUFullSilentFinish = RegisterMessage("LUFullSilentFinish");

		private readonly string _regKey;
		private readonly IntPtr _hwnd;

		public LiveUpdateEx(string regKey, IntPtr hwnd)
		{
			_regKey = regKey;
			_hwnd = hwnd;
		}

		public void OnLiveUpdateInstall()
		{
		}

		public void OnLUFullSilentFinish(IntPtr wParam, IntPtr lParam)
		{
		}

		private static uint RegisterMessage(string name)
		{
			return OperatingSystem.IsWindows() ? RegisterWindowMessage(name) : 0;
		}

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern uint RegisterWindowMessage(string lpString);
	}
}
