/*
 * Serial channel to the scale at 9600 baud, 8 data bits and no parity. Incoming text is buffered
 * into lines, and each complete line, with its carriage return removed, is pushed to every
 * observer subscribed at that moment. Writes go to the port under a lock. On Mono a background
 * thread polls the port in place of the DataReceived event. Dispose sends "@", closes the port and
 * completes the observers so their waits end.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace Mettler.Driver.Internal
{
    internal class ScaleConnection : IScaleConnection
    {
        private const int DefaultBaudRate = 9600;
        private const Parity DefaultParity = Parity.None;
        private const int DefaultDataBits = 8;

        private readonly SerialPort _serialPort;

        /// <summary>
        /// Tail of the last read that had no \r yet; it becomes null when a read yields no lines,
        /// and string concatenation treats null as empty.
        /// </summary>
        private string _lastIncompleteReadLine = "";
        private readonly List<IObserver<string>> _observers = new List<IObserver<string>>();
        private readonly object _textStreamSync = new object();

        public ScaleConnection(string portNumber)
        {
            _serialPort = new SerialPort(portNumber, DefaultBaudRate, DefaultParity, DefaultDataBits);
            _serialPort.DataReceived += OnSerialPortDataReceived;
        }

        private void OnSerialPortDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Example: the tail "S S 1" plus the read "2.3 g\r\nS S" splits into "S S 12.3 g\r"
            // and "S S". The second has no \r, so it becomes the new tail and only "S S 12.3 g" is
            // delivered.
            string unparsedText = _lastIncompleteReadLine + _serialPort.ReadExisting();

            // Blank pieces are dropped, and identical lines within one read are delivered once.
            List<string> separatedText = unparsedText
                .Split(new [] {"\n"}, StringSplitOptions.None)
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .Distinct()
                .ToList();

            _lastIncompleteReadLine = "";

            string lastElementFromList = separatedText.LastOrDefault();
            if(lastElementFromList?.Contains("\r") != true)
            {
                _lastIncompleteReadLine = lastElementFromList;
                separatedText.Remove(lastElementFromList);
            }

            foreach (string textLine in separatedText)
            {
                // Iterates a snapshot so an observer can unsubscribe while lines are being
                // delivered, as Finish does.
                foreach (IObserver<string> observer in CopyObservers())
                {
                    observer.OnNext(textLine.Replace("\r", ""));
                }
            }
        }

        public void SendCommand(string command)
        {
            // Serialises writes from callers and from event handlers on other threads; WriteLine
            // appends the port's NewLine.
            lock (_textStreamSync)
            {
                _serialPort.WriteLine(command);
            }
        }

        public IDisposable Subscribe(IObserver<string> observer)
        {
            lock (_observers)
            {
                _observers.Add(observer);
            }
            return new ScaleConnectionSubscription(() => { lock (_observers) { _observers.Remove(observer); } });
        }

        private List<IObserver<string>> CopyObservers()
        {
            lock (_observers)
            {
                return _observers.ToList();
            }
        }

        public bool IsConnected()
        {
            return _serialPort.IsOpen;
        }

        /// <summary>
        /// Only UnauthorizedAccessException becomes false; other exceptions from Open reach the
        /// caller.
        /// </summary>
        public bool Connect()
        {
            if (IsConnected())
            {
                return true;
            }

            try
            {
                _serialPort.Open();
                // Mono's SerialPort never raises DataReceived: there the received text is polled.
                if (Type.GetType("Mono.Runtime") != null)
                {
                    // A background thread does not keep the process alive, and the loop ends when
                    // the port closes.
                    new Thread(PollReceivedData) { IsBackground = true }.Start();
                }

                SendCommand("@");
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        private void PollReceivedData()
        {
            while (_serialPort.IsOpen)
            {
                try
                {
                    if (_serialPort.BytesToRead > 0)
                    {
                        OnSerialPortDataReceived(_serialPort, null);
                        // Reads again at once while bytes are pending, and sleeps 10 ms only when
                        // the port is idle.
                        continue;
                    }
                }
                catch (Exception)
                {
                    // A reply that a command rejects (such as "ES") leaves that command unfinished;
                    // a port closed meanwhile ends the loop.
                }

                Thread.Sleep(10);
            }
        }

        private void CloseSerialPort()
        {
            SendCommand("@");
            _serialPort.Close();
        }

        public void Dispose()
        {
            if (_serialPort == null)
            {
                return;
            }

            if (_serialPort.IsOpen)
            {
                CloseSerialPort();
            }

            _serialPort.Dispose();

            // Completing the observers finishes each command still subscribed, so WaitForFinish
            // returns instead of timing out.
            foreach (IObserver<string> observer in CopyObservers())
            {
                observer.OnCompleted();
            }
        }

        private class ScaleConnectionSubscription : IDisposable
        {
            private readonly Action _unsubscribeAction;

            public ScaleConnectionSubscription(Action unsubscribeAction)
            {
                _unsubscribeAction = unsubscribeAction;   
            }

            public void Dispose()
            {
                _unsubscribeAction?.Invoke();
            }
        }
    }
}
