/*
 * Code-behind for the import view: each button handler reads the current import job from the
 * shared uCoreServices.DataContext singleton. Stop and cancel requests go through JobManager,
 * while discard and confirm are sent to the job itself. The three string fields take their texts
 * from uPhoto resource strings.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Calretec.BusinessLogic.Import;
using Calretec.WinUI.ViewModels;
using uCoreServices;
using uCoreServices.Jobs;

namespace Calretec.WinUI
{
    public sealed partial class ImportingView : ImportingViewProxy
    {
        private string StopImportText = uPhoto.ResourceStrings.Import.Stop_Import;
        private string StartImportText = uPhoto.ResourceStrings.ImportOptions.Start_Import;
        private string CancelText = uPhoto.ResourceStrings.Buttons.Cancel;

        public ImportingView(ImportingViewModel m) : base(m)
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// A null job is ignored, so pressing Stop when no import is running does nothing.
        /// </summary>
        private static void StopImport(Job_Import job)
        {
            if (job != null)
                JobManager.Instance.Stop(job);
        }

        private static void CancelImport(Job_Import job)
        {
            if (job != null)
                JobManager.Instance.Cancel(job);
        }

        private void Control_Stop(object sender, RoutedEventArgs e)
        {
            // The null-conditional yields null when no DataContext instance exists, and StopImport
            // then returns without reaching JobManager.
            StopImport(uCoreServices.DataContext.Instance?.ImportJob);
        }

        private void Control_Cancel(object sender, RoutedEventArgs e)
        {
            CancelImport(uCoreServices.DataContext.Instance?.ImportJob);
        }

        private void Discard_Import(object sender, RoutedEventArgs e)
        {
            // Both null-conditional guards make this a no-op when there is no context or no
            // current import job.
            uCoreServices.DataContext.Instance?.ImportJob?.Discard();
        }

        private void Confirm_Import(object sender, RoutedEventArgs e)
        {
            uCoreServices.DataContext.Instance?.ImportJob?.Confirm();
        }
    }
}
