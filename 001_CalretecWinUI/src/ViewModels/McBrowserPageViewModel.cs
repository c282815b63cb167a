using System.Collections.Generic;
using Microsoft.UI.Xaml.Media.Imaging;
using uCoreServices;
using uStorage;
using uStorage.Data;

namespace Calretec.WinUI.ViewModels
{
    public class McBrowserPageViewModel : BaseViewModel<McBrowserPage, McBrowserPageViewModel>
    {
        public McBrowserPageViewModel(Type viewType, uState state) : base(viewType, state)
        {
        }

        public Calretec.UI.DriveNode DriveNode => State.SelectedObject as Calretec.UI.DriveNode;

        /// <summary>
        /// Вызывается перед отображением страницы
        /// Используется для синхронизации данных
        /// </summary>
        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            // Nothing is shown unless the selected state object is a DriveNode.
            var curDN = DriveNode;
            if (curDN == null)
                return;

            View.Browser.DriveNode = curDN;
            IEnumerable<RemovableFile> inMc;
            // The memory-card photo list is read while a read session is open. Whether the
            // returned sequence is materialised before the session is disposed depends on
            // Executor.
            using (var sess = new DBSessionRead(uStorage.DB.DBInstance))
            {
                inMc = uStorage.DB.DBInstance.Executor.PhotosFromMemoryCards;
            }
            View.Browser.Init(curDN.Drive, inMc);
        }

        public override void OnNavigatedFrom()
        {
            // Browser resources are released before the base navigation handling runs.
            View.Browser.Finit();
            base.OnNavigatedFrom();
        }
    }
}
