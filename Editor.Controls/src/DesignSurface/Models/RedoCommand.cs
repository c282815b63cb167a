using System;
using Calretec.Core.Undo;
using Calretec.DesignSurface.ViewModels;

namespace Calretec.DesignSurface.Models
{
    /// <summary>
    /// Commands the scene to redo the last undone operation.
    /// </summary>
    public class RedoCommand : SceneCommand
    {
        /// <summary>
        /// Creates a new instance of <see cref="RedoCommand"/>.
        /// </summary>
        /// <param name="vm">The <see cref="SceneViewModel"/> that owns this command.</param>
        public RedoCommand(SceneViewModel vm)
            : base(vm)
        {
        }

        private void Command_CanExecuteChanged(object sender, EventArgs e)
        {
            OnCanExecuteChanged();
        }

        #region Command overrides

        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();
        }

        public override bool CanExecute(object parameter)
        {
            // The base class refuses while an undo or redo is in progress, so redo is never
            // started again from inside another undo or redo.
            if (!base.CanExecute(parameter)) {
                return false;
            }

            return ViewModel.Document.CanRedo;
        }

        public override void Execute(object parameter)
        {
            // Any parameter that is not an IUndoUnitContainer is passed on as null.
            ViewModel.Redo(parameter as IUndoUnitContainer);
        }

        #endregion
    }
}
