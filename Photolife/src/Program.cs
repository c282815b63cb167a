using System;
using Microsoft.UI.Dispatching;

namespace Shell;

internal static class Program
{
	/// <summary>
	/// The start of Photolife. The Windows App SDK is bootstrapped for this unpackaged app by the SDK's
	/// auto-initializer (WindowsPackageType None) before Main runs; Main prepares the UI thread for the
	/// WinUI islands (COM wrappers, a DispatcherQueue, the WinUI application object with its control
	/// resources and metadata) and then runs the WPF application that opens the main window.
	/// </summary>
	[STAThread]
	private static void Main()
	{
		WinRT.ComWrappersSupport.InitializeComWrappers();
		DispatcherQueueController dispatcherQueueController = DispatcherQueueController.CreateOnCurrentThread();
		WinUIApplication winUIApplication = new WinUIApplication();
		winUIApplication.InitializeResources();

		WpfApplication application = new WpfApplication();
		// The messages that the views observe on the UI thread (ObserveOnUI) come on this thread's dispatcher.
		Calretec.BusinessLogic.MessagesExtensions.UIScheduler = System.Reactive.Concurrency.DispatcherScheduler.Current;
		application.InitializeComponent();
		application.Run();

		GC.KeepAlive(winUIApplication);
		GC.KeepAlive(dispatcherQueueController);
	}
}
