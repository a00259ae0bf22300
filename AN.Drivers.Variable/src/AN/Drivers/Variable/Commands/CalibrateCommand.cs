/*
 * Runs a calibration on the instrument through the shared serial JSON driver and reports whether
 * it passed. Execute sends one measurement request, then keeps reading further responses every 200
 * ms. Each batch goes to HandleResult, which updates the fault counter, the completion flag, the
 * last raw response line and Result. Polling ends when a response marked last arrives, when the
 * device reports a threshold failure, when more than one fault is counted, or when five reads in a
 * row leave the last response unchanged. The connection is opened at the start of Execute and
 * closed in its finally block.
 */
using System;
using System.Diagnostics;
using System.Threading;
using AN.Drivers.Variable.Commands.BaseCommands;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Driver;
using AN.Drivers.Variable.Enums;
using AN.Drivers.Variable.Exceptions;
using AN.Drivers.Variable.Exceptions.DeviceErrors;
using AN.Drivers.Variable.Info;

namespace AN.Drivers.Variable.Commands
{
    internal class CalibrateCommand : BaseCommand<bool>
    {
        private readonly MeasurementType _measurementType;
        /// <summary>
        /// Counts response lines with Status 0 at Stage 1, summed over all reads; Execute aborts
        /// once it exceeds one.
        /// </summary>
        private int _amountOfFaults;
        /// <summary>
        /// Set by HandleResult when a line is marked last; this is the normal way the polling loop
        /// ends.
        /// </summary>
        private bool _retrievedAllData;
        /// <summary>
        /// Raw text of the most recent response line, compared across reads to detect a device that
        /// has stopped reporting progress.
        /// </summary>
        private string _lastResponse;

        public override bool HasMultilineResponse
        {
            get { return false; }
        }

        public override string CommandDescription
        {
            get { return "Command to calibrate"; }
        }

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.Measure; }
        }

        public CalibrateCommand(IVariableConnection connection, MeasurementType measureType) : base(connection)
        {
            _measurementType = measureType;
        }

        public override bool Execute()
        {
            DateTime start = DateTime.Now;
            try
            {
                Open();
                var data = new MeasurementSendCommandData(_measurementType);
                int stuck = 0;
                bool firstRun = true;
                do
                {
                    // Only the first pass sends the request; later passes only read more responses
                    // under the command's name, so calibration is not restarted.
                    var result = firstRun ? SerialJsonDeviceDriver.Instance.ExecuteCommand(data, true, HasMultilineResponse) : SerialJsonDeviceDriver.Instance.Read(DriverCommand.ToString(), HasMultilineResponse);
                    firstRun = false;
                    // Captured before HandleResult can overwrite the last response.
                    string previousResponse = _lastResponse;
                    // False means the device reported a calibration threshold failure, so Execute
                    // returns false at once; the finally block still closes the connection.
                    if (!HandleResult(result))
                    {
                        return false;
                    }
                    // An empty read also counts as stuck, because the last response stays the
                    // same. Five unchanged reads in a row take stuck to 5 and end the loop without
                    // complete data.
                    if (previousResponse == _lastResponse)
                    {
                        stuck++;
                    }
                    else
                    {
                        stuck = 0;
                    }
                    // Two fault lines, even from different reads, are enough to abort with a
                    // CommandException.
                    if (_amountOfFaults > 1)
                    {
                        throw new CommandException("The instrument has contact/motion issues", DriverCommand);
                    }
                    if (!_retrievedAllData)
                    {
                        // Retry parse again in .2 seconds.
                        Thread.Sleep(200);
                    }
                } while (!_retrievedAllData && stuck < 5);

                if (!_retrievedAllData)
                {
                    Trace.TraceError($"Instrument is still busy after some time of trying for {data}.");
                }
                Trace.WriteLine($"Command execution took: {new TimeSpan(DateTime.Now.Ticks - start.Ticks).TotalSeconds} seconds");
            // Passes only if the last line arrived and its Status was 1.
            return _retrievedAllData && Result;
            }
            catch (Exception ex)
            {
                // Device errors are rethrown unchanged so callers keep the error code; any other
                // exception is wrapped in a CommandException.
                if (ex is DeviceErrorException)
                {
                    throw;
                }
                throw new CommandException("An exception occured during the execution of the command.", DriverCommand, ex);
            }
            finally
            {
                Close();
                Trace.WriteLine($"Command execution took: {new TimeSpan(DateTime.Now.Ticks - start.Ticks).TotalSeconds} seconds");
            }
        }

        /// <summary>
        /// Each line is first read as an error record. A threshold failure returns false, and any
        /// other nonzero code throws. Otherwise the line is read again as a measurement result.
        /// Returns true when every line was processed. A null batch throws ArgumentNullException.
        /// </summary>
        private bool HandleResult(System.Collections.Generic.IEnumerable<string> result)
        {
            if (result == null)
                throw new ArgumentNullException("result");

            foreach (var res in result)
            {
                var errorCode = BaseCommandData.DeserializeOneLine<ErrorCommandData>(res);
                if (errorCode.Code != AMXErrorCodes.NO_ERROR)
                {
                    if (errorCode.Code == AMXErrorCodes.ERROR_CAL_THRESHOLD_FAIL)
                    {
                        Trace.WriteLine("Calibration failed. Outside of Threshold.");
                        return false;
                    }
                    throw new DeviceErrorException(errorCode);
                }

                var resData = BaseCommandData.DeserializeOneLine<MeasurementResultCommandData>(res);
                if (resData.Status == 0 && resData.Stage == 1)
                {
                    _amountOfFaults++;
                }
                if (resData.IsLast)
                {
                    _retrievedAllData = true;
                    // Result reflects only the status of the line marked last.
                    Result = resData.Status == 1;
                }
                _lastResponse = res;
            }
            return true;
        }
    }
}
