/*
 * Sends JSON commands to an instrument over a serial port and returns its replies line by line.
 * Open must run first: it builds and opens the port from the given settings, and ExecuteCommand
 * refuses to run without those settings. Close releases the port, and Open will not run again
 * until Close has. For each command, the driver serializes it, drops any pending input, writes it
 * with a CR LF terminator and, if a reply is wanted, reads one or more reply lines and traces any
 * error replies. The port and settings are fields of one shared instance, so every caller uses the
 * same connection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Enums;
using AN.Drivers.Variable.Exceptions;
using AN.Drivers.Variable.Interfaces;
using Newtonsoft.Json;

namespace AN.Drivers.Variable.Driver
{
    //Serial communication with Variable spectron in Json commands.
    internal class SerialJsonDeviceDriver
    {
        /// <summary>
        /// Created lazily by Instance. Open treats a non-null _serial or _portSettings as a
        /// connection already in use.
        /// </summary>
        private static SerialJsonDeviceDriver _deviceDriver;
        private SerialPort _serial;
        private IVariablePortSettings _portSettings;

        //Singleton
        public static SerialJsonDeviceDriver Instance => _deviceDriver ?? (_deviceDriver = new SerialJsonDeviceDriver());

        /// <summary>
        /// Serializes the command with Json.NET and passes the text to Execute. The settings check
        /// comes first, so a command sent before Open fails with a CommunicationException rather
        /// than a null reference inside the write. A serialization failure is traced and rethrown
        /// as the original exception, not wrapped.
        /// </summary>
        public string[] ExecuteCommand(BaseCommandData commandData, bool checkForResponse, bool checkMultiLineReponse)
        {
            if (_portSettings == null)
                throw new CommunicationException("Variable port setting is not defined.");

            string commandJson;
            try
            {
                commandJson = JsonConvert.SerializeObject(commandData);
            }
            catch (Exception ex)
            {
                Trace.TraceError($"Failed to serialize command '{commandData}': {ex.Message}");
                throw;
            }

            return this.Execute(commandJson, checkForResponse, checkMultiLineReponse);
        }

        /// <summary>
        /// Returns the reply lines, or null when checkForResponse is false. Errors leave as
        /// CommunicationException: one already raised by Read passes through, and any other
        /// exception is wrapped with the command text.
        /// </summary>
        public string[] Execute(string json, bool checkForResponse, bool checkMultiLineResponse)
        {
            string[] responses = null;
            try
            {
                Trace.WriteLine($"{DateTime.Now:HH:mm:ss.fff}: Command: {json}");
                // The terminated text is also what Read and the error messages receive as the
                // command name.
                json += "\r\n";
                this.WriteSerialPort(json);

                if (checkForResponse)
                {
                    responses = this.Read(json, checkMultiLineResponse);
                    if (responses == null)
                    {
                        Trace.TraceError("Error executing command " + json + " : No reply from instrument.");
                    }
                }
            }
            catch (TimeoutException timeoutException)
            {
                throw new CommunicationException(
                    $"Communication timeout while reading command ('{json}') response from Variable instrument (timeout value is {_portSettings.ReadTimeoutInSeconds} seconds)",
                    timeoutException);
            }
            catch (Exception ex)
            {
                // Rethrown as is, so a failure that Read already wrapped is not wrapped twice.
                if (ex is CommunicationException)
                    throw;

                throw new CommunicationException(
                    "Communication with Variable instrument failed while executing command '" + json + "': " +
                    ex.Message,
                    ex);
            }

            return responses;
        }

        /// <summary>
        /// Every reply line must parse as BaseCommandData, or the parse exception is wrapped in a
        /// CommunicationException. A line whose Cmd equals the error word is parsed again as
        /// ErrorCommandData and traced. It is still returned to the caller like any other line, not
        /// thrown.
        /// </summary>
        public string[] Read(string commandName, bool checkMultiLineResponse)
        {
            string[] responses = null;

            try
            {
                responses = this.ReadSerialPort(checkMultiLineResponse);
                if (responses != null && responses.Length > 0)
                {
                    foreach (var response in responses)
                    {
                        var baseAck = JsonConvert.DeserializeObject<BaseCommandData>(response);
                        if (baseAck.Cmd == InstrumentCommandWord.Error)
                        {
                            var errorData = JsonConvert.DeserializeObject<ErrorCommandData>(response);
                            Trace.TraceError($"{DateTime.Now:HH:mm:ss.fff}: Error executing command {commandName} : {errorData}");
                        }
                    }
                }
            }

            catch (TimeoutException timeoutException)
            {
                throw new CommunicationException(
                    $"Communication timeout while reading command ('{commandName}') response from Variable instrument (timeout value is {_portSettings.ReadTimeoutInSeconds} seconds)",
                    timeoutException);
            }
            catch (Exception ex)
            {
                throw new CommunicationException(
                    "Communication with Variable instrument failed while executing command '" + commandName + "': " +
                    ex.Message,
                    ex);
            }
            finally
            {
                // Runs on success and on failure. responses is still null when reading threw, and
                // the trace shows that as null.
                Trace.WriteLine(
                    responses != null
                        ? $"{DateTime.Now:HH:mm:ss.fff}: Response: {string.Join(System.Environment.NewLine, responses)}"
                        : $"{DateTime.Now:HH:mm:ss.fff}: Response: null");
            }

            return responses;
        }

        private void WriteSerialPort(string command)
        {
            // Settings are in seconds but SerialPort takes milliseconds, so 3 seconds becomes
            // 3000.
            _serial.WriteTimeout = _portSettings.WriteTimeoutInSeconds * 1000;

            // Drops stale input so that the next reply read belongs to this command. Mono's
            // ReadExisting waits for input when there is none, so it is called only for input.
            if (_serial.BytesToRead > 0)
                _serial.ReadExisting();

            _serial.Write(command);
        }

        /// <summary>
        /// Always reads one line and lets a TimeoutException escape if none arrives within the read
        /// timeout. In multi-line mode it keeps reading until an empty or whitespace-only line,
        /// which ends the reply and is not kept. A timeout also ends it: the timeout is logged and
        /// swallowed, and the lines gathered so far are returned. For example, lines "A", "B", ""
        /// give [A, B]. The result is never null.
        /// </summary>
        private string[] ReadSerialPort(bool checkMultiLineReponses)
        {
            List<String> responses = new List<String>();

            _serial.ReadTimeout = _portSettings.ReadTimeoutInSeconds * 1000;

            responses.Add(_serial.ReadLine());

            if (!checkMultiLineReponses)
                return responses.ToArray();

            try
            {
                string line;
                do
                {
                    line = _serial.ReadLine();
                    if(!string.IsNullOrWhiteSpace(line))
                        responses.Add(line);
                } while (!string.IsNullOrWhiteSpace(line));
            }
            catch (TimeoutException)
            {
                Trace.WriteLine("Timeout while reading from SerialPort while trying to read more than 1 line reponse.");
            }

            return responses.ToArray();
        }

        /// <summary>
        /// Fails if an earlier Open was not followed by Close. Settings are stored before the port
        /// is built, so if building or opening throws, the settings stay set and Open keeps
        /// refusing until Close is called.
        /// </summary>
        internal void Open(IVariablePortSettings settings)
        {
            if (_portSettings != null || _serial != null)
                throw new CommunicationException($"{(_portSettings == null ? "PortSettings" : "SerialPort")} was already instantiated, another command might be executed.");

            if(settings == null)
                throw new CommunicationException("Variable port setting is not defined.");

            try
            {
                _portSettings = settings;

                _serial = new SerialPort(
                    settings.PortName,
                    settings.BaudRate,
                    settings.ParityBits,
                    (int)settings.DataBits,
                    settings.StopBits);

                // Handshake, RTS and DTR change only when the settings give a value; otherwise the
                // SerialPort defaults apply.
                if (settings.Handshake.HasValue)
                    _serial.Handshake = settings.Handshake.Value;

                if (settings.RtsEnable.HasValue)
                    _serial.RtsEnable = settings.RtsEnable.Value;

                if (settings.DtrEnable.HasValue)
                    _serial.DtrEnable = settings.DtrEnable.Value;

                if (_serial.IsOpen)
                    return;

                _serial.Open();
                // Clears bytes buffered at open so the first reply read is not mixed with earlier
                // traffic.
                _serial.DiscardInBuffer();
                _serial.DiscardOutBuffer();
            }
            catch (UnauthorizedAccessException unauthorizedAccessException)
            {
                throw new CommunicationException(
                    $"Port {_serial} is in use by another program and cannot open it: {unauthorizedAccessException.GetBaseException().Message}",
                    unauthorizedAccessException);
            }
            catch (InvalidOperationException invalidOperationException)
            {
                throw new CommunicationException(
                    $"Port {_serial} is in use and cannot open it: {invalidOperationException.GetBaseException().Message}",
                    invalidOperationException);
            }
            catch (Exception ex)
            {
                throw new CommunicationException($"Initializing serial port {settings.PortName} failed: {ex.Message}",
                    ex);
            }
        }

        /// <summary>
        /// Clears the settings first, so ExecuteCommand rejects new commands even if closing fails.
        /// The port field is cleared only after a successful close. If closing throws, the field
        /// stays set and Open refuses until Close succeeds. With no port, Close only clears the
        /// settings.
        /// </summary>
        internal void Close()
        {
            _portSettings = null;

            if (_serial == null)
                return;

            try
            {
                if (_serial.IsOpen)
                {
                    _serial.DiscardOutBuffer();
                    _serial.DiscardInBuffer();

                    _serial.Close();
                }
                _serial = null;
            }
            catch (UnauthorizedAccessException unauthorizedAccessException)
            {
                throw new CommunicationException(
                    $"Port {_serial} is in use by another program and cannot close it: {unauthorizedAccessException.GetBaseException().Message}",
                    unauthorizedAccessException);
            }
            catch (InvalidOperationException invalidOperationException)
            {
                throw new CommunicationException(
                    $"Port {_serial} is in use and cannot close it.: {invalidOperationException.GetBaseException().Message}",
                    invalidOperationException);
            }
            catch (Exception ex)
            {
                throw new CommunicationException($"Closing serial port {_serial} failed: {ex.Message}", ex);
            }
        }
    }
}
