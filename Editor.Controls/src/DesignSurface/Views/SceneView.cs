/*
 * A document view tied to one scene view model: the constructor registers it as that model's
 * default view (ignored if one is already set), and disposing the view disposes the view model and
 * drops both it and the event router.
 */
using Editor.DesignSurface.Tools;
using Calretec.DesignSurface.ViewModels;
using Calretec.Documents;

namespace Calretec.DesignSurface.Views
{
    public class SceneView : DocumentView
    {
        SceneViewModel viewModel;
        /// <summary>
        /// Set only through the protected setter, so it stays null unless a subclass assigns it.
        /// </summary>
        IEventRouter eventRouter;

        public SceneView(SceneViewModel viewModel) : base(viewModel.Document)
        {
            this.ViewModel = viewModel;
            this.ViewModel.DefaultView = this;
        }

        protected override void DisposeManagedResources()
        {
            this.ViewModel.Dispose();
            this.ViewModel = null;
            this.EventRouter = null;
            base.DisposeManagedResources();
        }

        public SceneViewModel ViewModel
        {
            get
            {
                return this.viewModel;
            }
            protected set
            {
                this.viewModel = value;
            }
        }

        public IEventRouter EventRouter
        {
            get
            {
                return this.eventRouter;
            }
            protected set
            {
                this.eventRouter = value;
            }
        }
    }
}
