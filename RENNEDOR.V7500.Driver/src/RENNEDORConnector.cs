/*
 * Wraps a native scale client library reached through P/Invoke: a handle from Scale_open is used
 * for text commands sent with Scale_command, and the replies are semicolon-separated text. Command
 * is the one path to the device. It opens the connection on demand, turns the reply bytes into a
 * string and converts both negative reply lengths and error replies into RENNEDORException.
 * Connect first ends any running srvcom process, then opens the port, sets weighing stability and
 * reads the serial number and firmware version. The public methods build command strings and pick
 * fields out of the replies. Dispose or the finalizer closes the handle once.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace RENNEDOR.V7500.Driver
{
    public class RENNEDORConnector : IDisposable
    {
        /// <summary>
        /// Port name passed to Scale_open together with the mode string "CLI".
        /// </summary>
        private readonly string _comPort;
        public string SerialNumber { get; private set; }
        public string FirmwareVersion { get; private set; }

        #region Api

        /// <summary>
        /// Native handle: a positive value means open, zero means closed, and a negative value
        /// returned by Scale_open is an error code.
        /// </summary>
        private IntPtr handle = IntPtr.Zero;

        internal RENNEDORConnector(string port)
        {
            _comPort = port;
        }

        /// <summary>
        /// Sends one command and returns the raw reply text, opening the connection first if no
        /// handle is open. Every failure, including those raised by the helpers below, is rethrown
        /// as a new RENNEDORException built from the original message.
        /// </summary>
        private string Command(string cmd)
        {
            // The native call is given 99 as its limit, so one byte of this 100-byte buffer stays
            // free.
            byte[] answer = new byte[100];
            string response = "";
            int length = 0;
            try
            {
                // Command and Connect call each other. Connect sets the handle before it issues
                // its setup commands, so IsConnected is already true there and no recursion
                // follows.
                if (!IsConnected())
                    Connect();

                NativeMethods.Command(handle, cmd, cmd.Length, answer, 99, ref length);

                // A positive length is reply text, a negative one is a library error code, and
                // zero leaves the response empty.
                if (length > 0)
                {
                    // Each byte becomes the char with the same code. A NUL char is appended, so
                    // the string is one char longer than the reply; the parsers cut at '\r' or
                    // take inner fields.
                    char[] charValue = new char[length + 1];
                    for (int i = 0; i < length; i++)
                        charValue[i] = (char)answer[i];
                    charValue[length] = '\0';
                    response = new string(charValue);
                    ThrowExceptionFromResult(response);
                }
                else if (length < 0)
                    return ThrowExceptionFromErrorCode(length);

                return response;
            }
            catch (Exception e)
            {
                // Wraps every exception, including a RENNEDORException from the helpers, in a new
                // one with the same message, so the thrown exception's ErrorCode is 0.
                throw new RENNEDORException(e.Message);
            }
        }

        /// <summary>
        /// Returns true or throws. A handle that is not positive is treated as an error code and
        /// raised through ThrowExceptionFromErrorCode.
        /// </summary>
        public bool Connect()
        {
            try
            {
                // Ends any running srvcom process tree before the port is opened.
                KillSrvCom();
                handle = NativeMethods.Connect(_comPort, "CLI");
                if (!IsConnected())
                    ThrowExceptionFromErrorCode(handle.ToInt32());
                else
                {
                    // Sends "W;S;3;1": stability control on, a three second timeout and
                    // HighRes.Ten, whose value is 1.
                    ConfigureWeightStability(withStabilityControl: true, timeoutInSeconds: 3, highRes: HighRes.Ten);

                    // The serial number is taken only from a reply with exactly one ';', as the
                    // text after it up to the first '\r'; otherwise SerialNumber stays null. The
                    // firmware version below is read the same way.
                    var split = Command("SI;N").Split(';');
                    if (split.Length == 2)
                    {
                        split = split[1].Split('\r');
                        SerialNumber = split[0];
                    }

                    split = Command("SI;V").Split(';');
                    if (split.Length == 2)
                    {
                        split = split[1].Split('\r');
                        FirmwareVersion = split[0];
                    }
                    return true;
                }
            }
            catch (Exception) { throw; }
            return false;
        }

        public bool IsConnected()
        {
            return handle.ToInt32() > 0;
        }

        /// <summary>
        /// Builds a W command in which an empty field means an unset option. Example: false, null
        /// and None give "W;;", and the high-resolution field is left out entirely.
        /// </summary>
        public void ConfigureWeightStability(bool withStabilityControl, int? timeoutInSeconds = null, HighRes highRes = HighRes.None)
        {
            var cmd = new StringBuilder("W");
            cmd.Append(withStabilityControl ? ";S" : ";");
            cmd.Append(timeoutInSeconds.HasValue ? $";{timeoutInSeconds}" : ";");
            cmd.Append(highRes == HighRes.None ? "" : $";{(int)highRes}");

            Command(cmd.ToString());
        }

        public void Tare()
        {
            Command("T;S");
        }

        /// <summary>
        /// Takes the third of exactly four ';' fields, which RunCommunicationLoop then strips of
        /// spaces and 'g'; any other field count returns null, which the loop skips.
        /// </summary>
        public string ReadWeight()
        {
            var split = Command("W").Split(';');
            if (split.Length != 4)
                return null;

            return split[2];
        }

        /// <summary>
        /// Cuts the text between the last ';' and the first '\r' and parses it as a KeyPresses name
        /// or number, e.g. "...;119\r" gives "119", which maps to MEM. Unparsable text, a reply
        /// without '\r' (negative Substring length) and any exception from Command all give
        /// NoKeyPress.
        /// </summary>
        public KeyPresses GetLastButtonPressed()
        {
            try
            {
                string cmdResponse = Command("KB;G");
                string buttonPressed = cmdResponse.Substring(cmdResponse.LastIndexOf(';') + 1, cmdResponse.IndexOf('\r') - cmdResponse.LastIndexOf(';') - 1);
                if (!Enum.TryParse(buttonPressed, out KeyPresses result))
                    return KeyPresses.NoKeyPress;

                return result;
            }
            catch
            {
                return KeyPresses.NoKeyPress;
            }
        }

        /// <summary>
        /// Parses the target with the thread's current culture, zeroes the target with "TP;W;0.0",
        /// reads the present weight and sets the target to the sum with one decimal. Example:
        /// target "5.00" with 2.0 on the scale sends "TP;W;7.0". When the weight reply does not
        /// have four fields, 0 is used as the present weight.
        /// </summary>
        public void SetTargetWeight(string targetWeight)
        {
            double currentWeight = 0;
            double valueToSet = double.Parse(targetWeight);
            Command("TP;W;0.0");
            var split = Command("W").Split(';');
            if (split.Length == 4)
                currentWeight = double.Parse(split[2]);
            Command("TP;W;" + (currentWeight + valueToSet).ToString("F1"));
        }

        #endregion Api

        #region API helpers

        /// <summary>
        /// SuppressUnmanagedCodeSecurity skips the runtime's security stack walk on each native
        /// call. All three entry points work with the handle from Scale_open.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        private class NativeMethods
        {
            // Connects to serial port <comPort> via module SrvCom
            [DllImport("scal_cli.dll", EntryPoint = "Scale_open", SetLastError = true)]
            internal static extern IntPtr Connect(string comPort, string modus);

            // Terminates connection via SrvCom
            [DllImport("scal_cli.dll", EntryPoint = "Scale_close", SetLastError = true)]
            internal static extern int CloseHandle(IntPtr handle);

            // Sends command to SrvCom for further redirection to the serial port
            [DllImport("scal_cli.dll", EntryPoint = "Scale_command", SetLastError = true)]
            internal static extern int Command(IntPtr handle, string outdata, int outcount, byte[] indata, int maxdata, ref int incount);
        }

        /// <summary>
        /// Member order gives None 0, Ten 1, Hunderd 2 and Internal 3. ConfigureWeightStability
        /// sends that number and leaves the field out for None.
        /// </summary>
        public enum HighRes { None, Ten, Hunderd, Internal }

        /// <summary>
        /// Values are matched against the numeric key field of the KB;G reply; NoKeyPress 0 is also
        /// the fallback for unparsable replies.
        /// </summary>
        public enum KeyPresses
        {
            NoKeyPress = 0,
            Toggle = 42,
            ToggleLongPress = 44,
            Tare = 51,
            TareLongPress = 53,
            F = 116,
            FLongPress = 118,
            MEM = 119,
            REC = 120,
            MEMLongPress = 121,
            RECLongPress = 122,
            CursorUp = 123,
            CursorDown = 124,
            CursorUpLongPress = 125,
            CursorDownLongPress = 126
        }

        /// <summary>
        /// Runs taskkill with /F /T to force-end every srvcom.exe and its child processes without a
        /// window, and blocks until taskkill exits. Nothing happens when no process named srvcom is
        /// running.
        /// </summary>
        private static void KillSrvCom()
        {
            if (Process.GetProcessesByName("srvcom").Any())
            {
                try
                {
                    var startInfo = new ProcessStartInfo("taskkill", "/F /T /IM srvcom.exe")
                    {
                        WindowStyle = ProcessWindowStyle.Hidden,
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true
                    };
                    Process.Start(startInfo).WaitForExit();
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        private static void ThrowExceptionFromResult(string result)
        {
            if (string.IsNullOrEmpty(result))
                return;

            var errors = result.Split(';');
            if (errors.Length >= 2 && errors[0] == "ED")
            {
                if (errors[1].Contains("I") || errors[1].Contains("F"))
                {
                    string errorCodeMsg;
                    int errorCode = 0;
                    if (errors.Length >= 3)
                        int.TryParse(errors[2], out errorCode);

                    switch (errorCode)
                    {
                        case 2:
                            errorCodeMsg = "Weight is not zero at start of calibration";
                            break;
                        case 54:
                            errorCodeMsg = "Weight underflow";
                            break;
                        case 300:
                            errorCodeMsg = "Internal error number of device driver";
                            break;
                        case 310:
                        case 311:
                            errorCodeMsg = "Scale communication time -out";
                            break;
                        case 312:
                            errorCodeMsg = "Initialisation of scale communication failed";
                            break;
                        case 399:
                            errorCodeMsg = "Illegal scale type: the connected scale is not supported by the used scale driver";
                            break;
                        default:
                            errorCodeMsg = "Unknown error.";
                            break;
                    }
                    throw new RENNEDORException(errorCodeMsg) { ErrorCode = errorCode };
                }
            }
        }

        /// <summary>
        /// Always throws; the string return type lets Command write return
        /// ThrowExceptionFromErrorCode(length). Codes outside -31 to -1 get a message that includes
        /// the number.
        /// </summary>
        private static string ThrowExceptionFromErrorCode(int errorCode)
        {
            string errorReason;
            switch (errorCode)
            {
                case -31:
                    errorReason = "WR-> Internal error communication Client -> Server Internal error, please report to SARTORIUS";
                    break;
                case -30:
                    errorReason = "WR-> Call back function and Window handle are zero.";
                    break;
                case -29:
                    errorReason = "WR-> Call back function and Window handle are zero.";
                    break;
                case -28:
                    errorReason = "WR-> Call back function and Window handle not zero.";
                    break;
                case -27:
                    errorReason = "WR-> Com port number too high, at moment COM1 ... COM8 allowed.";
                    break;
                case -26:
                    errorReason = "WR-> Problems on serial Communication.";
                    break;
                case -25:
                    errorReason = "WR-> Connection successful, but scale unknown.";
                    break;
                case -24:
                    errorReason = "WR-> Server-DLL function calls illegal used.";
                    break;
                case -23:
                    errorReason = "WR-> No Success on Loading Server-DLL function calls.";
                    break;
                case -22:
                    errorReason = "WR-> No Success on Loading Server-DLL.";
                    break;
                case -21:
                    errorReason = "WR-> No Success on Write to DDE-Server.";
                    break;
                case -20:
                    errorReason = "WR-> Read timeout in DDE-Interface.";
                    break;
                case -19:
                    errorReason = "WR-> Comport can not be opened, not available, or used by another application.";
                    break;
                case -18:
                    errorReason = "WR-> Automatic server start yet not supported for 16-bit.";
                    break;
                case -17:
                    errorReason = "WR-> Automatic server start was not possible the program SRVCOM.EXE must in the working directory of the calling program or must be accessible with the PATH environment variable.";
                    break;
                case -16:
                    errorReason = "WR-> Open status from server signals: Scale is already open the scale interface can be opened only once at a time";
                    break;
                case -15:
                    errorReason = "WR-> Open status from server is too short Internal error, please report to SARTORIUS.";
                    break;
                case -14:
                    errorReason = "WR-> Internal error communication Client -> Server Internal error, please report to SARTORIUS.";
                    break;
                case -13:
                    errorReason = "WR-> Internal error communication Client -> Server The announced receive buffer is smaller than the length of the received data";
                    break;
                case -12:
                    errorReason = "WR-> Internal error communication Client -> Server Internal error, please report to SARTORIUS";
                    break;
                case -11:
                    errorReason = "WR-> Internal error communication Client -> Server may happen, if the server process is stopped, although a connection from a client process is open you can try, to force a scale_close() call, so the assumed connection will be closed and a newly call of scale_open() will be successful.";
                    break;
                case -10:
                    errorReason = "WR-> Internal error communication Client -> Server the connection channel is not opened, but a receive is initiated.";
                    break;
                case -9:
                    errorReason = "WR-> Internal error communication module: may happen, if scale_command() is called before scale_open()";
                    break;
                case -8:
                    errorReason = "WR-> Read time out on COM-Port";
                    break;
                case -7:
                    errorReason = "WR-> Read time out on COM-Port.";
                    break;
                case -6:
                    errorReason = "WR-> Cannot connect to scale The server is working, but the scale on the announced COM-port is not accessible. The retry mechanism implies, that this error will be received after about 30 to 45 secs.";
                    break;
                case -5:
                    errorReason = "WR-> Cannot receive Open status from server Internal error, please report to SARTORIUS";
                    break;
                case -4:
                    errorReason = "WR-> Begins not 'COM'";
                    break;
                case -3:
                    errorReason = "WR-> Cannot initiate DDE interface This error may perhaps happen, if the Windows system is not complete installed or corrupt.";
                    break;
                case -2:
                    errorReason = "WR-> Cannot connect server. This can happen, if you assume that the Server is started, but this is not true.";
                    break;
                case -1:
                    errorReason = "WR-> Write string is longer than internal buffers.";
                    break;
                default:
                    errorReason = "WR-> Unknown error. Error code # " + errorCode + ".";
                    break;
            }
            throw new RENNEDORException(errorReason) { ErrorCode = errorCode };
        }

        #endregion API helpers

        #region IDispose interface

        /// <summary>
        /// Closes a handle that was never disposed when the object is collected.
        /// </summary>
        ~RENNEDORConnector()
        {
            Dispose(false);
        }

        /// <summary>
        /// Zeroing the handle after Scale_close makes a second Dispose do nothing; the disposing
        /// flag is not used.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (handle.ToInt32() > 0)
            {
                NativeMethods.CloseHandle(handle);
                handle = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDispose interface
    }
}
