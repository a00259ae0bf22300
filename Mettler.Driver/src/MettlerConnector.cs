/*
 * Drives a serial-connected scale. The constructor wires the port's DataReceived handler but does
 * not open the port. Connect opens it, sends a fixed series of setup commands and parses the reply
 * on the calling thread to learn the firmware and serial number. Later data is parsed on the
 * port's event thread under the same lock. Lines carrying identity info raise ConnectionChanged,
 * and weight lines raise WeightReceived when the value differs from the last one.
 */
using log4net;
using System;
using System.Linq;
using System.Threading;
using System.IO.Ports;
using System.Globalization;
using AN.MM.Scale.Shared;
using EventArgs = AN.MM.Scale.Shared.EventArgs;

namespace Mettler.Driver
{
    public class MettlerConnector : IDisposable
    {
        private const int defaultBaudRate = 9600;
        private const Parity defaultParity = Parity.None;
        private const int defaultDataBits = 8;
        private object synclock = new object();
        /// <summary>
        /// Starts at double.MaxValue, so the first weight that parses is always raised.
        /// </summary>
        private double previousWeightValue = double.MaxValue;
        private SerialPort serialPort;
        public string FirmwareVersion { get; protected set; }
        public string SerialNumber { get; protected set; }

        public event EventHandler<EventArgs.WeightReceivedEventArgs> WeightReceived;

        public event EventHandler<System.EventArgs> ConnectionChanged;

        public MettlerConnector(string portNumber)
        {
            serialPort = new SerialPort(portNumber, defaultBaudRate, defaultParity, defaultDataBits);
            serialPort.DataReceived += new SerialDataReceivedEventHandler(SerialPort_DataReceived);
        }

        public bool Connect()
        {
            lock (synclock)
            {
                // Returning early here stops a second Connect from resending the setup commands.
                if (IsConnected())
                    return true;

                try
                {
                    if (!serialPort.IsOpen)
                        serialPort.Open();
                }
                catch (UnauthorizedAccessException)
                {
                    // Only access-denied failures turn into false; any other exception from Open
                    // propagates to the caller.
                    return false;
                }

                SendCommand("TAC");
                SendCommand("UPD 5");
                SendCommand("I3");
                SendCommand("SIR");
                SendCommand("K 3");
                // Connect still holds synclock at this point, and the lock is reentrant on the
                // same thread. DataReceived handlers therefore wait until Connect has finished its
                // own read.
                ReadSerialInfo();

                return (IsConnected());
            }
        }

        public bool IsConnected()
        {
            // SerialNumber is set only by an I3 line that has at least four tokens.
            return serialPort.IsOpen && !string.IsNullOrWhiteSpace(SerialNumber);
        }

        public void SetTargetWeight(double targetWeight)
        {
            Tare();
            // Tare is sent before the target. For example, 12.34 becomes "TA 12.3 g", with one
            // decimal place and a point separator whatever the current culture.
            SendCommand(string.Format("TA {0} g", (targetWeight.ToString("F1", CultureInfo.InvariantCulture))));
        }

        public void Tare()
        {
            SendCommand("ZI");
        }

        private void ReadSerialInfo()
        {
            lock (synclock)
            {
                if (String.IsNullOrWhiteSpace(SerialNumber))
                    ParseData();
            }
        }

        private void SendCommand(string commandText)
        {
            serialPort.WriteLine(commandText);
        }

        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            lock (synclock)
            {
                ParseData();
            }
        }

        private void ParseData()
        {
            // The pause gives the rest of a reply time to arrive before ReadExisting. Because it
            // runs inside the lock, it also delays other callers.
            Thread.Sleep(100);

            if (!serialPort.IsOpen)
                return;

            string receivedString = serialPort.ReadExisting();
            // Any bytes that arrive between ReadExisting and this call are dropped.
            serialPort.DiscardInBuffer();
            // Splits on CRLF and skips blank and repeated lines, so identical lines in one read
            // are handled only once.
            foreach (var line in receivedString.Split(new string[] { "\r\n" }, StringSplitOptions.None)
                                               .Where(x => !String.IsNullOrWhiteSpace(x))
                                               .Distinct())
            {
                var values = line.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                if (values.Length == 0)
                    continue;

                var command = values[0].ToUpper();
                if (command == "I3")
                {
                    // The third and fourth tokens become the firmware version and serial number,
                    // with backslashes and double quotes removed.
                    if (values.Length > 2)
                        FirmwareVersion = values[2].Replace(@"\",string.Empty).Replace("\"", string.Empty);
                    
                    if (values.Length > 3)
                        SerialNumber = values[3].Replace(@"\", string.Empty).Replace("\"", string.Empty);

                    if(ConnectionChanged!=null)this.ConnectionChanged(this, System.EventArgs.Empty);
                }
                else if ((values.Length > 3) && (values[0].ToUpper().Equals("S")))
                {
                    if ((values[1].ToUpper().Equals("S")) || (values[1].ToUpper().Equals("D")))
                    {
                        double value;
                        // Only a sign and a decimal point are allowed. A value such as "1,000" or
                        // one with an exponent fails to parse and is ignored.
                        if (double.TryParse(values[2], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out value))
                        {
                            // Unchanged readings are skipped, so 5.0, 5.0, 5.2 raise two events.
                            if (value == previousWeightValue)
                                continue;

                            previousWeightValue = value;
                            if (WeightReceived != null) this.WeightReceived(this, new EventArgs.WeightReceivedEventArgs(value));
                        }
                    }
                }
            }
        }

        ~MettlerConnector()
        {
            Dispose(false);
        }

        private void CloseSerialPort()
        {
            SendCommand("@"); // reset SI
            serialPort.Close(); // close serial port
        }

        protected void Dispose(bool disposing)
        {
            // The same path runs from the finalizer and from Dispose(); disposing is not
            // consulted.
            if (serialPort != null)
            {
                if (serialPort.IsOpen)
                    CloseSerialPort();

                serialPort.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
