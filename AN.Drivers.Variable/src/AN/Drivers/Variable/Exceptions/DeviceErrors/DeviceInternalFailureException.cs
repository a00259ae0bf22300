/*
 * Serializable exception that carries a message and an optional inner exception. Its constructors
 * are internal, so only this assembly can raise it.
 */
using System;

namespace AN.Drivers.Variable.Exceptions.DeviceErrors
{
    [Serializable]
    class DeviceInternalFailureException : VariableException
    {
        internal DeviceInternalFailureException(string message) : base(message)
        {
        }

        internal DeviceInternalFailureException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
