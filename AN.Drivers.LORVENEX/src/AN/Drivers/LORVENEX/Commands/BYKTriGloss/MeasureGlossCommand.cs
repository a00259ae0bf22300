/*
 * Triggers a gloss measurement and reads its values over one connection. Execute opens the
 * connection, sends the trigger bytes, waits two seconds, sends the read request and passes the
 * reply to SetResult, which builds Result through BYKTriGlossValues with its flag set to true. The
 * finally block closes the connection and traces the elapsed time whether or not a step fails.
 * Errors other than BYKConnectionException are wrapped in BYKCommandExecutionException.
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
    /// Performs a gloss measurement.
    /// </summary>
    public sealed class MeasureGlossCommand : CustomExecutionCommand, ICommandWithResult<BYKTriGlossValues>
    {
        #region Properties (3)

        public override DriverCommand DriverCommand
        {
            get
            {
                return DriverCommand.MeasureGloss;
            }
        }

        public override void Execute()
        {
            // Open assigns the real index through ref. Starting at 0 gives Close in finally a
            // value even if Open throws first.
            var connectionIndex = 0;

            var sw = DateTime.Now.Ticks;
            try
            {
                Open(ref connectionIndex);

                // These bytes match TakeMeasurementGlossCommand's command object, so this step
                // runs that trigger inline.
                NativeWrapper.ExecuteSimpleFmtCommand(connectionIndex, new byte[] { 9, 5 }, 5);
                // The calling thread is blocked for 2000 ms between the trigger and the read, so
                // every execution takes at least two seconds.
                Thread.Sleep(2000);
                var result = NativeWrapper.ExecuteFmtCommand(connectionIndex, new byte[] { 23 }, 5);
                SetResult(result);
            }
            catch (BYKConnectionException)
            {
                // Connection failures pass through unwrapped, so callers can tell them apart from
                // command errors.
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

        public override string CommandDescription
        {
            get
            {
                return "This will measure the gloss.";
            }
        }
        #endregion Properties

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasureGlossCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        public MeasureGlossCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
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
                    return;
                }

                // Passes true to BYKTriGlossValues, where MeasureThicknessCommand passes false for
                // a reply from the same read command.
                Result = new BYKTriGlossValues(commandResult, true);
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
