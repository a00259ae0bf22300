/*
 * Exception whose message names the rejected command, using the class name that the command passes
 * in.
 */
using System;

namespace Mettler.Driver.Internal.Exceptions
{
    public class CommandNotSupportedByDeviceException : Exception
    {
        public CommandNotSupportedByDeviceException(string command) 
            : base($"The command \"{command}\" is not supported by the connected scale")
        {
        }
    }
}
