/*
 * Triggers image capture for all camera geometries with one command and reports success as a
 * boolean. It opens the connection, sends the capture command, then reads the camera error code,
 * which throws on any nonzero value. No image data is read back. Connection errors are rethrown
 * unchanged and others are wrapped. The handle is closed and the time traced on every path.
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
    /// Takes images for all camera geometries.
    /// </summary>
    public sealed class TakeAllImagesCommand : CustomExecutionCommand, ICommandWithResult<bool>
    {
        #region implementation of Command

        public override string CommandDescription
        {
            get { return "Will take images for all geometries."; }
        }

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.TakeAllImages; }
        }

        #endregion

        /// <summary>
        /// create instance of command.
        /// </summary>
        /// <param name="instrument">the instrument instance that could fire the command.</param>
        public TakeAllImagesCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        public override void Execute()
        {
            int instrumentHandle = 0;
            // start timing
            var start = DateTime.Now.Ticks;
            try
            {
                Open(ref instrumentHandle);
                var cmd = new byte[] { 0x6A, 0x00 };

                NativeWrapper.ExecuteSimpleFmtCommand(instrumentHandle, cmd);

                // A nonzero code becomes an IOException here, which the catch below wraps. Result
                // is therefore set to true only after a capture that reported no error.
                CommandHelper.CheckLastCameraMeasurementError(instrumentHandle);
                // everything went OK, BYKmac was able to take all camera images.
                Result = true;
            }
            catch (BYKConnectionException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new BYKCommandExecutionException(DriverCommand, "An unexpected exception has occurred during the execution of the command on the instrument. Read the inner exception details for more information.", exception);
            }
            finally
            {
                // Closing runs even when Open or the capture failed.
                Close(instrumentHandle);

                // capture the executing time.
                Trace.WriteLine(String.Format("Command execution took: {0} seconds", new TimeSpan(DateTime.Now.Ticks - start).TotalSeconds));
            }
        }


        #region implementation of IResultCommand

        /// <summary>
        /// Stays false until an Execute completes without error.
        /// </summary>
        public bool Result { get; private set; }

        #endregion
    }
}
