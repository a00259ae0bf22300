/*
 * Runs a gloss calibration on a BYK connection and reports whether it succeeded. Execute opens a
 * connection slot, sends the calibration command, reads the status reply and passes it to
 * SetResult, which sets Result from the reply's tab separated fields. Connection exceptions pass
 * through unchanged and any other failure is wrapped with the command type. The connection is
 * closed and the elapsed time is traced in every case.
 */
namespace AN.Drivers.LORVENEX.Commands.BYKTriGloss
{
    using System;
    using System.Diagnostics;

    using Base;

    using AN.Drivers.LORVENEX.Drivers;
    using AN.Drivers.LORVENEX.Enums;
    using AN.Drivers.LORVENEX.Exceptions;

    /// <summary>
    /// Performs gloss calibration.
    /// </summary>
    public sealed class CalibrateGlossCommand : CustomExecutionCommand, ICommandWithResult<bool>
    {
        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrateGlossCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        public CalibrateGlossCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        #endregion Constructors

        #region Properties (3)

        public override string CommandDescription
        {
            get
            {
                return "Performs gloss calibration on the device.";
            }
        }

        public override DriverCommand DriverCommand
        {
            get
            {
                return DriverCommand.Calibrate;
            }
        }

        /// <summary>
        /// Only SetResult writes this, so a null or short reply leaves the value from any earlier
        /// run.
        /// </summary>
        public bool Result
        {
            get;
            private set;
        }
        #endregion Properties

        #region Methods (2)

        // Public Methods (1) 

        public override void Execute()
        {
            // Open fills this in by reference, and the finally block closes whatever value it
            // holds, even if Open threw.
            var connectionIndex = 0;

            // Start time in 100 nanosecond ticks; the difference becomes a TimeSpan for the trace
            // line.
            var sw = DateTime.Now.Ticks;
            try
            {
                Open(ref connectionIndex);

                // Command 64 runs the gloss calibration, then command 57 reads the status fields
                // back.
                NativeWrapper.ExecuteSimpleFmtCommand(connectionIndex, new byte[] { 64, 0 }, CommandTrials);
                var result = NativeWrapper.ExecuteFmtCommand(connectionIndex, new byte[] { 57, 0 }, 50);
                SetResult(result);
            }
            catch (BYKConnectionException)
            {
                // A bare throw keeps the original stack trace.
                throw;
            }
            catch (Exception ex)
            {
                throw new BYKCommandExecutionException(DriverCommand, "An unexpected exception has occurred during the execution of the command on the instrument. Read the inner exception details for more information.", ex);
            }
            finally
            {
                Close(connectionIndex);
                Trace.WriteLine(string.Format("Command execution took: {0} seconds", new TimeSpan(DateTime.Now.Ticks - sw).TotalSeconds));
            }
        }

        // Private Methods (1) 

        private void SetResult(string commandResult)
        {
            try
            {
                if (commandResult == null)
                {
                    return;
                }
                // Example: "0\t0\t0\t12\t5" splits into five fields, so the check below runs and
                // Result becomes true.
                var s = commandResult.Split('\t');

                if (s.Length <= 4)
                {
                    return;
                }
                // Success needs all three gloss status fields at "0", yet a reply of four fields
                // or fewer leaves Result false.
                Result = s[0] == "0" && s[1] == "0" && s[2] == "0";
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }
        #endregion Methods
    }
}
