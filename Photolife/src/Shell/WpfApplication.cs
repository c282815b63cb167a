/*
 * The WPF Application that sets up the DI container and shows the main window, and records
 * unhandled exceptions. The constructor subscribes to dispatcher, AppDomain and unobserved-task
 * exceptions. On Startup a ServiceCollection with logging and a singleton MainWindow is built and
 * stored in a static field, then the window is resolved and shown. Both active exception handlers
 * skip OperationCanceledException, send the exception to Sentry, force a compacting garbage
 * collection and write details plus DataContext and database state to the logger. Their logging
 * sits inside a catch that swallows all errors.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Calretec.BusinessLogic;
using uCoreServices;
using uCoreServices.Logger;
using static uStorage.DB;
using WinRT;

namespace Shell;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public sealed partial class WpfApplication : System.Windows.Application
{

    // Field to hold the service provider
    private static IServiceProvider serviceProvider;

    // Public static method to access the service provider
    public static IServiceProvider GetServiceProvider()
    {
        // Null until WpfApplication_Startup has built the provider.
        return serviceProvider;
    }

    // Private static setter for the service provider
    private static void SetServiceProvider(IServiceProvider value)
    {
        serviceProvider = value;
    }

    public WpfApplication()
    {
        // Subscribe to the unhandled exception events
        DispatcherUnhandledException += WpfApplication_DispatcherUnhandledException;
        // Catches exceptions from any thread, not only from the UI dispatcher. This event cannot
        // stop the process from terminating, so the handler can only record the exception.
        AppDomain.CurrentDomain.UnhandledException += WpfApplication_UnhandledException;
        System.Threading.Tasks.TaskScheduler.UnobservedTaskException += WpfApplication_UnobservedTaskException;
    }

    protected override void OnStartup(System.Windows.StartupEventArgs e)
    {
        base.OnStartup(e);
    }

    private void WpfApplication_UnobservedTaskException(object sender, System.Threading.Tasks.UnobservedTaskExceptionEventArgs e)
    {
    }

    private void WpfApplication_UnhandledException(object sender, System.UnhandledExceptionEventArgs e)
    {
        // Cancellations are dropped here without a Sentry report or a log entry.
        if (e.ExceptionObject is OperationCanceledException)
        {
            return;
        }

        var ex = e.ExceptionObject as Exception;
        if (ex != null)
        {
            Sentry.SentrySdk.CaptureException(ex);
        }

        System.Runtime.GCSettings.LargeObjectHeapCompactionMode = System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
        // CompactOnce makes this forced, blocking full collection compact the large object heap as
        // well; after that one collection, the mode goes back to its default.
        System.GC.Collect(2, System.GCCollectionMode.Forced, true, true);

        try
        {
            // A TypeInitializationException is logged without the "Exception:" header, and nothing
            // is written when it has no inner exception.
            if (e.ExceptionObject is System.TypeInitializationException typeException)
            {
                uCoreServices.Logger.Logger.Append(e.ExceptionObject.ToString());
                if (typeException.InnerException != null)
                {
                    uCoreServices.Logger.Logger.Append("  Inner exception:");
                    uCoreServices.Logger.Logger.Append(typeException.InnerException.ToString());
                }
            }
            else if (e.ExceptionObject is Exception exception)
            {
                uCoreServices.Logger.Logger.Append("Exception:");
                uCoreServices.Logger.Logger.Append(exception.ToString());
                if (exception.InnerException != null)
                {
                    uCoreServices.Logger.Logger.Append("  Inner exception:");
                    uCoreServices.Logger.Logger.Append(exception.InnerException.ToString());
                }
                else
                {
                    uCoreServices.Logger.Logger.Append("  No inner exception");
                }
            }
            else
            {
                uCoreServices.Logger.Logger.Append("  Unknown exception:");
                uCoreServices.Logger.Logger.Append(e.ExceptionObject.ToString());
            }
            // Written after every branch above. If reading any of these DataContext or DBInstance
            // values throws, the empty catch drops that line and every line after it.
            uCoreServices.Logger.Logger.Append("LastRawFile: " + DataContext.Instance.LastRawFile + ", ImportedRAWCount: " + DataContext.Instance.ImportedRAWCount.ToString());
            uCoreServices.Logger.Logger.Append("CallStack: " + string.Join("; ", DataContext.Instance.CallStack.ToArray()));
            uCoreServices.Logger.Logger.Append("DBError: " + DBInstance.DBError);
            UnusedPlaceholder3.bs(e.ExceptionObject as Exception);
        }
        catch
        {
        }
    }

    private void WpfApplication_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
        if (e.Exception is OperationCanceledException)
        {
            // Marked handled so a cancellation on the UI thread stops here and is not treated as a
            // crash.
            e.Handled = true;
            return;
        }

        var ex = e.Exception;
        if (ex != null)
        {
            Sentry.SentrySdk.CaptureException(ex);
        }

        System.Runtime.GCSettings.LargeObjectHeapCompactionMode = System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
        System.GC.Collect(2, System.GCCollectionMode.Forced, true, true);

        try
        {
            uCoreServices.Logger.Logger.Append("Unhandled exception:");
            uCoreServices.Logger.Logger.Append(e.Exception.ToString());
            if (e.Exception.InnerException != null)
            {
                uCoreServices.Logger.Logger.Append("  Inner exception:");
                uCoreServices.Logger.Logger.Append(e.Exception.InnerException.ToString());
            }
            else
            {
                uCoreServices.Logger.Logger.Append("  No inner exception");
            }
            uCoreServices.Logger.Logger.Append("LastRawFile: " + DataContext.Instance.LastRawFile + ", ImportedRAWCount: " + DataContext.Instance.ImportedRAWCount.ToString());
            uCoreServices.Logger.Logger.Append("CallStack: " + string.Join("; ", DataContext.Instance.CallStack.ToArray()));
            uCoreServices.Logger.Logger.Append("DBError: " + DBInstance.DBError);
            UnusedPlaceholder3.bs(e.Exception);
        }
        catch
        {
        }

        // Set outside the try, so the exception counts as handled even when logging failed. The
        // dispatcher then keeps running instead of letting the exception end the application.
        e.Handled = true;
    }

    /// <summary>
    /// The provider is stored before MainWindow is resolved, so GetServiceProvider already returns
    /// it while the window is being built.
    /// </summary>
    private void WpfApplication_Startup(object sender, StartupEventArgs e)
    {
        // Create a ServiceCollection instance
        var services = new ServiceCollection();

        // Add logging services
        services.AddLogging(builder =>
        {
        });
        // As a singleton, MainWindow is created the first time it is resolved, and later resolves
        // return the same instance.
        services.AddSingleton<MainWindow>();

        // Build the ServiceProvider
        SetServiceProvider(services.BuildServiceProvider());

        // Resolve and show the main window
        var mainWindow = GetServiceProvider().GetRequiredService<MainWindow>();
        mainWindow.Show();
    }
}
