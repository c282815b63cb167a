/*
 * Gives commands a CanExecuteChanged event that OnCanExecuteChanged raises on demand with empty
 * arguments, and defines event arguments carrying the command collections that were added and
 * removed.
 */
using System;
using Calretec.Core;

namespace Calretec.Documents.Commands
{
    public partial class Command : DisposableObject, ICommand
    {
        public Command() { }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null check and the
        /// call cannot leave a null delegate to invoke.
        /// </summary>
        public void OnCanExecuteChanged()
        {
            EventHandler canExecuteChanged = this.CanExecuteChanged;
            if (canExecuteChanged == null)
            {
                return;
            }
            canExecuteChanged(this, EventArgs.Empty);
        }
    }
    public class CommandChangedEventArgs : EventArgs
    {
        private ICommandCollection added;
        private ICommandCollection removed;

        public CommandChangedEventArgs(ICommandCollection added, ICommandCollection removed)
        {
            this.added = added;
            this.removed = removed;
        }

        public ICommandCollection Added
        {
            get
            {
                return this.added;
            }
        }

        public ICommandCollection Removed
        {
            get
            {
                return this.removed;
            }
        }
    }
}
