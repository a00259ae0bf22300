/*
 * Downloads a stored calibration measurement from the instrument in checksummed chunks and
 * converts it into an AmxMeasurement. Execute first sends a download request, then answers each
 * chunk with an acknowledgement: 1 accepts the chunk and 0 asks for it again. HandleResult checks
 * each chunk's checksum, decodes its base64 payload and appends the bytes to a shared buffer. It
 * also sets the retry and completion flags, which Execute reads. When the loop ends, the buffer is
 * encoded back to base64 and passed to the measurement converter. Motion and contact faults in the
 * result are only logged as warnings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using AN.Drivers.Variable.Commands.BaseCommands;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Driver;
using AN.Drivers.Variable.Enums;
using AN.Drivers.Variable.Exceptions;
using AN.Drivers.Variable.Info;
using AN.Drivers.Variable.Interfaces;
using AN.Serialization.Instruments.Variable;
using Newtonsoft.Json;

namespace AN.Drivers.Variable.Commands
{
    internal class DownloadCalibrationMeasurementCommand : BaseCommand<AmxMeasurement>
    {
        private readonly DownloadCalibrationType _downloadCalibrationType;
        private readonly IVariableInstrumentStatus _instrumentStatus;

        /// <summary>
        /// Bytes of every accepted chunk, kept in the order they arrived.
        /// </summary>
        private readonly List<byte> _totalBytesPayload = new List<byte>();
        /// <summary>
        /// True when the latest chunk failed its checksum. This keeps the stage unchanged and makes
        /// the next acknowledgement 0.
        /// </summary>
        private bool _retryLastChunk;

        /// <summary>
        /// Set when a chunk has IsLast equal to 1. Execute only acts on it at the start of the next
        /// pass.
        /// </summary>
        private bool _retrievedAllData;

        public override bool HasMultilineResponse
        {
            get { return false; }
        }

        public override string CommandDescription
        {
            get { return "Command to download a calibration measurement"; }
        }

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.Download; }
        }

        public DownloadCalibrationMeasurementCommand(IVariableConnection connection, DownloadCalibrationType downloadCalibrationType, IVariableInstrumentStatus instrumentStatus) : base(connection)
        {
            _downloadCalibrationType = downloadCalibrationType;
            _instrumentStatus = instrumentStatus;
        }

        public override bool Execute()
        {
            DateTime start = DateTime.Now;
            try
            {
                Open();

                var ack = new AcknowledgeCommandData("download");
                int retryCount = 0;

                var stage = 1;
                // Id carries the numeric value of the calibration type, and Histogram and Last are
                // 0. The request is serialized to a string here and sent raw with Execute, while
                // acknowledgements go through ExecuteCommand.
                var downloadCommand = JsonConvert.SerializeObject(new DownloadSendCommandData { DownloadType = DownloadType.Calibration, Id = (int)_downloadCalibrationType, Histogram = 0, Last = 0 });

                var retrievedAllData = false;
                do
                {
                    // Completion is copied into the local at the top of the next pass. That pass
                    // still sends one acknowledgement, with the second argument false, and then
                    // breaks without parsing.
                    if (_retrievedAllData)
                    {
                        retrievedAllData = true;
                    }
                    // Stage 1 sends the download request. If the first batch fails its checksum,
                    // the stage stays 1 and the request itself is sent again.
                    var result = stage == 1 ? SerialJsonDeviceDriver.Instance.Execute(downloadCommand, true, HasMultilineResponse) : SerialJsonDeviceDriver.Instance.ExecuteCommand(ack, !retrievedAllData, HasMultilineResponse);
                    if (retrievedAllData)
                    {
                        break;
                    }

                    HandleResult(result);

                    // Each good batch resets retryCount, so only two failed batches in a row end
                    // the loop early. Example: one failure gives 1 and a good batch resets it to
                    // 0; two failures in a row give 2 and the loop stops without the last chunk.
                    if (!_retryLastChunk)
                    {
                        stage++;
                        retryCount = 0;
                    }
                    else
                    {
                        retryCount++;
                    }
                    ack.Acknowledge = _retryLastChunk ? 0 : 1;

                } while (retryCount < 2);

                Close();

                // The chunks are joined as raw bytes and encoded again as one base64 string for
                // the converter.
                var serializedPayload = Convert.ToBase64String(_totalBytesPayload.ToArray());
                Result = MeasurementConverter.SerializedMeasurementFromCompactPayload(serializedPayload, _instrumentStatus);
                if (Result.MotionFault == true)
                {
                    Trace.TraceWarning("Measurement had a motion fault.");
                }
                if (Result.PanelContactOkay == false)
                {
                    Trace.TraceWarning("Measurement had a contact fault.");
                }
                Trace.WriteLine($"Command execution took: {new TimeSpan(DateTime.Now.Ticks - start.Ticks).TotalSeconds} seconds");
                // True only if the last chunk arrived. After early termination, Result is still
                // built from the bytes gathered so far.
                return _retrievedAllData;
            }
            catch (Exception ex)
            {
                // Every failure, including failures during conversion, is wrapped in a
                // CommandException.
                throw new CommandException("An exception occured during the execution of the command.", DriverCommand, ex);
            }
            finally
            {
                Close();
                Trace.WriteLine($"Command execution took: {new TimeSpan(DateTime.Now.Ticks - start.Ticks).TotalSeconds} seconds");
            }
        }

        /// <summary>
        /// Stops at the first chunk with a bad checksum. Earlier chunks in the same batch stay in
        /// the buffer, and later ones are dropped.
        /// </summary>
        private void HandleResult(System.Collections.Generic.IEnumerable<string> result)
        {
            foreach (var res in result)
            {
                var resData = BaseCommandData.DeserializeOneLine<DownloadResultCommandData>(res);
                var calculatedChecksum = Utils.CalculateChecksum(resData.Payload);
                if (resData.Checksum != calculatedChecksum)
                {
                    _retryLastChunk = true;
                    break;
                }

                // A good chunk clears the retry flag, so a single good chunk after a bad one lets
                // the stage advance.
                _retryLastChunk = false;
                var payload = Convert.FromBase64String(resData.Payload);
                _totalBytesPayload.AddRange(payload);

                if (resData.IsLast == 1)
                {
                    _retrievedAllData = true;
                    break;
                }
            }
        }
    }
}
