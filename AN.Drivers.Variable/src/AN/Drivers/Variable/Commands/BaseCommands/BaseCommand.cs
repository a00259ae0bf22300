/*
 * Provides the shared base for device commands. It holds the connection a command runs against,
 * the typed result and the error text, and wraps opening and closing the shared serial driver.
 * Subclasses decide when Execute calls Open and Close. Both helpers log the exception through
 * Trace and rethrow it unchanged, so callers still see the original failure.
 */
using System;
using System.Diagnostics;

using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Driver;
using AN.Drivers.Variable.Enums;
using AN.Drivers.Variable.Exceptions;
using AN.Drivers.Variable.Info;

namespace AN.Drivers.Variable.Commands.BaseCommands
{
    internal abstract class BaseCommand<T> : ICommandWithResult<T>
    {
        public abstract bool HasMultilineResponse { get; }
        public abstract string CommandDescription { get; }
        public abstract DriverCommand DriverCommand { get; }

        public abstract bool Execute();

        public virtual T Result { get; protected set; }
        public IVariableConnection InstrumentConnection { get; }

        /// <summary>
        /// Why the last run failed; null after a success.
        /// </summary>
        public string ErrorMessage { get; internal set; }

        protected BaseCommand(IVariableConnection connection)
        {
            // A null connection fails at construction with CommunicationException, so every
            // command instance holds a connection.
            InstrumentConnection = connection ?? throw new CommunicationException("No connection was provided.");
        }

        protected void Open()
        {
            try
            {
                // The driver is one instance shared by all commands, and it is opened here with
                // this command's port settings.
                SerialJsonDeviceDriver.Instance.Open(InstrumentConnection.PortSettings);
            }
            catch (Exception e)
            {
                Trace.TraceError($@"Error while opening instrument connection. {e}");
                throw;
            }
        }

        protected void Close()
        {
            try
            {
                SerialJsonDeviceDriver.Instance.Close();
            }
            catch (Exception e)
            {
                Trace.TraceError($@"Error while closing instrument connection. {e}");
                throw;
            }
        }
    }
}
