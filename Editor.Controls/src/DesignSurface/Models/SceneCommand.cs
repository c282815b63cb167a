using System;
using Calretec.Documents.Commands;
using Calretec.DesignSurface.ViewModels;

namespace Calretec.DesignSurface.Models
{
    /// <summary>
    /// Allows commands to modify the <see cref="DocumentModelReference"/>.
    /// </summary>
    public abstract class SceneCommand : Command, IDisposable
    {
        private SceneViewModel viewModel;

        #region Constructors

        /// <summary>
        /// Creates a new <see cref="SceneCommand"/>.
        /// </summary>
        /// <param name="vm">The <see cref="SceneViewModel"/> that owns this command.</param>
        protected SceneCommand(SceneViewModel vm)
        {
            viewModel = vm;
        }

        #endregion

        #region Command overrides

        public override bool CanExecute(object parameter)
        {
            // Every scene command stays disabled while the document is undoing or redoing.
            return !ViewModel.Document.IsUndoingOrRedoing;
        }

        protected override void DisposeManagedResources()
        {
            // Drops the view model reference so the command no longer holds the scene.
            viewModel = null;
            base.DisposeManagedResources();
        }

        #endregion

        protected SceneViewModel ViewModel
        {
            get
            {
                // Checks for disposal before handing out the view model, because it is null after
                // disposal.
                ThrowIfDisposed("ViewModel");
                return viewModel;
            }
        }
    }
}
