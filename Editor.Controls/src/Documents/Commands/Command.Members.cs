namespace Calretec.Documents.Commands
{
    /// <summary>
    /// The ICommand members of Command that the scene and engine commands override.
    /// </summary>
    public partial class Command
    {
        public virtual bool CanExecute(object parameter)
        {
            return !this.IsDisposed;
        }

        public virtual void Execute(object parameter)
        {
        }
    }
}
