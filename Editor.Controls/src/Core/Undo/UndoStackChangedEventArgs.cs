using System;

namespace Calretec.Core.Undo
{
    /// <summary>
    /// Defines a change on the undo stack.
    /// </summary>
    public class UndoStackChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The change type.
        /// </summary>
        private UndoStackChangeType changeType;

        /// <summary>
        /// Creates a new instance of <see cref="UndoStackChangedEventArgs"/>.
        /// </summary>
        /// <param name="changeType">The type of change that occured on the stack.</param>
        public UndoStackChangedEventArgs(UndoStackChangeType changeType)
        {
            // The change type is fixed at construction and the payload has no setter, so every
            // handler of one raised event reads the same value.
            this.changeType = changeType;
        }

        /// <summary>
        /// The change that occured on the stack.
        /// </summary>
        public UndoStackChangeType ChangeType
        {
            get { return changeType; }
        }
    }
}
