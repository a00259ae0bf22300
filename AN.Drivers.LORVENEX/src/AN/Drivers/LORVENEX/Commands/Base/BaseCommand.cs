using System;
using System.Diagnostics;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;

namespace AN.Drivers.LORVENEX.Commands.Base
{
    /// <summary>
    ///     Base class for a command
    /// </summary>
    public abstract class BaseCommand : ICommand
    {
        /// <summary>
        ///     The number of trials that the driver will apply before a command or connection to instrument fails.
        /// </summary>
        protected readonly int CommandTrials;

        /// <summary>
        ///     Gets the command description.
        /// </summary>
        /// <value>
        ///     The command description.
        /// </value>
        public abstract string CommandDescription { get; }

        /// <summary>
        ///     Gets the driver command.
        /// </summary>
        /// <value>
        ///     The driver command.
        /// </value>
        public abstract DriverCommand DriverCommand { get; }

        /// <summary>
        ///     Executes the command on the instrument.
        /// </summary>
        public abstract void Execute();

        /// <summary>
        ///     Initializes a new instance of the <see cref="BaseCommand" /> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="commandTrials">The command trials.</param>
        /// <exception cref="BYKConnectionException">
        ///     Connection was not set, use Driver.Connect to initialize the connection with
        ///     the device.
        /// </exception>
        protected BaseCommand(BYKConnection connection, int commandTrials)
        {
            // The retry count is stored as given; subclasses pass it to the native calls that
            // accept a trial count.
            CommandTrials = commandTrials;
            // A null connection is rejected when the command is built, so every command can rely
            // on InstrumentConnection being set.
            InstrumentConnection = connection ?? throw new BYKConnectionException("Connection was not set, use Driver.Connect to initialize the connection with the device.");
        }

        /// <summary>
        ///     Gets the instrument connection state.
        /// </summary>
        /// <value>
        ///     The instrument connection.
        /// </value>
        public BYKConnection InstrumentConnection { get; }

        /// <summary>
        ///     Opens the specified instrument handle.
        /// </summary>
        /// <param name="instrumentHandle">The instrument handle.</param>
        /// <exception cref="BYKConnectionException">Could not open connection to instrument driver</exception>
        protected void Open(ref int instrumentHandle)
        {
            try
            {
                // Only one connection may be open on the shared NativeWrapper instance at a time.
                // A second Open is refused rather than reusing the existing handle.
                if (NativeWrapper.Instance.ConnectionIsOpen)
                {
                    throw new BYKConnectionException("Open command is called while the connection is already open.");
                }

                // The handle is written back through ref, so the caller holds it for Close even if
                // a later step throws.
                NativeWrapper.Instance.Open(InstrumentConnection, ref instrumentHandle);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error while opening instrument connection.");
                // Every failure here, including the already-open case above, reaches the caller as
                // BYKConnectionException with the original exception inside.
                throw new BYKConnectionException("Could not open connection to instrument driver", ex);
            }
        }

        /// <summary>
        ///     Closes the specified instrument handle.
        /// </summary>
        /// <param name="instrumentHandle">The instrument handle.</param>
        /// <exception cref="BYKConnectionException">Could not open connection to instrument driver</exception>
        protected void Close(int instrumentHandle)
        {
            try
            {
                // Close does nothing when no connection is open, so finally blocks can call it
                // after a failed Open while the handle is still 0.
                if (NativeWrapper.Instance.ConnectionIsOpen)
                {
                    NativeWrapper.Instance.Close(instrumentHandle);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error while opening instrument connection.");
                // Connection problems on close are reported with the same exception type as on
                // open, so callers need only one catch for them.
                throw new BYKConnectionException("Could not open connection to instrument driver", ex);
            }
        }
    }
}
