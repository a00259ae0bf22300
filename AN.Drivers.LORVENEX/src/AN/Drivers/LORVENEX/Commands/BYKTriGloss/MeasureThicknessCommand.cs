/*
 * Triggers a thickness measurement in the mode given at construction and reads back the values
 * over one connection. Execute sends a trigger that carries the mode, waits two seconds, then
 * sends the same one-byte read as MeasureGlossCommand. It builds Result through BYKTriGlossValues
 * with the flag set to false. The connection is closed and the duration traced whether or not a
 * step fails, and non-connection errors are wrapped in BYKCommandExecutionException.
 */
namespace AN.Drivers.LORVENEX.Commands.BYKTriGloss
{
    using System;
    using System.Diagnostics;
    using System.Threading;

    using Base;

    using AN.Drivers.LORVENEX.Drivers;
    using AN.Drivers.LORVENEX.Enums;
    using AN.Drivers.LORVENEX.Exceptions;
    using AN.Drivers.LORVENEX.Info;

    /// <summary>
    /// Performs a thickness measurement.
    /// </summary>
    public sealed class MeasureThicknessCommand : CustomExecutionCommand, ICommandWithResult<BYKTriGlossValues>
    {
        #region Fields (1)

        /// <summary>
        /// Fixed at construction; its numeric value becomes the second byte of the trigger.
        /// </summary>
        private readonly ThicknessMode _thicknessMode;

        #endregion Fields

        #region Properties (3)

        public override DriverCommand DriverCommand
        {
            get
            {
                return DriverCommand.MeasureThickness;
            }
        }

        public override void Execute()
        {
            var connectionIndex = 0;

            var sw = DateTime.Now.Ticks;
            try
            {
                Open(ref connectionIndex);

                // This trigger equals TakeMeasurementThicknessCommand's command object. The mode
                // is cast to byte, so a mode whose value is 1 sends {55, 1}, and values above 255
                // keep only their low byte.
                NativeWrapper.ExecuteSimpleFmtCommand(connectionIndex, new byte[] { 55, (byte)_thicknessMode }, 5);
                // The read is sent 2000 ms after the trigger, and the calling thread is blocked
                // meanwhile.
                Thread.Sleep(2000);
                var result = NativeWrapper.ExecuteFmtCommand(connectionIndex, new byte[] { 23 }, 5);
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
                // Close runs even when Open threw, with connectionIndex still at its initial 0.
                Close(connectionIndex);
                Trace.WriteLine(string.Format("Command execution took: {0} seconds", new TimeSpan(DateTime.Now.Ticks - sw).TotalSeconds));
            }
        }

        public override string CommandDescription
        {
            get
            {
                return "This will measure the thickness.";
            }
        }
        #endregion Properties

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasureThicknessCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="thicknessMode">The thickness mode.</param>
        public MeasureThicknessCommand(BYKConnection instrument, ThicknessMode thicknessMode)
            : base(instrument, 50)
        {
            _thicknessMode = thicknessMode;
        }
        #endregion Constructors

        #region Methods (1)

        // Private Methods (1) 

        private void SetResult(string commandResult)
        {
            try
            {
                if (commandResult == null)
                {
                    // A null reply leaves Result null without raising an exception.
                    return;
                }

                // This false, versus true in MeasureGlossCommand, is the only difference in how
                // the reply is handed to BYKTriGlossValues.
                Result = new BYKTriGlossValues(commandResult, false);
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }
        #endregion Methods

        public BYKTriGlossValues Result
        {
            get;
            private set;
        }
    }
}
