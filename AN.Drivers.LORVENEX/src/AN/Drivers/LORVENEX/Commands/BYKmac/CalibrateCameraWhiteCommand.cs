/*
 * Runs a two-step camera calibration exchange on one opened connection and exposes the outcome as
 * a bool. Execute opens the instrument and sends the first payload. It then waits three seconds,
 * sends the second payload and hands that string reply to SetResult, which parses it into Result.
 * Connection exceptions pass through unchanged, and any other failure is wrapped with this
 * command's DriverCommand. The finally block closes the handle and traces the elapsed time.
 */
using System;
using System.Diagnostics;
using System.Threading;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    public sealed class CalibrateCameraWhiteCommand : CustomExecutionCommand, ICommandWithResult<bool>
    {
        #region Overrides of SimpleCommand

        public override DriverCommand DriverCommand
        {
            get
            {
                return DriverCommand.CalibrateCamera;
            }
        }

        public override string CommandDescription
        {
            get
            {
                return "Performs a calibration of the camera (texture) on the white tile.";
            }
        }

        public CalibrateCameraWhiteCommand(BYKConnection instrument) 
            : base(instrument, 50)
        {
        }
        #endregion

        #region Overrides of CustomExecutionCommand<object>

        public override void Execute()
        {
            var instrument = 0;
            var starttime = DateTime.Now.Ticks;
            try
            {
                Open(ref instrument);
                // The first payload is sent with the CommandTrials value, while the second call
                // below passes a literal 50.
                NativeWrapper.ExecuteSimpleFmtCommand(instrument, new byte[] { 0x6C, 0x00 }, CommandTrials); //TEXTURE_INIT
                // Blocks the calling thread for three seconds, so every successful Execute takes
                // at least that long.
                Thread.Sleep(3000);
                var result = NativeWrapper.ExecuteFmtCommand(instrument, new byte[] { 0x7B, 0x00 }, 50); //TEXTURE_INIT_STATE
                SetResult(result);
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
                // Runs on every path, including when Open threw and instrument is still 0.
                Close(instrument);

                // Ticks are 100-nanosecond units, so a difference of 35,000,000 ticks is traced as
                // 3.5 seconds.
                Trace.WriteLine(string.Format("Command execution took: {0} seconds", new TimeSpan(DateTime.Now.Ticks - starttime).TotalSeconds));
            }
        }

        private void SetResult(string commandResult)
        {
            try
            {
                // The reply must be a byte number: "0" gives false, "1" through "255" give true,
                // and "256" or non-numeric text throws and is reported with the raw reply.
                Result = Convert.ToBoolean(Convert.ToByte(commandResult));
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }
        #endregion

        #region Implementation of ICommandWithResult<out bool>

        public bool Result { get; private set; }

        #endregion
    }
}
