/*
 * Captures one image for the geometry chosen at construction and returns it as a bitmap. After the
 * capture command, the camera error code is checked. Only then is the raw frame read and expanded
 * by the shared helper into a 640x480 grey image. Errors other than connection failures are
 * wrapped, and the handle is closed and the time traced on every path.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    /// <summary>
    /// Takes an image for a specific camera geometry.
    /// </summary>
    public sealed class TakeImageCommand : CustomExecutionCommand, ICommandWithResult<Bitmap>
    {
        #region fields

        private readonly CameraGeometry _geometry;

        #endregion

        #region implementation of Command

        public override string CommandDescription
        {
            get { return "Will return the image that was taken for the specific camera geometry."; }
        }

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.TakeImage; }
        }

        #endregion

        /// <summary>
        /// create instance of command.
        /// </summary>
        /// <param name="instrument">the instrument instance that could fire the command.</param>
        /// <param name="geometry"></param>
        public TakeImageCommand(BYKConnection instrument, CameraGeometry geometry)
            : base(instrument, 50)
        {
            _geometry = geometry;
        }

        public override void Execute()
        {
            int instrumentHandle = 0;
            // start timing
            var start = DateTime.Now.Ticks;
            try
            {
                Open(ref instrumentHandle);
                // The geometry is sent as one byte. Convert.ToByte throws for enum values outside
                // 0–255, and the catch below wraps that error.
                var cmd = new byte[] { 0x64, 0x00, Convert.ToByte(_geometry) };
                NativeWrapper.ExecuteSimpleFmtCommand(instrumentHandle, cmd);

                // Checking first keeps a failed capture from being read back as an image.
                CommandHelper.CheckLastCameraMeasurementError(instrumentHandle);

                // Uses the helper's default 8-bit image command, so the frame returned is the last
                // one taken.
                Result = CommandHelper.GetLastCameraImage(instrumentHandle);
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
                Close(instrumentHandle);

                // capture the executing time.
                Trace.WriteLine(String.Format("Command execution took: {0} seconds", new TimeSpan(DateTime.Now.Ticks - start).TotalSeconds));
            }
        }


        #region implementation of IResultCommand

        /// <summary>
        /// Null until an Execute succeeds; a failed run leaves any earlier bitmap in place.
        /// </summary>
        public Bitmap Result { get; private set; }

        #endregion
    }
}
