using System;

namespace Calretec.ServiceLocation
{
    /// <summary>
    /// The exception that is thrown when an error occurs during creation of the new instance object.
    /// </summary>
    public class ActivationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActivationException"/> class.
        /// </summary>
        public ActivationException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivationException"/> class with a specified error message supplied. 
        /// </summary>
        /// <param name="message">A message that indicates the casue of the exception.</param>
        public ActivationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivationException"/> class with a specified error message supplied and a reference to the inner exception that is the cause of this exception
        /// </summary>
        /// <param name="message">A message that indicates the casue of the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public ActivationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
