namespace Calretec.Documents.Commands
{
    /// <summary>
    /// Holds the command targets of the open views; the newest target is asked first.
    /// </summary>
    public class CommandService : ICommandService
    {
        private readonly List<ICommandTarget> targets = new List<ICommandTarget>();

        public void AddTarget(ICommandTarget target)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            if (!this.targets.Contains(target))
                this.targets.Add(target);
        }

        public void RemoveTarget(ICommandTarget target)
        {
            this.targets.Remove(target);
        }
    }
}
