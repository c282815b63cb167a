/*
 * Connects the memory-card browser view to the shared import job and to the database's
 * PhotosFromMemoryCards list. Browser start, stop and cancel events act on
 * DataContext.Instance.ImportJob through JobManager. A started import keeps the browser in
 * importing mode until that job's delete message runs ImportCompleted on the view's dispatcher.
 * Arriving passes the selected drive and list to the browser; leaving calls Finit.
 */
using System.Collections.Generic;
using System.Reactive.Linq;
using Calretec.BusinessLogic;
using Calretec.WinUI.MemoryCardBrowser;
using uCoreServices.Jobs;
using Microsoft.UI.Xaml.Media.Imaging;
using uCoreServices;
using uStorage;
using uStorage.Data;

namespace Calretec.WinUI.ViewModels
{
    public class McBrowserPageViewModel : BaseViewModel<McBrowserPage, McBrowserPageViewModel>
    {
        /// <summary>The memory-card browser's import runs as the import job, which its buttons stop or cancel.</summary>
        public McBrowserPageViewModel(Type viewType, uState state) : base(viewType, state)
        {
            View.Browser.ImportStart += OnImportStart;
            // Stop and cancel act on whatever ImportJob holds when the event fires.
            View.Browser.ImportStop += (s, e) => JobManager.Instance.Stop(DataContext.Instance.ImportJob);
            View.Browser.ImportCancel += (s, e) => JobManager.Instance.Cancel(DataContext.Instance.ImportJob);
        }

        /// <summary>Refused while another import runs; the browser shows its import until the job ends.</summary>
        private bool OnImportStart()
        {
            // A null ImportJob makes the test false, so starting is allowed; false refuses and
            // keeps the mode.
            if (DataContext.Instance.ImportJob?.IsAlive == true)
            {
                return false;
            }
            View.Browser.Mode = McBrowserView.ControlMode.Importing;
            // ImportJob is read as each message arrives; Take(1) ends the subscription after the
            // first match.
            Messages.Instance.Observe<JobStatusDelete>().Where(e => e.job == DataContext.Instance.ImportJob).Take(1)
                .Subscribe(_ => View.DispatcherQueue.TryEnqueue(View.Browser.ImportCompleted));
            return true;
        }

        public Calretec.UI.DriveNode DriveNode => State.SelectedObject as Calretec.UI.DriveNode;

        /// <summary>
        /// Вызывается перед отображением страницы
        /// Используется для синхронизации данных
        /// </summary>
        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            var curDN = DriveNode;
            // If the selected object is not a DriveNode, the browser is not initialised.
            if (curDN == null)
                return;

            View.Browser.DriveNode = curDN;
            IEnumerable<RemovableFile> inMc;
            using (var sess = new DBSessionRead(uStorage.DB.DBInstance))
            {
                inMc = uStorage.DB.DBInstance.Executor.PhotosFromMemoryCards;
            }
            View.Browser.Init(curDN.Drive, inMc);
        }

        public override void OnNavigatedFrom()
        {
            View.Browser.Finit();
            base.OnNavigatedFrom();
        }
    }
}
