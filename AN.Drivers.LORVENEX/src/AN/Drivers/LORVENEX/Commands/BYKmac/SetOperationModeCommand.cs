/*
 * Sends a chosen operation mode value to the instrument inside a bracketed exchange on one
 * connection. The constructor rejects OperationMode.Unknown before any connection is opened.
 * Execute opens the connection, sends an opening class 0x1F command, then a class 0x60 payload
 * whose last byte is the mode value, and sets Result to true. The finally block sends a closing
 * class 0x1F command and closes the connection whenever a handle was obtained, then traces the
 * elapsed time. Connection exceptions pass through unchanged, and other failures in the try block
 * are wrapped with this command's DriverCommand.
 */
using System;
using System.Diagnostics;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    /// <summary>
    /// Sets the operation mode to either OEM or AM6i.
    /// </summary>
    internal sealed class SetOperationModeCommand : CustomExecutionCommand, ICommandWithResult<bool>
    {
        /// <summary>
        /// Validated in the constructor, so it is never OperationMode.Unknown when Execute runs.
        /// </summary>
        private readonly OperationMode _operationMode;
        #region Overrides of CommandBase

        public override string CommandDescription
        {
            get
            {
                return "This command will set the operation mode on the device, this will be (OEM or AM6i).";
            }
        }

        public override DriverCommand DriverCommand
        {
            get
            {
                return DriverCommand.SetOperationMode;
            }
        }

        public SetOperationModeCommand(BYKConnection instrument, OperationMode operationMode) : base(instrument, 50)
        {
            // Checking here makes an Unknown mode fail at construction with a
            // BYKCommandArgumentException naming the operationMode argument, so no command object
            // can exist that would send it.
            if (operationMode == OperationMode.Unknown)
            {
                throw new BYKCommandArgumentException(DriverCommand, "operationMode", "Operation Mode Unknown is not supported by this command.");
            }
            _operationMode = operationMode;
        }


        public override void Execute()
        {
            // If Open fails, this stays 0, and the finally block then skips the closing exchange.
            var instrument = 0;
            var starttime = DateTime.Now.Ticks;
            try
            {
                Open(ref instrument);
                // Sent before the mode payload on the same handle; the matching class 0x1F command
                // is sent in finally.
                NativeWrapper.ExecuteSimpleFmtCommand(instrument,
                                                      new byte[]
                                                          {
                                                              0x1F, // Class
                                                              0x00, // Function
                                                              0x53,
                                                              0x45,
                                                              0x52,
                                                              0x56,
                                                              0x49,
                                                              0x43,
                                                              0x45,
                                                              0x21,
                                                              //SERVICE!
                                                          }, 50);
                // Convert.ToByte uses the enum's underlying number, so a mode with value 2 is sent
                // as 0x02, and a value outside 0 to 255 throws OverflowException, which the catch
                // below wraps.
                NativeWrapper.ExecuteSimpleFmtCommand(instrument,
                                                      new byte[]
                                                          {
                                                              0x60, // Class
                                                              0xFF, //Function
                                                              0x00,
                                                              Convert.ToByte(_operationMode), //Mode
                                                          }, 50);

                // Reached only when both commands returned without throwing; Result is never set
                // to false here.
                Result = true;

            }
            catch (BYKConnectionException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new BYKCommandExecutionException(DriverCommand, "An unexpected exception has occurred during the execution of the command on the instrument. Read the inner exception details for more information.", ex);
            }
            finally
            {
                // This runs even after a failure, so an opened device always gets the closing class 0x1F
                // command before the connection is closed.
                if (instrument != 0)
                {
                    NativeWrapper.ExecuteSimpleFmtCommand(instrument,
                                                          new byte[]
                                                              {
                                                                  0x1F, // Class
                                                                  0x00, // Function
                                                                  0x43,
                                                                  0x55,
                                                                  0x53,
                                                                  0x54,
                                                                  0x4F,
                                                                  0x4D,
                                                                  0x21,
                                                                  0x20,
                                                                  //CUSTOM!
                                                              }, 50);
                    Close(instrument);
                }

                // Traced on every path, including a failed Open.
                Trace.WriteLine(string.Format("Command execution took: {0} seconds", new TimeSpan(DateTime.Now.Ticks - starttime).TotalSeconds));
            }
        }
        #endregion

        #region Implementation of ICommandWithResult<out bool>

        /// <summary>
        /// Stays false until an Execute completes both commands.
        /// </summary>
        public bool Result { get; private set; }

        #endregion

    }
}
