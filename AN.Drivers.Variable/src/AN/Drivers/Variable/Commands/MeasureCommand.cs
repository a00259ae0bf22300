/*
 * Starts a measurement on the instrument and polls until the device reports that it has finished.
 * Execute sends the request once, then reads further responses every 200 ms. Each batch goes to
 * HandleResult, which throws on any device error code, counts faults, records the last raw line
 * and flags completion. Polling stops when a line is marked last, when more than one fault is
 * counted, or when five reads in a row leave the last response unchanged. The connection is opened
 * at the start of Execute and closed in its finally block.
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
    /// <summary>
    /// A command to execute a measurement
    /// </summary>
    internal class MeasureCommand : BaseCommand<bool>
    {
        private readonly MeasurementType _measurementType;
        /// <summary>
        /// Sent along with the measurement type in the request; defaults to 0.
        /// </summary>
        private readonly int _id;
        /// <summary>
        /// Number of lines with Status 0 at Stage 1 over all reads; more than one aborts the
        /// measurement.
        /// </summary>
        private int _amountOfFaults;
        private bool _retrievedAllData;
        /// <summary>
        /// Raw text of the latest response line, used to tell whether the device is still making
        /// progress.
        /// </summary>
        private string _lastResponse;

        public override bool HasMultilineResponse
        {
            get { return false; }
        }

        public override string CommandDescription
        {
            get { return "Command to measure"; }
        }

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.Measure; }
        }

        public MeasureCommand(IVariableConnection connection, MeasurementType measurementType, int id = 0) : base(connection)
        {
            _measurementType = measurementType;
            _id = id;
        }

        /// <summary>
        /// Executes this command and returns the successfullness of it.
        /// </summary>
        /// <exception cref="CommandException">If the command failed because another exception is occured.</exception>
        public override bool Execute()
        {
            long start = DateTime.Now.Ticks;
            try
            {
                Open();
                var data = new MeasurementSendCommandData(_measurementType, _id);
                int stuck = 0;
                bool firstRun = true;
                do
                {
                    // Only the first pass sends the request; later passes just read more responses
                    // under the command's name.
                    var result = firstRun ? SerialJsonDeviceDriver.Instance.ExecuteCommand(data, true, HasMultilineResponse) : SerialJsonDeviceDriver.Instance.Read(DriverCommand.ToString(), HasMultilineResponse);
                    firstRun = false;
                    string previousResponse = _lastResponse;
                    HandleResult(result);
                    // An empty read leaves the last response unchanged and so counts as stuck.
                    // Five such reads in a row end the loop.
                    if (previousResponse == _lastResponse)
                    {
                        stuck++;
                    }
                    else
                    {
                        stuck = 0;
                    }
                    // Two fault lines across all reads are enough to throw a CommandException.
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
                // Unlike calibration, success here only requires the last line to arrive; its
                // Status is not checked.
                Result = _retrievedAllData;
                Trace.WriteLine($"Command execution took: {new TimeSpan(DateTime.Now.Ticks - start).TotalSeconds} seconds");
                return _retrievedAllData;
            }
            catch (Exception ex)
            {
                // Device errors are rethrown unchanged so their code reaches the caller; any other
                // exception is wrapped.
                if (ex is DeviceErrorException)
                {
                    throw;
                }
                throw new CommandException("An exception occured during the execution of the command.", DriverCommand, ex);
            }
            finally
            {
                Close();
                Trace.WriteLine($"Command execution took: {new TimeSpan(DateTime.Now.Ticks - start).TotalSeconds} seconds");
            }
        }

        /// <summary>
        /// Every nonzero error code throws, with no exception for threshold failures. Each line is
        /// read first as an error record and then as a measurement result.
        /// </summary>
        private void HandleResult(System.Collections.Generic.IEnumerable<string> result)
        {
            foreach (var res in result)
            {
                var errorCode = BaseCommandData.DeserializeOneLine<ErrorCommandData>(res);
                if (errorCode.Code != AMXErrorCodes.NO_ERROR)
                {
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
                }

                _lastResponse = res;
            }
        }
    }
}
