/*
 * Wraps the bykusbcom.dll calls with availability checks, retries, tracing and error-code
 * translation, and parses the text the instrument sends back. ListInstruments turns the driver's
 * device list into BYKConnection objects. Open and Close work through the singleton Instance,
 * whose ConnectionIsOpen flag is shared by all callers. The static Execute methods send byte
 * commands on a handle obtained from Open. Driver result codes are split into device and protocol
 * errors for messages, and reading-error bit masks become text. The Item helpers convert tab-split
 * reply fields (quoted strings, invariant-culture numbers, OLE Automation day counts) and throw
 * work-list format exceptions on bad fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using Enum = System.Enum;

namespace AN.Drivers.LORVENEX.Drivers
{
    public sealed class NativeWrapper
    {
        /// <summary>
        /// Capacity in characters of every reply buffer, and the dwMaxRes value passed to the
        /// driver, so the two always agree.
        /// </summary>
        public const int USB_MAXRES = 10000;

        /// <summary>
        /// There is one flag for the singleton, not one per handle. Open sets it, Close clears it
        /// even when the native close fails, and the finalizer reads it.
        /// </summary>
        public bool ConnectionIsOpen { get; private set; }

        /// <summary>
        /// volatile lets the unlocked first check in Instance see a fully constructed object
        /// published by another thread.
        /// </summary>
        private static volatile NativeWrapper _singletonDriverInstance = null;
        private static readonly object SyncRoot = new Object();

        private NativeWrapper()
        {
        }

        public static NativeWrapper Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists.
                // The inner test stops two threads that both passed the outer test from creating
                // two wrappers.
                if (_singletonDriverInstance == null)
                {
                    lock (SyncRoot)
                    {
                        if (_singletonDriverInstance == null)
                            _singletonDriverInstance = new NativeWrapper();
                    }
                }

                return _singletonDriverInstance;
            }
        }

        /// <summary>Open a connection with the connected Instrument</summary>
        /// <param name = "instrumentHandle"> </param>
        /// <returns> bool, true if the connection is available</returns>
        public bool Open(BYKConnection connection, ref int instrumentHandle)
        {
            // Check if driver is correctly loaded
            if (!NativeMethods.Available)
                throw new DllNotFoundException("Couldn't find: '" + NativeMethods.Driver + "'\n" +
                                               "Please install " + NativeMethods.DriverPrerequisites + ".");

            // The driver receives connection.USBPort, not the serial number; the serial number
            // appears only in the log text. On success the handle is written through
            // instrumentHandle.
            var operationResult = NativeMethods.BYKCom_Open(connection.USBPort, ref instrumentHandle);

            if (operationResult != (uint) ErrorCodes.Ok)
            {
                // The result is non-zero here, so the length argument has no effect on the
                // description.
                var errorDescription = GetDllErrorDescription(operationResult, -1);
                var log = " -- Failed connecting with instrument: " + connection.SerialNumber + " by " +
                          Environment.UserName + " on " + Environment.MachineName + ": " + errorDescription;
                Trace.WriteLine(DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture) + log + "\n");
                Trace.Flush();

                // Failure always throws, so the method only ever returns true.
                throw new BYKmacInstrumentException("Error connection attempt: " + errorDescription);
            }

            var newConnectionLog = " -- New connection with instrument: " + connection.SerialNumber +
                                   " by " + Environment.UserName + " on " + Environment.MachineName;
            Trace.WriteLine(DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture) + newConnectionLog +
                            "\n");
            Trace.Flush();

            // Set only after a successful native open.
            ConnectionIsOpen = true;
            return true;
        }

        /// <summary>Close the connection with the connected Instrument</summary>
        /// <param name= "instrumentHandle> "</param>
        public void Close(int instrumentHandle)
        {
            // Check if driver is correctly loaded
            if (!NativeMethods.Available)
                throw new DllNotFoundException("Couldn't find: '" + NativeMethods.Driver + "'\n" +
                                               "Please install " + NativeMethods.DriverPrerequisites + ".");

            var operationResult = NativeMethods.BYKCom_Close(instrumentHandle);
            // A failed native close is only traced. No exception is thrown, and the flag below is
            // still cleared.
            if (operationResult != (uint) ErrorCodes.Ok)
            {
                var errorDescription = GetDllErrorDescription(operationResult, -1);
                Trace.WriteLine(DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                                " -- Failed closing connection with instrument: " + errorDescription + "\n");
                Trace.Flush();
            }

            ConnectionIsOpen = false;
            Trace.WriteLine(DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                            " -- Closed connection with instrument\n");
            Trace.Flush();
        }

        /// <summary>
        /// Runs when the garbage collector collects a wrapper. If ConnectionIsOpen is still set, it
        /// clears the cached singleton under SyncRoot so the next Instance access builds a new
        /// wrapper; apart from that it only writes traces and makes no driver call.
        /// </summary>
        ~NativeWrapper()
        {
            Trace.WriteLine("Finalizer of BYKmac driver is now called!");
            if (ConnectionIsOpen)
            {
                Trace.TraceInformation("Driver is still initialized. syncRoot variable is now locking");
                lock (SyncRoot)
                {
                    Trace.TraceInformation("About to de-initialize driver");
                    Trace.WriteLine("deInit is now called!");
                    Trace.TraceInformation("Setting _init to false");
                    Trace.TraceInformation("Setting driver instance to null");
                    _singletonDriverInstance = null;
                }

                Trace.TraceInformation("Unlocking syncRoot object");
            }
            else
            {
                Trace.TraceInformation("Finalizer: driver was not initialized.");
            }
        }

        /// <summary>
        /// Asks the driver for all connected instruments and parses one record per CRLF-terminated
        /// line into a BYKConnection. It returns an empty array when the driver reports success
        /// with zero bytes. It throws BYKmacInstrumentException for any other failing result, and
        /// throws a wrapping Exception if any single record can't be parsed.
        /// </summary>
        public static BYKConnection[] ListInstruments()
        {
            var cnt = 0;
            uint operationResult;

            // Allocate enough memory (10KB) to hold the instrument information
            var outputBuf = new StringBuilder(USB_MAXRES);

            // Check if driver is correctly loaded
            if (!NativeMethods.Available)
                throw new DllNotFoundException("Couldn't find: '" + NativeMethods.Driver + "'\n" +
                                               "Please install " + NativeMethods.DriverPrerequisites + ".");

            // Check only USB connected instruments (only needed for network pass through)
            try
            {
                // Restricts the listing to USB instruments; any exception is swallowed so that
                // drivers without this setting can still list devices.
                NativeMethods.BYKCom_Settings("CheckOnlyUsb 1\r\n");
            }
            catch
            {
                // For old device it may not work
            }

            // The before and after timestamps bracket only the locked driver call; the trace below
            // reports its duration in seconds.
            var before = DateTime.Now;
            // Serializes the device listing with any other code that takes BykShared.Lock.
            lock (BykShared.Lock)
            {
                // Request for instrument information
                operationResult = NativeMethods.BYKCom_ListDevices(outputBuf, USB_MAXRES, ref cnt);
            }
            var after = DateTime.Now;
            Trace.WriteLine(DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                            " -- Command ListInstruments was executed for " + (after - before).TotalSeconds +
                            " seconds");
            Trace.Flush();

            // Check if the operation was performed correctly
            if (operationResult == 0 && cnt == 0)
                return new BYKConnection[0];

            // Reached for a non-zero result, or a zero result with a negative count;
            // ValidateCmdOutput rejects both.
            if (!ValidateCmdOutput(operationResult, cnt))
            {
                var errorDescription = GetDllErrorDescription(operationResult, cnt);
                throw new BYKmacInstrumentException("Error during instrument detection: " + errorDescription);
            }

            // Instrument detected
            var str = outputBuf.ToString().Substring(0, cnt);

            var listDevices = new List<BYKConnection>();
            // Dropping empty entries keeps a trailing CRLF from producing an empty record. Example
            // record: 3\t"NAME"\t1\t2\t100234\t1.05\t4567 gives port 3, id NAME, type 1, subtype
            // 2, serial 100234, firmware 1.05 and catalog number 4567.
            var instruments = str.Split(new[] {"\r\n"}, StringSplitOptions.RemoveEmptyEntries);
            foreach (var instrument in instruments)
            {
                // A record with fewer than six fields throws IndexOutOfRangeException in here.
                // That exception, or a bad serial number, aborts the whole detection; the original
                // exception becomes the InnerException.
                try
                {
                    // The information is separated by tabs, one USB device per line is returned
                    var items = instrument.Split('\t');

                    // Convert the USB port and handle to integers
                    byte u;
                    // Trim('\n') removes a stray line feed left from the split. A failed parse
                    // leaves u at 0 and only logs a warning.
                    if (!byte.TryParse(items[0].Trim('\n'), out u))
                        Trace.TraceWarning(instrument + " - " + items[0] +
                                           " cannot be parsed to USB Port (byte)");

                    // The instrument identifier, with the quote characters removed
                    var instrumentId = items[1].Replace("\"", "").Trim();

                    byte iType;
                    // The type and subtype behave like the port: an unparsable value becomes 0
                    // with a warning.
                    if (!byte.TryParse(items[2], out iType))
                        Trace.TraceWarning(instrument + " - " + items[2] +
                                           " cannot be parsed to Instrument Type (byte)");

                    byte iSubType;
                    if (!byte.TryParse(items[3], out iSubType))
                        Trace.TraceWarning(instrument + " - " + items[3] +
                                           " cannot be parsed to Instrument Sub Type (byte)");

                    int sNum;
                    // The serial number is the only numeric field whose failure throws, because
                    // the connection is identified by it.
                    if (!int.TryParse(items[4], out sNum))
                        throw new FormatException(instrument + " - " + items[4] +
                                                  " cannot be parsed to Instrument Serial Number (int)");

                    // The firmware field is kept as raw text.
                    var fw = items[5];

                    // Create the new BYK connection
                    var instConn = new BYKConnection(instrumentId, sNum, u, iType, iSubType, fw);
                    // A seventh field, when present, is the optional catalog number; if it doesn't
                    // parse, the connection keeps its default catalog number.
                    if (items.Length > 6)
                    {
                        int catalogNumber;
                        if (int.TryParse(items[6], out catalogNumber))
                            instConn.CatalogNumber = catalogNumber;
                        else
                            Trace.TraceWarning(instrument + " - " + items[6] +
                                               " cannot be parsed to CatalogNumber (int)");
                    }
                    else
                    {
                        Trace.TraceInformation(instrument + " - does not contain a CatalogNumber.");
                    }

                    listDevices.Add(instConn);
                }
                catch (Exception ex)
                {
                    // CRLFs in the full output are replaced by '|' so that the entire device list
                    // fits on one trace line.
                    Trace.TraceError("Failed to parse instrument list " + instrument + ". Output " +
                                     str.Replace("\r\n", "|") + ". Exception " + ex.Message + ". " +
                                     ex.GetBaseException().Message);
                    throw new Exception("Incomplete info received from the instrument (info: " + instrument +
                                        "). Check if the device is connected correctly and it has battery. " +
                                        "Detection canceled due to an exception: " + ex.Message, ex);
                }
            }

            return listDevices.ToArray();
        }

        //with trials for macReflect
        public static unsafe string ExecuteFmtCommand(int instrumentHandle, byte[] command, int trials = 50)
        {
            // Check if driver is correctly loaded
            if (!NativeMethods.Available)
                throw new DllNotFoundException("Couldn't find: '" + NativeMethods.Driver + "'\n" +
                                               "Please install " + NativeMethods.DriverPrerequisites + ".");

            // Output variables
            var bytesOut = 0;
            // Counts the attempts actually made; the count is traced and is at most trials, but at
            // least 1.
            var trialsCnt = 0;

            uint operationResult;
            var outputBuf = new StringBuilder(USB_MAXRES);

            // Pins the command array so that the pointer stays valid across all retries. The
            // command must be non-empty, because command[0] is read below.
            fixed (byte* pCmd = command)
            {
                // The do-while runs at least once, even when trials ≤ 0. It stops at the first
                // attempt that returns 0 with a non-empty reply; otherwise it keeps the result of
                // the last attempt.
                do
                {
                    trialsCnt++;

                    // Send command to device and get bytes resultant string 
                    operationResult = NativeMethods.BYKCom_FmtCommand(instrumentHandle, pCmd, command.Length,
                        outputBuf, USB_MAXRES,
                        ref bytesOut);

                    // Retry until the correct output is read or reach the maximum number of trials 
                    if (operationResult == 0 && bytesOut > 0)
                        break;
                } while (trialsCnt < trials);
            }

            // Trace executed instruction
            var cmdID = command.Length > 1 ? command[1] * 256 + command[0] : command[0];
            // cmdID above reads the first two bytes as a little-endian 16-bit value. For example,
            // {0x4D, 0x00, ...} gives 77, which is the character code of the first command
            // character as written by ConvertCommandToByteArray.
            var strCmd = new StringBuilder("byte[]: ");
            foreach (var b in command)
                strCmd.Append(b).Append(",");

            // The trace shows the command id, every command byte, the attempt count, the final
            // result and the reply length.
            Trace.WriteLine($" -- command {cmdID} ({strCmd.ToString().TrimEnd(',')}) was executed " + trialsCnt +
                            $" time(s). Result {operationResult}, output {bytesOut} bytes.");
            // Only the first 120 characters of a long reply are traced, with tabs shown as '|'.
            if (bytesOut > 120)
                Trace.WriteLine(" -- output: " + outputBuf.ToString().Substring(0, 120).Replace('\t', '|') + "...");
            else if (bytesOut > 0)
                Trace.WriteLine(" -- output: " + outputBuf.ToString().Replace('\t', '|'));
            Trace.Flush();

            // Check if the operation was performed correctly
            if (!ValidateCmdOutput(operationResult, bytesOut))
            {
                // Validation comes after tracing, so failed commands are logged too. A zero result
                // with zero bytes fails here with the "No reply" message.
                var errorDescription = GetDllErrorDescription(operationResult, bytesOut);
                throw new BYKmacInstrumentException("Error during command execution: " + errorDescription);
            }

            // Returns the buffer's whole contents, not a substring cut to bytesOut.
            return outputBuf.ToString();
        }

        /// <summary>
        /// Unlike ExecuteFmtCommand, this method retries only while the result is non-zero and
        /// accepts an empty reply. It returns nothing, and after tracing it throws only if the last
        /// result is still non-zero.
        /// </summary>
        public static unsafe void ExecuteSimpleFmtCommand(int instrumentHandle, byte[] command, int trials = 50)
        {
            var cnt = 0;
            uint operationResult;
            var outputBuf = new StringBuilder(USB_MAXRES);
            var trialsCnt = 0;

            // Check if driver is correctly loaded
            if (!NativeMethods.Available)
                throw new DllNotFoundException("Couldn't find: '" + NativeMethods.Driver + "'\n" +
                                               "Please install " + NativeMethods.DriverPrerequisites + ".");

            // Pinning keeps pCmd valid for every retry; an empty command fails later at
            // command[0].
            fixed (byte* pCmd = command)
            {
                // Stops at the first zero result even when the reply is empty, or after trials
                // attempts; it always runs at least once.
                do
                {
                    trialsCnt++;
                    // Execute the command
                    operationResult = NativeMethods.BYKCom_FmtCommand(instrumentHandle, pCmd, command.Length,
                        outputBuf, USB_MAXRES, ref cnt);

                    // Retry until a correct operation status was received and number of trials was not achieved
                } while (operationResult != 0 && trialsCnt < trials);
            }

            // Trace executed instruction
            var cmdID = command.Length > 1 ? command[1] * 256 + command[0] : command[0];
            var strCmd = new StringBuilder("byte[]: ");
            foreach (var b in command)
                strCmd.Append(b).Append(",");

            Trace.WriteLine(string.Format(" -- command {0} ({1}) was executed " + trialsCnt +
                                          " time(s). Result {2}, output {3} bytes.", cmdID,
                strCmd.ToString().TrimEnd(','),
                operationResult, cnt));
            if (cnt > 120)
                Trace.WriteLine(" -- output: " + outputBuf.ToString().Substring(0, 120).Replace('\t', '|') + "...");
            else if (cnt > 0)
                Trace.WriteLine(" -- output: " + outputBuf.ToString().Replace('\t', '|'));
            Trace.Flush();

            // Check if the operation was performed correctly
            if (operationResult != 0)
            {
                // The result is non-zero at this point, so only its code shapes the description.
                var errorDescription = GetDllErrorDescription(operationResult, cnt);
                throw new BYKmacInstrumentException("Error during command execution: " + errorDescription);
            }
        }

        /// <summary>
        /// Encodes the first character as two UTF-16 little-endian bytes and each remaining
        /// character as one ASCII byte. For example, "A12" becomes {0x41, 0x00, 0x31, 0x32}. An
        /// empty string throws at Substring(0, 1).
        /// </summary>
        private static byte[] ConvertCommandToByteArray(string str)
        {
            var enc = new UnicodeEncoding();
            var enc2 = new ASCIIEncoding();
            var bytesCmd = enc.GetBytes(str.Substring(0, 1));

            // The length is str.Length + 1: two bytes for the first character plus one for each of
            // the others. This is why the ASCII step must give exactly one byte per character.
            var cmd = new byte[str.Length + 1];
            cmd[0] = bytesCmd[0];
            cmd[1] = bytesCmd[1];
            if (str.Length > 1)
            {
                // ASCIIEncoding replaces non-ASCII characters with '?', still one byte each, so
                // the copy loop never overruns cmd.
                var bytesArgs = enc2.GetBytes(str.Substring(1, str.Length - 1));
                for (var i = 2; i < bytesArgs.Length + 2; i++) cmd[i] = bytesArgs[i - 2];
            }

            return cmd;
        }

        /// <summary>
        /// Sends the string as a command with the default 50 trials and returns the reply parsed as
        /// an int. output is assigned before parsing, and Convert.ToInt32 throws FormatException
        /// for any reply that isn't a plain integer, such as tab-separated fields.
        /// </summary>
        public static int ExecuteAndHandleFormattedCommand(int instrumentHandle, string command, out string output)
        {
            var cmdBytes = ConvertCommandToByteArray(command);

            output = ExecuteFmtCommand(instrumentHandle, cmdBytes);

            return Convert.ToInt32(output);
        }

        /// <summary>
        /// Checks the operation result and number of bytes returned for the operation ;
        /// for ListInstruments, 0 bytes length is a valid result
        /// for ExecuteFormattedCommand, 0 or less bytes length is an invalid result
        /// </summary>
        /// <param name="result"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static bool ValidateCmdOutput(uint result, int length)
        {
            // A zero result with zero bytes counts as invalid; ListInstruments checks that case
            // itself before calling this method.
            return result == 0 && length > 0;
        }

        /// <summary>
        /// Check the driver documentation about dealing with the error numbers of the device (protocol errors or device errors)
        /// </summary>
        public static string GetDllErrorDescription(uint errorNumber, int length)
        {
            // For a zero result, only the length separates "Ok" from "No reply"; callers that pass
            // -1 always get "Ok".
            if (errorNumber == 0)
                return length != 0
                    ? "Ok"
                    : "No reply from Byk instrument. \n Check instrument connection.";

            // The low 16 bits hold the protocol error and the high 16 bits hold the device error.
            // Example: 0x00050003 gives device error 5 and protocol error 3.
            var protocolError = (UInt16) (errorNumber & 0x0000FFFF);
            var deviceError = (UInt16) ((errorNumber & 0xFFFF0000) >> 16);

            // A non-zero device error takes priority, and the protocol half is then not reported.
            if (deviceError != 0)
                return Enum.IsDefined(typeof(DeviceError), deviceError)
                    ? ((DeviceError) deviceError).ToString()
                    : "Unknown error (" + deviceError + ")";

            // The text is the enum member's name, or "Unknown error (n)" when n is not a defined
            // member.
            return Enum.IsDefined(typeof(ProtocolError), protocolError)
                ? ((ProtocolError) protocolError).ToString()
                : "Unknown error (" + protocolError + ")";
        }

        /// <summary>
        ///  Get the Device error list (check driver documentation for more information)
        /// </summary>
        /// <param name="errorNumber"></param>
        /// <returns></returns>
        public static string GetReadingErrorDescription(ulong errorNumber)
        {
            // Convert.ToUInt32 throws OverflowException for values above uint.MaxValue.
            var errors = Convert.ToUInt32(errorNumber);

            var sb = new StringBuilder("Error: ");

            // Check each possible bit flag
            CheckReadingError(ref errors, MeasurementError.PinsNotPressed, sb, "Pins: not pressed");
            CheckReadingError(ref errors, MeasurementError.MotorDefect, sb, "Motor: defect");
            CheckReadingError(ref errors, MeasurementError.LEDDefect, sb, "LED: defect");
            CheckReadingError(ref errors, MeasurementError.ErrorCalibSpectroLightTrap, sb,
                "Calibration error: spectro light trap");
            CheckReadingError(ref errors, MeasurementError.ErrorCalibSpectroWhiteTile, sb,
                "Calibration error: spectro white tile");
            CheckReadingError(ref errors, MeasurementError.UnitTempTooLowOrHigh, sb,
                "Unit temperature out of range: too high or too low");
            CheckReadingError(ref errors, MeasurementError.BatteryEmpty, sb, "Battery: empty");
            CheckReadingError(ref errors, MeasurementError.AmbientLightDetection, sb, "Ambient light detected");
            CheckReadingError(ref errors, MeasurementError.LEDReadingTooLow, sb, "LED: reading too low");
            CheckReadingError(ref errors, MeasurementError.CalibrationIntervalExpired, sb,
                "Calibration interval expired");
            CheckReadingError(ref errors, MeasurementError.ErrorCameraWhiteClibration, sb,
                "Calibration error: camera white tile");
            CheckReadingError(ref errors, MeasurementError.CyanCheckIntervalExpired, sb,
                "Cyan check: interval expired");
            CheckReadingError(ref errors, MeasurementError.FGPADeffect, sb, "FPGA: defect");
            CheckReadingError(ref errors, MeasurementError.MotorPositionNotFound, sb, "Motor: position not found");
            CheckReadingError(ref errors, MeasurementError.MotorEncoderDefect, sb, "Motor: encoder defect");
            CheckReadingError(ref errors, MeasurementError.MotorLightBarrier, sb, "Motor: light barrier error");
            CheckReadingError(ref errors, MeasurementError.SpectroErrorCyanTile, sb, "Spectro error: cyan tile");
            CheckReadingError(ref errors, MeasurementError.AnodeShifted, sb, "LED: anode output shifted");
            CheckReadingError(ref errors, MeasurementError.UnitNotCalibrated, sb, "Unit: not calibrated");
            CheckReadingError(ref errors, MeasurementError.HumidityTooHigh, sb, "Humidity out of range: too high");
            CheckReadingError(ref errors, MeasurementError.SurfaceTemperatureTooHighLow, sb,
                "Surface temperature out of range: too high or too low");
            CheckReadingError(ref errors, MeasurementError.BatteryLow, sb, "Battery: low");
            CheckReadingError(ref errors, MeasurementError.CameraDefect, sb, "Camera: defect");
            CheckReadingError(ref errors, MeasurementError.CalibrationRobotic, sb, "Robotic calibration error");
            CheckReadingError(ref errors, MeasurementError.MotorParkPosition, sb, "Motor: not in park position");
            CheckReadingError(ref errors, MeasurementError.FluorescentSignalOutOfRange, sb,
                "Fluorescent signal: out of range");

            // There are some errors which are still unknown
            if (errors != 0)
            {
                if (sb.Length > 0)
                    sb.Append(" - ");

                // Bits still set after all the checks above match no listed flag; they are
                // reported together as one decimal number.
                sb.Append("Unknown error(s) detected (" + errors + ")");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Tests one flag against the running mask. If any of the flag's bits are set, it appends
        /// the message with a " - " separator. Bits that were never set are left as they were.
        /// </summary>
        public static void CheckReadingError(ref uint errors, MeasurementError error, StringBuilder list, string message)
        {
            if ((errors & (uint) error) == 0)
                return;

            if (list.Length > 0)
                list.Append(" - ");

            // After appending, the flag's bits are cleared from errors, so only unlisted bits
            // remain at the end. Example: errors 0b0110 with flag 0b0010 leaves 0b0100.
            list.Append(message);

            // Remove the bit flag
            errors = errors & ~(uint) error;
        }

        public static void Validate(string[] items, int index, string expected)
        {
            if (index < 0 || index >= items.Length)
                throw new ArgumentOutOfRangeException(
                    $"Invalid index {index} specified for item {expected}.");

            // ItemToString strips the surrounding quotes, and the comparison ignores case, so
            // "\"Abc\"" matches the expected value abc.
            var actual = ItemToString(items, index);
            if (!actual.Equals(expected, StringComparison.OrdinalIgnoreCase))
                throw new WorkListInvalidFormatException(expected, actual, index);
        }

        /// <summary>
        /// Non-throwing counterpart of Validate: it returns false for an out-of-range index instead
        /// of throwing, and strips quotes the same way.
        /// </summary>
        public static bool Check(string[] items, int index, string expected)
        {
            if (index < 0 || index >= items.Length)
                return false;

            var actual = items[index];

            if (actual.StartsWith("\"") && actual.EndsWith("\""))
                actual = actual.Substring(1, actual.Length - 2);

            return actual.Equals(expected, StringComparison.OrdinalIgnoreCase);
        }

        public static string ItemToString(string[] items, int index)
        {
            if (index < 0 || index >= items.Length)
                throw new ArgumentOutOfRangeException(
                    $"Invalid index {index} specified.");

            var str = items[index];

            // Quotes are removed only when the item both starts and ends with one. "\"ABC\"" gives
            // ABC, while "\"ABC" is returned unchanged.
            if (str.StartsWith("\"") && str.EndsWith("\""))
                return str.Substring(1, str.Length - 2);

            return str;
        }

        public static double ItemToDouble(string[] items, int index)
        {
            if (index < 0 || index >= items.Length)
                throw new ArgumentOutOfRangeException(
                    $"Invalid index {index} specified.");

            double n;
            // Only a decimal point and an exponent are allowed, with '.' as the separator. A
            // leading sign, whitespace or a thousands separator makes the parse fail and throw.
            // Example: "1.5E2" gives 150.
            if (!double.TryParse(items[index],
                System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent,
                System.Globalization.CultureInfo.InvariantCulture, out n))
                throw new WorkListInvalidDoubleFormatException(items[index], index);

            return n;
        }

        public static double[] ItemsToReflectionArray(string[] items, int startIndex, int length, double factor)
        {
            if (startIndex < 0 || startIndex >= items.Length)
                throw new ArgumentOutOfRangeException(
                    $"Invalid index {startIndex} specified.");

            if (length < 1)
                throw new ArgumentOutOfRangeException(
                    $"Invalid length {length} specified. Length must be greater than zero");

            // Example: with 10 items, start 8 and length 3, the end index is 10, which is ≥ 10 and
            // throws.
            if (startIndex + length - 1 >= items.Length)
                throw new ArgumentOutOfRangeException(
                    $"Invalid end index {startIndex + length - 1} specified.");

            var numbers = new double[length];

            int i = 0, j = startIndex;
            while (i < length)
            {
                // Each item goes through ItemToDouble, so an unparsable value throws with its own
                // index. Example: "50" with factor 0.01 gives 0.5.
                numbers[i] = ItemToDouble(items, j) * factor;
                ++i;
                ++j;
            }

            return numbers;
        }

        public static int ItemToInt(string[] items, int index)
        {
            if (index < 0 || index >= items.Length)
                throw new ArgumentOutOfRangeException(
                    $"Invalid index {index} specified.");

            int n;
            // Only a leading sign is allowed: "+7" and "-7" parse, while " 7" and "7.0" throw
            // WorkListInvalidIntFormatException.
            if (!int.TryParse(items[index], System.Globalization.NumberStyles.AllowLeadingSign,
                System.Globalization.CultureInfo.InvariantCulture, out n))
                throw new WorkListInvalidIntFormatException(items[index], index);

            return n;
        }

        public static bool ItemToBool(string[] items, int index)
        {
            // Any non-zero integer counts as true, for example "2"; text that isn't an integer
            // throws through ItemToInt.
            int n = ItemToInt(items, index);
            return n != 0;
        }

        public static DateTime ItemToDateTime(string[] items, int index)
        {
            if (index < 0 || index >= items.Length)
                throw new ArgumentOutOfRangeException(
                    $"Invalid index {index} specified.");

            var str = items[index];

            double n;
            // No sign is allowed, so negative day counts throw; fractional days carry the time of
            // day.
            if (!double.TryParse(str, System.Globalization.NumberStyles.AllowDecimalPoint,
                System.Globalization.CultureInfo.InvariantCulture, out n))
                throw new WorkListInvalidDateTimeFormatException(str, index);

            // This is the OLE Automation base date; the value is a number of days after it.
            DateTime date = new DateTime(1899, 12, 30);

            // Example: "1.5" gives a point one and a half days after the base date, at noon.
            return date.AddDays(n);
        }

        /// <summary>
        /// calculates the datetime of the instrument by converting the values accordingly
        /// </summary>
        /// <param name="instrumentDate"></param>
        /// <returns></returns>
        public static DateTime ConvertToDate(string instrumentDate)
        {
            // A null or empty value gives DateTime.MinValue instead of throwing.
            if (string.IsNullOrEmpty(instrumentDate)) return DateTime.MinValue;

            var x = instrumentDate.Split('\t');

            var values = new int[x.Length];

            // Each field except index 3 is read as a decimal int, written out in hex and read back
            // as decimal. For example, "18" becomes 0x12, then "12", then 12. Field 3 is skipped
            // and may hold anything. A value whose hex form contains a letter, such as 26 giving
            // "1a", makes Convert.ToInt32 throw FormatException.
            for (var i = 0; i < x.Length; i++)
                if (i != 3)
                    values[i] = Convert.ToInt32(string.Format("{0:x}", Convert.ToInt32(x[i])));

            // The field order is seconds, minutes, hours, (skipped), day, month, and a year offset
            // from 2000. Fewer than seven fields throws IndexOutOfRangeException.
            return new DateTime(values[6] + 2000, values[5], values[4], values[2], values[1], values[0]);
        }

        public static bool GetDoubleValue(string[] items, string item, int startIndex, out double dbl)
        {
            dbl = 0;
            // Looks from startIndex for a quoted item equal to the label, ignoring case; the value
            // is the item right after it.
            for (var i = startIndex; i < items.Length; i++)
                if (items[i].StartsWith("\"") && ItemToString(items, i).Equals(item, StringComparison.OrdinalIgnoreCase))
                {
                    ++i;
                    double n;
                    // If the item after the first matching label is missing or not a number, the
                    // search stops and returns false without looking at later labels; dbl stays 0.
                    if (i >= items.Length || !double.TryParse(items[i],
                        System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent,
                        System.Globalization.CultureInfo.InvariantCulture, out n))
                        break;

                    dbl = n;
                    return true;
                }

            return false;
        }

        public static int GetPosition(string[] items, string item)
        {
            for (var i = 0; i < items.Length; i++)
                if (items[i].StartsWith("\"") && ItemToString(items, i).Equals(item, StringComparison.OrdinalIgnoreCase))
                    return i;

            // 0 is returned both for a match at index 0 and for no match at all.
            return 0;
        }
    }
}
