using Calretec.Core;
using Calretec.Documents.Commands;
using System;

namespace Calretec.Documents
{
    public class CancelEventArgs : EventArgs
    {
        private bool cancel;

        /// <summary>
        /// Starts with the given cancel state; handlers can still change it later.
        /// </summary>
        public CancelEventArgs(bool cancel)
        {
            this.Cancel = cancel;
        }

        /// <summary>
        /// Gets or sets a value that determines whether the event should be canceled.
        /// </summary>
        /// <returns>
        /// true if the event should be canceled; otherwise, false
        /// </returns>
        public bool Cancel { get => cancel; set => cancel = value; }
    }
}
