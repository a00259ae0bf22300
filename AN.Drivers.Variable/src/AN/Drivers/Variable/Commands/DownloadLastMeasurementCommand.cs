/*
 * Downloads the instrument's most recent measurement in checksummed chunks, optionally with
 * histogram data, and converts it into an AmxMeasurement. Execute sends a download request and
 * then acknowledges each chunk, with 1 to accept it and 0 to request a resend. HandleResult checks
 * each chunk's checksum, decodes its base64 payload into a shared byte buffer and sets the retry
 * and completion flags that drive the loop. The histogram flag chooses both what is requested and
 * which converter reads the assembled payload. Fault flags in the result are only logged.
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

namespace AN.Drivers.Variable.Commands
{
    internal class DownloadLastMeasurementCommand : BaseCommand<AmxMeasurement>
    {
        /// <summary>
        /// Bytes of every accepted chunk, kept in the order they arrived.
        /// </summary>
        private readonly List<byte> _totalBytesPayload = new List<byte>();
        private readonly IVariableInstrumentStatus _instrumentStatus;
        /// <summary>
        /// Chooses both the Histogram field of the request and the converter used on the payload,
        /// so the two always match.
        /// </summary>
        private readonly bool _downloadHistogram;
        /// <summary>
        /// True after a checksum mismatch. It keeps the stage unchanged and turns the next
        /// acknowledgement into 0.
        /// </summary>
        private bool _retryLastChunk;
        /// <summary>
        /// Set by HandleResult when a chunk has IsLast equal to 1. Execute reads it at the top of
        /// the next pass.
        /// </summary>
        private bool _retrievedAllData;

        public override bool HasMultilineResponse
        {
            get { return false; }
        }

        public override string CommandDescription
        {
            get { return "Command to download a measurement"; }
        }

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.Download; }
        }

        public DownloadLastMeasurementCommand(IVariableConnection connection, IVariableInstrumentStatus instrumentStatus, bool downloadHistogram) : base(connection)
        {
            _instrumentStatus = instrumentStatus;
            _downloadHistogram = downloadHistogram;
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
                // Last is 1 to request the most recent measurement. This object goes through
                // ExecuteCommand, as the acknowledgements do.
                var downloadCommand = new DownloadSendCommandData { DownloadType = DownloadType.Measurement, Last = 1, Histogram = _downloadHistogram ? 1 : 0 };

                var retrievedAllData = false;
                do
                {
                    // Completion is copied into the local one pass late, so a final
                    // acknowledgement is sent with the second argument false before the loop
                    // breaks.
                    if (_retrievedAllData)
                    {
                        retrievedAllData = true;
                    }
                    // Stage 1 sends the request. If the first batch fails its checksum, the stage
                    // stays 1 and the request is sent again instead of an acknowledgement.
                    var result = stage == 1 ? SerialJsonDeviceDriver.Instance.ExecuteCommand(downloadCommand, true, HasMultilineResponse) : SerialJsonDeviceDriver.Instance.ExecuteCommand(ack, !retrievedAllData, HasMultilineResponse);
                    if (retrievedAllData)
                    {
                        break;
                    }

                    HandleResult(result);

                    // retryCount goes back to 0 after every good batch, so the loop only ends
                    // early after two failed batches in a row.
                    if (!_retryLastChunk)
                    {
                        stage++;
                        retryCount = 0;
                    }
                    else
                    {
                        retryCount++;
                    }
                    // 1 confirms the chunk and 0 asks the device to resend it.
                    ack.Acknowledge = _retryLastChunk ? 0 : 1;

                } while (retryCount < 2);

                Close();

                var serializedPayload = Convert.ToBase64String(_totalBytesPayload.ToArray());
                // Must match the Histogram value in the request, because the two payload layouts
                // are read by different converters.
                Result = _downloadHistogram ? MeasurementConverter.SerializedMeasurementFromHistogramPayload(serializedPayload, _instrumentStatus) : MeasurementConverter.SerializedMeasurementFromCompactPayload(serializedPayload, _instrumentStatus);
                if (Result.MotionFault == true)
                {
                    Trace.TraceWarning("Measurement had a motion fault.");
                }
                if (Result.PanelContactOkay == false)
                {
                    Trace.TraceWarning("Measurement had a contact fault.");
                }
                Trace.WriteLine($"Command execution took: {new TimeSpan(DateTime.Now.Ticks - start.Ticks).TotalSeconds} seconds");
                // Returns false when the loop ended on retries, although Result is still built
                // from the partial bytes.
                return _retrievedAllData;
            }
            catch (Exception ex)
            {
                // Any exception, including failures during conversion, is wrapped in a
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
        /// Stops at the first chunk with a bad checksum. Chunks already appended from the same
        /// batch are kept, and the rest of the batch is ignored.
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

                _retryLastChunk = false;
                var payload = Convert.FromBase64String(resData.Payload);
                _totalBytesPayload.AddRange(payload);

                // Once the last chunk is seen, any further lines in the batch are skipped.
                if (resData.IsLast == 1)
                {
                    _retrievedAllData = true;
                    break;
                }
            }
        }
    }
}
