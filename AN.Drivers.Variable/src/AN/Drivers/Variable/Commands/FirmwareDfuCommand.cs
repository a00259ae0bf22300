/*
 * Implements the firmware transfer shared by the main and secondary update commands, which supply
 * only ImageName. Execute opens the connection and sends a start request with the raw byte count.
 * It then walks the image in 512-byte steps, wrapping each slice as Base64 with a checksum and a
 * last-chunk flag. Every request goes through the static Send, which turns an error reply into an
 * exception and an acknowledgement into true or false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using AN.Drivers.Variable.Commands.BaseCommands;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Driver;
using AN.Drivers.Variable.Enums;
using AN.Drivers.Variable.Exceptions;
using AN.Drivers.Variable.Exceptions.DeviceErrors;

namespace AN.Drivers.Variable.Commands
{
    /// <summary>
    /// Sends a firmware image to the device: a start request naming the image and its size, then
    /// the image in checksummed Base64 chunks. The device acknowledges every request; ack 0 asks
    /// for the chunk again, and two refusals in a row end the update.
    /// </summary>
    internal abstract class FirmwareDfuCommand : BaseCommand<bool>
    {
        private const int ChunkSize = 512;
        /// <summary>
        /// The list is kept by reference and read only when Execute runs, so changes made to it
        /// before then change what is sent.
        /// </summary>
        private readonly IList<byte> _image;

        protected abstract string ImageName { get; }

        public override bool HasMultilineResponse => false;

        public override DriverCommand DriverCommand => DriverCommand.UpdateFirmware;

        protected FirmwareDfuCommand(IVariableConnection connection, IList<byte> image) : base(connection)
        {
            _image = image;
        }

        public override bool Execute()
        {
            var start = DateTime.Now;
            try
            {
                Open();
                if (!Send(new DfuCommandData { Image = ImageName, Size = _image.Count }))
                {
                    return false;
                }

                // For a 1300-byte image the loop sends slices at offsets 0, 512 and 1024. The last
                // slice is 276 bytes and the only one with IsLast 1. An empty image sends the
                // start request and no chunk, yet still returns true.
                var bytes = _image.ToArray();
                for (var offset = 0; offset < bytes.Length; offset += ChunkSize)
                {
                    var payload = Convert.ToBase64String(bytes, offset, Math.Min(ChunkSize, bytes.Length - offset));
                    var chunk = new DfuCommandData
                    {
                        Payload = payload,
                        Checksum = Utils.CalculateChecksum(payload),
                        IsLast = offset + ChunkSize >= bytes.Length ? 1 : 0
                    };
                    // The retry resends the same payload and checksum. An exception from the first
                    // Send is not retried and ends up wrapped below.
                    if (!Send(chunk) && !Send(chunk))
                    {
                        Trace.TraceError($"Firmware chunk at {offset} of {ImageName} was refused twice.");
                        return false;
                    }
                }

                Result = true;
                Trace.WriteLine($"Command execution took: {new TimeSpan(DateTime.Now.Ticks - start.Ticks).TotalSeconds} seconds");
                return true;
            }
            catch (Exception ex)
            {
                // Device errors thrown by Send are wrapped here too, so callers see a
                // CommandException with the DeviceErrorException as its inner exception.
                throw new CommandException("An exception occured during the execution of the command.", DriverCommand, ex);
            }
            finally
            {
                // Close is called on every path, including the early false returns, where Result
                // keeps its default.
                Close();
            }
        }

        /// <summary>
        /// True when the device acknowledges the request; an error reply throws.
        /// </summary>
        private static bool Send(DfuCommandData data)
        {
            var response = SerialJsonDeviceDriver.Instance.ExecuteCommand(data, true, false);
            var err = BaseCommandData.DeserializeOneLine<ErrorCommandData>(response);
            if (err.Code != AMXErrorCodes.NO_ERROR)
            {
                throw new DeviceErrorException(err);
            }
            // The error code is checked before the acknowledgement is read, and only an ack of
            // exactly 1 counts as accepted.
            return BaseCommandData.DeserializeOneLine<AcknowledgeCommandData>(response).Acknowledge == 1;
        }
    }
}
