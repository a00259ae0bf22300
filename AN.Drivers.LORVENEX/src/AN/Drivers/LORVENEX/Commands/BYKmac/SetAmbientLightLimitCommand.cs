/*
 * Writes one of two fixed ambient light limit payloads to the instrument inside a bracketed
 * exchange on one connection. Execute opens the connection, sends an opening class 0x1F command
 * and picks the class 0x1A payload from _ambientLightLimit. It sets Result to true only after that
 * payload is sent. The finally block sends a second class 0x1F command and closes the connection
 * whenever Open produced a non-zero handle, then traces the elapsed time. Connection exceptions
 * pass through unchanged, and other failures in the try block, including an unsupported enum
 * value, are wrapped in a BYKCommandExecutionException.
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
    /// This command will set the ambient light limit on the device used for detecting ambient light during the measurement.
    /// </summary>
    public sealed class SetAmbientLightLimitCommand : CustomExecutionCommand, ICommandWithResult<bool>
    {
        /// <remarks>
        /// The ambient light limit value to set, needs to be either FACTORY or CCIC.
        /// </remarks>
        private readonly AmbientLightLimit _ambientLightLimit;

        #region Overrides of CommandBase

        public override string CommandDescription
        {
            get
            {
                return "Sets the ambient light limit";
            }
        }

        public override DriverCommand DriverCommand
        {
            get
            {
                return DriverCommand.SetAmbientLightLimit;
            }
        }

        /// <summary>
        /// The limit is stored as given; values other than FACTORY and CCIC are rejected later in
        /// Execute, not here.
        /// </summary>
        public SetAmbientLightLimitCommand(BYKConnection instrument, AmbientLightLimit ambientLightLimit)
            : base(instrument, 50)
        {
            _ambientLightLimit = ambientLightLimit;
        }

        public override void Execute()
        {
            // This stays 0 if Open throws, and the finally block then skips the closing exchange.
            var instrument = 0;
            var starttime = DateTime.Now.Ticks;
            try
            {
                // Open writes the handle through the ref parameter, and every later call in this
                // method uses that handle.
                Open(ref instrument);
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
                // Both cases send the same class and function bytes and differ only in the bytes
                // after them.
                switch (_ambientLightLimit)
                {
                    case AmbientLightLimit.FACTORY:
                        NativeWrapper.ExecuteSimpleFmtCommand(instrument,
                            new byte[]
                                {
                                    0x1A, // Class
                                    0x01, //Function
                                    0xF8, //Ambient Light
                                    0x24,
                                    0x01,
                                    0x00
                                }, 50);
                        break;
                    case AmbientLightLimit.CCIC:
                        NativeWrapper.ExecuteSimpleFmtCommand(instrument,
                            new byte[]
                                {
                                    0x1A, // Class
                                    0x01, //Function
                                    0xFF, //Ambient Light
                                    0xFF,
                                    0x03,
                                    0x00
                                }, 50);
                        break;
                    default:
                        // An unhandled value throws after the opening class 0x1F command was
                        // already sent; the catch below wraps it, and finally still sends the
                        // closing command.
                        throw new NotImplementedException("AmbientLightLimit not implemented");
                }
                // Set only after the chosen payload call returns, so on any exception Result keeps
                // its earlier value, false for a fresh command.
                Result = true;

            } catch(BYKConnectionException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new BYKCommandExecutionException(DriverCommand, "An unexpected exception has occurred during the execution of the command on the instrument. Read the inner exception details for more information.", ex);
            }
            finally
            {
                // This runs on success and on failure, so an exchange opened before the switch is
                // always followed by this closing class 0x1F command before Close.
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

                // Runs on every path, including a failed Open, so each Execute traces one timing
                // line.
                Trace.WriteLine(string.Format("Command execution took: {0} seconds", new TimeSpan(DateTime.Now.Ticks - starttime).TotalSeconds));
            }

        }

        #endregion

        #region Implementation of Command<out bool>

        /// <summary>
        /// Becomes true only after a completed write; this command never sets it back to false.
        /// </summary>
        public bool Result { get; private set; }

        #endregion


    }
}
