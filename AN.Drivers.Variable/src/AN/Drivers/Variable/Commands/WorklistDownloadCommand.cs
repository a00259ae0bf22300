using System;
using System.Collections.Generic;
using System.Diagnostics;
using AN.Drivers.Variable.Commands.BaseCommands;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Driver;
using AN.Drivers.Variable.Enums;
using AN.Drivers.Variable.Exceptions;
using AN.Drivers.Variable.Exceptions.DeviceErrors;
using AN.Drivers.Variable.Info;
using AN.Drivers.Variable.Interfaces;
using Newtonsoft.Json;

namespace AN.Drivers.Variable.Commands
{
    /// <summary>
    /// For downloading either an item of the worklist or the whole worklist, really downloading the results of the whole worklist is the biggest thing, hence the name...
    /// There is no trial, if an exception occurs, this command no longer takes on the slide in the instrument.
    /// </summary>
    internal class WorklistDownloadCommand : BaseCommand<List<WorklistRecord>>
    {
        readonly int? _id;
        readonly List<byte> _totalBytesPayload = new List<byte>();
        readonly IVariableInstrumentStatus _instrumentStatus;
        bool _retryLastChunk;
        bool _retrievedAllData;
        readonly List<WorklistRecord> _workRecords;
        public override bool HasMultilineResponse => false;

        public override string CommandDescription => "Command to download a worklist measurement";

        public override DriverCommand DriverCommand => DriverCommand.Download;

        public WorklistDownloadCommand(IVariableConnection connection, int? id, IVariableInstrumentStatus instrumentStatus) : base(connection)
        {
            _id = id;
            _instrumentStatus = instrumentStatus;

            _workRecords = id.HasValue ? new List<WorklistRecord>(1) : new List<WorklistRecord>();
        }

        /// <summary>
        /// Opens the connection, sends one download request, then acknowledges each chunk until the
        /// whole record set is in or a chunk fails its checksum twice in a row; returns whether the
        /// last record was seen.
        /// </summary>
        public override bool Execute()
        {
            long start = DateTime.Now.Ticks;
            try
            {
                Open();
                var ack = new AcknowledgeCommandData("download");
                int retryCount = 0;
                int measurementCount = 0; //because we can get the whole worklist back or a single item, keep track of the number of measurements received
                // The request always asks for a worklist item; a null id is sent as 0.
                string toSend = JsonConvert.SerializeObject(new DownloadSendCommandData
                {
                    DownloadType = DownloadType.WorklistItem,
                    Id = _id ?? 0,
                    Histogram = 0,
                    Last = 0,
                });

                bool finish = false;
                // After the last record one more acknowledge still has to go out, so the loop runs
                // once more with finish set and leaves right after sending it.
                do
                {
                    //there might be a better way to do this, but we need to send back one more acknowledge request if we are finished
                    if (_retrievedAllData)
                        finish = true;

                    // Only the first pass sends the download request; every later pass sends the
                    // acknowledge, whose ack value tells the instrument to resend (0) or move on
                    // (1).
                    string[] res = measurementCount == 0 ?
                                      SerialJsonDeviceDriver.Instance.Execute(toSend, true, HasMultilineResponse) :
                                      SerialJsonDeviceDriver.Instance.ExecuteCommand(ack, !finish, HasMultilineResponse);

                    if (finish)
                        break; //finish up after we send our last ack packet

                    HandleResult(res);
                    // A good chunk resets the retry count; two bad checksums in a row end the loop
                    // with whatever records were already complete.
                    if (!_retryLastChunk)
                    {
                        ++measurementCount;
                        retryCount = 0;

                    }
                    else
                        ++retryCount;

                    // ack 0 asks for the same chunk again after a checksum mismatch.
                    ack.Acknowledge = _retryLastChunk ? 0 : 1;
                } while (retryCount < 2);
                // Close also runs in the finally block, so the connection is closed a second time
                // on success.
                Close();
                Result = _workRecords;
                Trace.WriteLine($"Command execution took: {new TimeSpan(DateTime.Now.Ticks - start).TotalSeconds} seconds");
                return _retrievedAllData;
            }
            catch (Exception e)
            {
                // Device errors and parse failures all come out wrapped in a CommandException for
                // this command.
                throw new CommandException("An exception occured during the execution of the command.", DriverCommand, e);
            }
            finally
            {
                Close();
                Trace.WriteLine($"Command execution took: {new TimeSpan(DateTime.Now.Ticks - start).TotalSeconds} seconds");
            }

        }

        /// <summary>
        /// Checks each reply line for a device error, checks its checksum and appends the decoded
        /// bytes; a record is built only once a chunk_end line closes it.
        /// </summary>
        void HandleResult(IEnumerable<string> result)
        {
            foreach (var s in result)
            {
                var err = BaseCommandData.DeserializeOneLine<ErrorCommandData>(s);
                if (err.Code != AMXErrorCodes.NO_ERROR)
                {
                    Trace.TraceError($"Downloading worklist encountered an error: {err.Code} - {err.Message}");
                    throw new DeviceErrorException(err);

                }
                var downloadResult = BaseCommandData.DeserializeOneLine<DownloadResultCommandData>(s);
                // The checksum is computed over the Base64 text as received, before decoding.
                var crc = Utils.CalculateChecksum(downloadResult.Payload);
                if (downloadResult.Checksum != crc)
                {
                    Trace.TraceWarning("Checksum for chunk failed, retrying downloading chunk.");
                    _retryLastChunk = true;
                    // The bytes of the bad chunk are dropped so the resent chunk is not appended
                    // twice.
                    return;
                }
                _retryLastChunk = false;

                var payload = Convert.FromBase64String(downloadResult.Payload);
                _totalBytesPayload.AddRange(payload);

                if (downloadResult.IsChunkEnd == 1)
                {
                    // Chunks of one record are joined as raw bytes and re-encoded as one Base64
                    // string for the converter.
                    WorklistRecord wr = MeasurementConverter.WorklistItemFromCompactPayload(Convert.ToBase64String(_totalBytesPayload.ToArray()), _instrumentStatus);
                    if (wr.Measurement?.MotionFault == true)
                    {
                        Trace.TraceWarning($"Measurement {wr.Id} had a motion fault.");
                    }
                    if (wr.Measurement?.PanelContactOkay == false)
                    {
                        Trace.TraceWarning($"Measurement {wr.Id} had a contact fault.");
                    }
                    _workRecords.Add(wr);
                    // Clearing here starts the next record from an empty buffer.
                    _totalBytesPayload.Clear();
                    // The last chunk of the single item or of the whole worklist ends the download.
                    if (downloadResult.IsLast == 1)
                    {
                        _retrievedAllData = true;
                        return;
                    }
                }
            }
        }
    }
}
