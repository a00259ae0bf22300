/*
 * Triggers a spectro-only measurement on the instrument over a handle opened for this call, and
 * sets Result from whether new measurement data became available. It refuses to start while manual
 * activity is reported on the device. It checks the last spectro measurement error both before and
 * after querying availability, and treats "no new data" as a failure. The handle is closed and the
 * elapsed time traced whatever the outcome.
 */
#region Using Directives
using System;
using System.Diagnostics;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using NativeWrapper = AN.Drivers.LORVENEX.Drivers.NativeWrapper;
#endregion

namespace AN.Drivers.LORVENEX.Commands.AM3
{
    internal sealed class TakeMeasurementSpectroCommand : CustomExecutionCommand, ICommandWithResult<bool>
    {
        #region Properties
        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.TakeMeasurementSpectro; }
        }

        public override string CommandDescription
        {
            get { return "Performs a measurement of color only."; }
        }
        #endregion

        public TakeMeasurementSpectroCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        #region Execution Members
        public override void Execute()
        {
            int instrumentHandle = default(int);
            long t1 = DateTime.Now.Ticks;

            try
            {
                Open(ref instrumentHandle);

                // Uses the helper in the BYKmac namespace, not the AM3 CommandHelper; the check
                // runs before any command is sent, and the exception it leads to is wrapped below.
                if (BYKmac.CommandHelper.ManualActivityInProgress(instrumentHandle))
                {
                    throw new Exception("Cannot initiate measurement, Please make sure there is no manual activity on the device.");
                }

                // The payload is the spectro-only measurement code and a zero byte, passed with
                // the value 50.
                NativeWrapper.ExecuteSimpleFmtCommand(instrumentHandle, new[] { (byte)ByMacCommand.TakeMeasurementSpectroscopeOnly, (byte)0 }, 50);
                BYKmac.CommandHelper.CheckLastSpectroMeasurementError(instrumentHandle);
                Result = BYKmac.CommandHelper.SpectroMeasurementAvailable(instrumentHandle);
                BYKmac.CommandHelper.CheckLastSpectroMeasurementError(instrumentHandle);

                // A false result is turned into an exception, so a caller that gets no exception
                // finds Result equal to true.
                if (!Result)
                {
                    throw new Exception("Spectro measurement, no new measurement data available");
                }
            }
            catch (BYKConnectionException)
            {
                // Connection failures pass through unchanged; the two plain exceptions above and
                // any other failure reach the caller as BYKCommandExecutionException with the
                // original as the inner exception.
                throw;
            }
            catch (Exception exception)
            {
                throw new BYKCommandExecutionException(DriverCommand, "An unexpected exception has occurred during the execution of the command on the instrument. Read the inner exception details for more information.", exception);
            }
            finally
            {
                Close(instrumentHandle);
                Trace.WriteLine(string.Format("Command execution took: {0} seconds", new TimeSpan(DateTime.Now.Ticks - t1).TotalSeconds));
            }
        }
        #endregion

        #region ICommandResult Members

        public bool Result { get; private set; }
        #endregion
    }
}
