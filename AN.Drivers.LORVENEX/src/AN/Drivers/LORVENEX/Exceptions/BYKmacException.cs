/*
 * Abstract exception base; subclasses pass a message, optionally with the causing exception.
 */
using System;

namespace AN.Drivers.LORVENEX.Exceptions {

    public abstract class BYKmacException : Exception {
        protected BYKmacException(string message)
            : base(message) {

        }

        /// <summary>
        /// Keeps the cause as InnerException.
        /// </summary>
        protected BYKmacException(string message, Exception ex)
            : base(message, ex) {

        }
    }
}
