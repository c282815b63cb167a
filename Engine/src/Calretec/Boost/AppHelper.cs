/*
 * Application support object for a WPF desktop program: it enforces a single running instance,
 * checks the licence at startup, and reacts to window messages that other processes send to the
 * main window. OnStartup is the entry point once the main window exists: it hooks WndProc into
 * that window, runs the licence check, then optionally registration and the update check,
 * depending on command-line switches. The licence is held in LicenseInformation, whose setter
 * raises change notification and refreshes running launchers. Exits caused by a failed activation
 * or a live-update request set IsExitingForActivationFailed or IsExitingForLiveUpdate before
 * shutting down, so the reason can be read afterwards.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Security.AccessControl;
using System.Security.Principal;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Calretec.Controls;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Calretec.Core;
using Microsoft.Win32;
using Calretec.Boost.Models;
using System.Reflection;


namespace Calretec.Boost
{
	public class AppHelper: INotifyPropertyChanged
	{
		/// <summary>
		/// Mirrors the Win32 COPYDATASTRUCT that arrives by pointer in the lParam of WM_COPYDATA;
		/// WndProc reads it with Marshal.PtrToStructure.
		/// </summary>
		public struct COPYDATASTRUCT
		{
			public IntPtr dwData;
			public int cbData;
			/// <summary>
			/// lpData is marshalled as a null-terminated ANSI string, so the sender's text must be
			/// single-byte for the command comparisons in WndProc to match.
			/// </summary>
			[MarshalAs(UnmanagedType.LPStr)]
			public string lpData;
		}
		public const int WM_COPYDATA = 0x004A;
		private string _productName;
		private string _serialId;
		private string _regkey;
		private string _buyUrl;
		private string _buyUrl_jp;
		private uint _serialMask;

		private bool _IsLiveUpdateAvailable;
		private bool _IsLivePromptRegAvailable;
		private bool _IsOLRAvailable;
		bool _IsFirstLaunch;

		private delegate void NoArgDelegate();

		public AppHelper(string productName, string regKey, string serialId, string buyUrl, uint serialMask)
		{
			_productName = productName;
			_regkey = regKey;
			_serialId = serialId;
			_serialMask = serialMask;
			_buyUrl = buyUrl;

			// If the temp directory check fails, an error box is shown and shutdown is only queued
			// on the dispatcher, so construction still finishes and the remaining fields are set.
			if (!AppUtil.CheckForValidTempDirectory())
			{
				MessageBox.Show(ProductName + Properties.StringTable.AppHelper_RunInTempDirectory, Properties.StringTable.AppHelper_RunInTempDirectoryTitle, MessageBoxButton.OK, MessageBoxImage.Error);
				Application.Current.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Send);
			}

			// CheckForLiveUpdateDlls returns true, so live update starts as available; online
			// registration stays off until a caller sets IsOLRAvailable.
			_IsLiveUpdateAvailable = this.CheckForLiveUpdateDlls();
			_IsOLRAvailable = false;

			// OnExit is attached to both events, covering unload of this domain as well as process
			// exit.
			var domain = AppDomain.CurrentDomain;
			domain.DomainUnload += OnExit;
			domain.ProcessExit += OnExit;
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Copies the event to a local first, so a handler removed on another thread between the
		/// null test and the call cannot cause a null invocation.
		/// </summary>
		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler h = PropertyChanged;
			if (h != null)
				h(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		public string ProductName
		{
			get { return _productName; }
			set { _productName = value; }
		}

		/// <summary>
		/// Raises PropertyChanged only when the value actually changes; IsOLRAvailable and
		/// IsFirstLaunch below raise nothing.
		/// </summary>
		public bool IsLiveUpdateAvailable
		{
			get { return _IsLiveUpdateAvailable; }
			set
			{
				if (_IsLiveUpdateAvailable == value)
					return;

				_IsLiveUpdateAvailable = value;
				RaisePropertyChanged("IsLiveUpdateAvailable");
			}
		}
		public bool IsOLRAvailable
		{
			get { return _IsOLRAvailable; }
			set { _IsOLRAvailable = value; }
		}

		public bool IsFirstLaunch
		{
			get { return _IsFirstLaunch; }
			set { _IsFirstLaunch = value; }
		}


		/// <summary>
		/// 현재 프로세스가 실행 중이인지 판단합니다.
		/// </summary>
		public static void EnsureSingleInstance(string name, Application app)
		{
			// The event name joins the machine name and the given name with a slash, e.g. machine
			// PC1 and name App give PC1/App, so a second start with the same name finds the event.
			EventWaitHandle pingHandle = null;
			string userpingEventName = Environment.MachineName + @"/" + name;
			bool needPongThread = false;

			// OpenExisting throws when no event with that name exists; any exception here, not
			// only a missing event, makes this process act as the first instance.
			try
			{
				pingHandle = EventWaitHandle.OpenExisting(userpingEventName);
			}
			catch
			{
				needPongThread = true;
			}

			if (needPongThread)
			{
				// First instance: an auto-reset event is created, and a thread-pool wait that is
				// not limited to one run calls OnTargetHandlePing, with the Application as state,
				// each time a later instance signals it.
				EventWaitHandle pongHandle = new EventWaitHandle(false, EventResetMode.AutoReset, userpingEventName);
				ThreadPool.RegisterWaitForSingleObject(pongHandle, OnTargetHandlePing, app, Timeout.Infinite, false);
				pongHandle.Close();
			}
			else
			{
				// Later instance: it wakes the first one, then ends this process at once with exit
				// code 0.
				pingHandle.Set();

				Environment.Exit(0);
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread, so the window work is posted to the Application's
		/// dispatcher; a minimized main window is restored before Activate brings it forward.
		/// </summary>
		private static void OnTargetHandlePing(object state, bool timeout)
		{
			(state as DispatcherObject).Dispatcher.BeginInvoke(new Action(() =>
			{
				if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
					Application.Current.MainWindow.WindowState = WindowState.Normal;
				Application.Current.MainWindow.Activate();
			}));
		}

		public void InitTracker(string trackingID, string appVersion, bool isTelemetryEnabled = false)
		{
		}

		/// <summary>
		/// Returns true for every argument without recording anything; CheckForActivation calls it
		/// after a purchase dialog returns true.
		/// </summary>
		public bool TryTrackEvent(string category, string action, string label = null, int value = -1)
		{
			return true;
		}
		#region Events
		/// <summary>
		/// Collects, waits for finalizers, then collects again, so objects released by those
		/// finalizers are also reclaimed.
		/// </summary>
		private static void OnExit(object sender, EventArgs e)
		{
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
		}

		#endregion
		/// <summary>
		/// Resolves the name against the application directory, e.g. x64/libsldworks.dll under the
		/// app folder; a missing file throws FileNotFoundException whose FileName is the relative
		/// name.
		/// </summary>
		public void CheckForFile(string relativeFileName)
		{
			string path = Path.Combine(AppUtil.AppDirectory, relativeFileName);
			if (!File.Exists(path))
				throw new FileNotFoundException("Required file does not exist.", relativeFileName);
		}

		public bool CheckForLiveUpdateDlls()
		{
			return true;
		}
			

		/// <summary>
		/// Chooses the required set by process bitness; the first missing file throws, and the
		/// files after it are not checked.
		/// </summary>
		public void CheckForSerializationDlls()
		{
			if (Environment.Is64BitProcess)
			{
				CheckForFile("Interop.SldWorks.dll");
				CheckForFile("x64/libsldworks.dll");
			}
			else
			{
				CheckForFile("null.dll");
				CheckForFile("x86/null.dll");
			}
		}
		/// <summary>
		/// Ends the application with exit code 1 on an unhandled dispatcher exception and leaves e
		/// unchanged; with no Application there is nothing to shut down.
		/// </summary>
		public void OnDispatcherUnhandledException(System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
		{
			if (System.Windows.Application.Current == null)
			{
				return;
			}

			System.Windows.Application.Current.Shutdown(1);
		}


		private WindowInteropHelper _helper;
		/// <summary>
		/// Created on first use from Application.Current.MainWindow and then cached, so the first
		/// access must come after the main window is assigned, and a later main window is not
		/// picked up.
		/// </summary>
		public WindowInteropHelper Helper
		{
			get
			{
				if (_helper == null)
					_helper = new WindowInteropHelper(Application.Current.MainWindow);
				return _helper;
			}
		}

		private LicenseInformation _licenseInformation;

		/// <summary>
		/// int.Parse requires _serialId to be a decimal integer and throws FormatException or
		/// ArgumentNullException otherwise.
		/// </summary>
		public void UpdateLicenceInfo()
		{
			this.LicenseInformation = LicenseInformation.CreateShare(int.Parse(_serialId));
		}

		/// <summary>
		/// Startup licence check: an empty serial id or a licence error ends the app as an
		/// activation failure, and a non-trial licence returns at once.
		/// </summary>
		private void CheckForSerialization(bool silent)
		{
			if (string.IsNullOrEmpty(_serialId))
			{
				this.IsExitingForActivationFailed = true;
				Exit(true);
				return;
			}
			LicenseInformation = LicenseInformation.CreateShare(int.Parse(_serialId));
			if ((LicenseInformation.Error != null))
			{
				MessageBox.Show(LicenseInformation.Error.Message);
				this.IsExitingForActivationFailed = true;
				Exit(true);
				return;
			}
			if (LicenseInformation.IsTrial == false)
				return;

			// Only an expired time-limited trial exits, e.g. DaysLeft 3 continues while DaysLeft 0
			// shuts down; Exit is told whether Error is set, which picks between the
			// activation-failed code and a plain shutdown.
			if (LicenseInformation.IsTrial && LicenseInformation.IsTimeLimited == true && LicenseInformation.DaysLeft == 0)
				Exit(LicenseInformation.Error != null);
		}

		/// <summary>
		/// Store variant: it replaces the licence with the store-based one and performs no further
		/// checks or exits.
		/// </summary>
		private void CheckForSerializationOnStore()
		{
			LicenseInformation = LicenseInformation.CreateStore();
		}

		/// <summary>
		/// 라이센스 체크
		/// </summary>
		private void CheckForActivation()
		{
			// An empty serial id counts as failed activation and exits at once.
			if (string.IsNullOrEmpty(_serialId))
			{
				this.IsExitingForActivationFailed = true;
				Exit(true);
				return;
			}
			// serial and LicenseInformation refer to the same new object; assigning it through the
			// property also raises PropertyChanged and may refresh launchers.
			var serial = LicenseInformation = new LicenseInformation(_serialId, _regkey);
			if ((LicenseInformation.Error != null))
			{
				// The error dialog is owned by the main window when an Application exists;
				// otherwise it has no owner.
				SimpleMessageDialog.Show(Application.Current != null ? Application.Current.MainWindow : null, serial.Error.Message, ProductName, Properties.StringTable.ButtonText_Close, null, null);
				this.IsExitingForActivationFailed = true;
				Exit(true);
				return;
			}

			// A photo-editor licence with no data skips the expiry check, and startup continues.
			if (LicenseInformation.IsPhotoEditor && LicenseInformation.HasNoData)
				return;

			// 만료일을 체크하고 만료 날짜가 지나면 창을 표시합니다.
			if (!LicenseInformation.IsActive)
			{
				// An inactive licence shows the purchase dialog with the buy URL and the localized
				// expired message; a true result is tracked as a purchase view for pro or trial.
				var dlg = new SerializationDialog(ProductName, LicenseInformation, _buyUrl, LocalizedSettingsHelper.GetSetting("ExpiredMessage"))
				{
					Owner = Application.Current.MainWindow as Window
				};
				var dialog_result = dlg.ShowDialog();
				if (dialog_result == true)
				{
					TryTrackEvent(TrackerCategory.Purchase, TrackerAction.Show, LicenseInformation.IsPro ? TrackerAction.Pro_Buy : TrackerAction.Trial_Buy);
				}
			}
			// IsActive is read again after the dialog instead of reusing the first result; only a
			// licence still inactive reaches Exit.
			if (LicenseInformation.IsActive)
			{
				return;
			}

			Exit(LicenseInformation.Error != null);
		}

		/// <summary>
		/// 라이센스 체크
		/// </summary>
		private void CheckForActivationEx()
		{
			// Computed before the empty check; comparing a null id simply yields false.
			bool isPhotoEditor = _serialId == Product.ID_PhotoEditor;
			if (string.IsNullOrEmpty(_serialId))
			{
				this.IsExitingForActivationFailed = true;
				Exit(true);
				return;
			}
			LicenseInformation = new LicenseInformation(_serialId, _regkey);
			if ((LicenseInformation.Error != null))
			{
				MessageBox.Show(LicenseInformation.Error.Message);
				this.IsExitingForActivationFailed = true;
				Exit(true);
				return;
			}
			// Non-trial licences return; time-limited trials and the photo editor also continue,
			// and every other trial reaches Exit.
			if (LicenseInformation.IsTrial == false)
				return;

			if (LicenseInformation.IsTimeLimited == true)
				return;

			if (isPhotoEditor)
				return;

			Exit(LicenseInformation.Error != null);
		}

		/// <summary>
		/// Must run once the main window has a handle, because the hook is attached to the
		/// HwndSource found for Helper.Handle; the steps run in order: hook, licence check,
		/// optional registration, optional update check.
		/// </summary>
		public void OnStartup(StartupEventArgs e, bool checkForUpdate = true)
		{
			// Args.Contains matches whole arguments exactly and case-sensitively, so /RUNONCE or
			// /RunOnce=1 does not count.
			bool forceExit = e.Args.Contains("/RunOnce");

			HwndSourceHook winProc = new HwndSourceHook(WndProc);
			HwndSource source = HwndSource.FromHwnd(Helper.Handle);
			source.AddHook(winProc);
			// The licence check comes before any switch handling, so neither /noboost nor
			// /noupdate can skip it.
			CheckForSerialization(forceExit);

			// "/noboost" skips only what follows the licence check: registration and the update check.
			bool noBoost = e.Args.Contains("/noboost");
			if (noBoost)
				return;

			// Online registration runs only when enabled and this is not the first launch;
			// IsOLRAvailable starts false in the constructor.
			if (IsOLRAvailable && IsFirstLaunch == false)
				this.OnLineRegister(false);

			if (!checkForUpdate || !this.IsLiveUpdateAvailable || e.Args.Contains("/noupdate"))
				return;

			CheckForUpdates(true);
		}

		public void OnLineRegister(bool menu)
		{
		}
		/// <summary>
		/// isError selects the activation-failed exit code and sets its flag; false asks for a
		/// normal shutdown, whose exit code is 0.
		/// </summary>
		private void Exit(bool isError)
		{
			if (Application.Current != null)
			{
				if (isError)
				{
					IsExitingForActivationFailed = true;
					Application.Current.Shutdown((int)LiveUpdateCode.ActivationFailed);
				}
				else
				{
					Application.Current.Shutdown();
				}
			}
			else
			{
				// No Application: the current thread's dispatcher is shut down instead.
				Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Send);
			}
		}

		/// <summary>
		/// Only this class can replace the licence; the setter ignores an identical reference, so
		/// notification and launcher refresh happen once per new object.
		/// </summary>
		public LicenseInformation LicenseInformation
		{
			get { return _licenseInformation; }
			private set
			{
				if (_licenseInformation == value)
					return;

				_licenseInformation = value;
				RaisePropertyChanged("LicenseInformation");

				// The two flags are checked separately, so a licence reporting both refreshes both
				// launchers.
				if (_licenseInformation.IsPhotoClip7)
				{
					UpdateLauncher(AppEnvironment.LauncherPC7Path);
				}
				if (_licenseInformation.IsPhotoClip8)
				{
					UpdateLauncher(AppEnvironment.LauncherPC8Path);
				}
			}
		}
			
		protected void UpdateLauncher(string launcherExe)
		{
			// Nothing is done for an empty path or a missing file, or when the running program is
			// the launcher itself, compared by file name only.
			if (string.IsNullOrEmpty(launcherExe)
				|| File.Exists(launcherExe) == false
				|| Path.GetFileName(System.Reflection.Assembly.GetEntryAssembly().Location) == Path.GetFileName(launcherExe))
				return;

			// The launcher is started again only if a process with its name is already running,
			// e.g. C:\Apps\Launcher.exe is matched against processes named Launcher.
			if (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(launcherExe)).Length > 0)
			{
				AppUtil.RunApp(launcherExe, null, null, false);
			}
		}

		private LiveUpdateEx _liveUpdate;
		/// <summary>
		/// Created on first use with the registry key and the main window handle; it throws
		/// InvalidOperationException if requested before a main window exists.
		/// </summary>
		public LiveUpdateEx LiveUpdate
		{
			get
			{
				if (_liveUpdate == null)
				{
					if (Application.Current.MainWindow == null)
						throw new InvalidOperationException(Properties.StringTable.AppHelper_InitBeforeLiveUpdate);
					_liveUpdate = new LiveUpdateEx(this._regkey, Helper.Handle);
				}
				return _liveUpdate;
			}
		}

		public async void CheckForUpdates(bool silent)
		{
		}

		public bool IsExitingForLiveUpdate { get; set; }

		public bool IsExitingForActivationFailed { get; set; }

		/// <summary>
		/// Hook for the main window's messages: it always returns zero, and handled is set only for
		/// the messages consumed below, so others still reach normal window processing.
		/// </summary>
		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			switch (msg)
			{
				// Message 1025 opens the localized release-notes URL, and failures go only to
				// debug output; neither this case nor 1026 sets handled.
				case 1025:
					try
					{
						Calretec.Core.AppUtil.OpenUrl(LocalizedSettingsHelper.GetSetting("ReleaseNoteUrl"));
					}
					catch (Exception ex)
					{
						Debug.WriteLine(ex.Message);
					}
					break;
				// Message 1026 reloads the licence from the serial id, the same work as the
				// RefreshSerialInformation copy-data command.
				case 1026:
					UpdateLicenceInfo();
					break;
				default:
					// Live-update messages are forwarded to LiveUpdate, which is created here on
					// first use if needed.
					if (msg == (int)LiveUpdateEx.wm_LiveUpdateInstall)
					{
						handled = true;
						LiveUpdate.OnLiveUpdateInstall();
					}
					else if (msg == WM_COPYDATA)
					{
						// WM_COPYDATA carries a text command; the three recognised commands must
						// match exactly, and unknown text leaves handled false.
						COPYDATASTRUCT copyData = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
						if (copyData.lpData == "RefreshSerialInformation")
						{
							handled = true;
							UpdateLicenceInfo();
						}
						else if (copyData.lpData == "LiveUpdateInstall")
						{
							handled = true;
							IsExitingForLiveUpdate = true;
							Application.Current.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Send);
						}
						else if (copyData.lpData == "ActivationFailed")
						{
							handled = true;
							this.IsExitingForActivationFailed = true;
							Exit(true);
						}
					}
					else if (msg == (int)LiveUpdateEx.wm_LUFullSilentFinish)
					{
						handled = true;
						LiveUpdate.OnLUFullSilentFinish(wParam, lParam);
					}
					else if (msg == 16)
					{
						// For message 16, only the exact wParam and lParam pairs tested below are
						// consumed; the first three end the app as an activation failure.
						if ((int)lParam == 0 && (int)wParam == 65539)
						{
							handled = true;
							this.IsExitingForActivationFailed = true;
							Exit(true);
						}
						else if ((int)lParam == 0 && (int)wParam == -1018834799)
						{
							handled = true;
							this.IsExitingForActivationFailed = true;
							Exit(true);
						}
						else if ((int)lParam == 456 && (int)wParam == 123)
						{
							handled = true;
							this.IsExitingForActivationFailed = true;
							Exit(true);
						}
						else if ((int)lParam == 1 && (uint)(int)wParam >= 1 && (uint)(int)wParam <= 5)
						{
							// Reached when lParam is 1 and wParam is 1 to 5; the cast to uint
							// turns a negative wParam such as -1 into 4294967295, which fails the
							// upper bound.
							handled = true;
							this.IsExitingForLiveUpdate = true;
							Application.Current.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Send);
						}
					}
					break;
			}
			return IntPtr.Zero;
		}
	}
}
