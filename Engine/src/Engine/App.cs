using System;
using System.Windows;
using System.Windows.Threading;
using Calretec.Boost;
using Calretec.Controls;
using Calretec.DesignSurface;
using Calretec.Documents;
using Calretec.Documents.Commands;
using Calretec.Engine;
using Calretec.ServiceLocation;
using Engine.ViewModels;
using Engine.Views;

namespace Engine
{
    /// <summary>
    /// The editor program: builds the services, checks the licence, and shows the main window.
    /// </summary>
    public class App : Application
    {
        private const string ProductName = "Photo Editor";
        private const string BuyUrlSetting = "BuyPageUrl";

        /// <summary>
        /// The program to return to after an edit handed over on the command line ("-editandreturn"
        /// and the "-edit*" switches), or null.
        /// </summary>
        public static string ExitAndReturnTo;

        /// <summary>
        /// Set by "-runloader".
        /// </summary>
        public static bool RunLoaderOnExit;

        private CalretecServiceLocator _serviceLocator;

        public AppHelper Helper { get; private set; }

        /// <summary>
        /// The licence read at start; null until the check has run.
        /// </summary>
        public LicenseInformation LicenseInformation
        {
            get { return Helper == null ? null : Helper.LicenseInformation; }
        }

        [STAThread]
        public static void Main()
        {
            var app = new App();
            app.Run();
        }

        public App()
        {
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            DispatcherUnhandledException += OnDispatcherUnhandledException;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            AppHelper.EnsureSingleInstance(ProductName, this);
            Helper = new AppHelper(ProductName, @"SOFTWARE\" + Globals.Company + @"\Engine", Product.ID_PhotoEditor,
                LocalizedSettingsHelper.GetSetting(BuyUrlSetting), 0);

            // The services the shell view model and the engine look up through ServiceLocator.
            // The view service is registered before the designer service, whose context reads it
            // when it is created.
            _serviceLocator = new CalretecServiceLocator();
            var documentService = new DocumentService();
            var commandService = new CommandService();
            _serviceLocator.RegisterInstance<IDocumentService>(documentService);
            _serviceLocator.RegisterInstance<IViewService>(new ViewService(documentService));
            _serviceLocator.RegisterInstance<ICommandService>(commandService);
            ServiceLocator.SetLocatorProvider(() => _serviceLocator);
            _serviceLocator.RegisterInstance<IDesignerService>(new DesignerService(_serviceLocator));

            var window = new MainWindow(new FreeEditorShellViewModel(), commandService);
            MainWindow = window;
            window.Show();

            // After the main window exists: the helper hooks its window procedure and runs the
            // licence check, which ends the program when it fails.
            Helper.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            if (_serviceLocator != null)
                _serviceLocator.Dispose();
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (Helper != null)
                Helper.OnDispatcherUnhandledException(e);
        }
    }
}
