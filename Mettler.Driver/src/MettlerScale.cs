/*
 * Scale plugin over a serial connection. Connecting opens a new connection and reads the firmware
 * version and serial number into Info with one-shot commands. SetWeightAsync stops any running
 * streams, sets a target weight relative to the tare, then starts a button stream and a weight
 * stream whose events are raised again as this object's own. Disconnecting stops both streams
 * before disposing the connection, and the synchronous methods block on their async counterparts.
 */
using System;
using System.Threading.Tasks;
using AN.InstrumentManager.Common.Enums;
using AN.MM.Scale.Shared;
using AN.MM.Scale.Shared.EventArgs;
using AN.MM.Scale.Shared.Model;
using Mettler.Driver.Internal;
using Mettler.Driver.Internal.Command;

namespace Mettler.Driver
{
    public class MettlerScale : IScalePlugin, IDisposable
    {
        private const int WAIT_TIME_PROCESSING = 500;
        private readonly string _portNumber;
        
        private RetrieveContinuesUpdatesCommand _currentUpdatesCommand;
        private RetrieveContinuesButtonPressesCommand _currentButtonPressesCommand;

        private IScaleConnection _connection;

        public event EventHandler<WeightReceivedEventArgs> WeightReceived;
        public event EventHandler<EventArgs> ConnectionChanged;
        public event EventHandler<ButtonPressedEventArgs> ButtonPressed;

        public bool Connected => _connection?.IsConnected() == true;
        /// <summary>
        /// Filled on each connect and not cleared on disconnect, so it keeps the last values read.
        /// </summary>
        public ScaleInfo Info { get; } = new ScaleInfo
        {
            ConnectionType = "Serial",
            FirmwareVersion = null,
            Id = "mettler-scale",
            InstrumentType = InstrumentType.MettlerBBA,
            Name = "Mettler BBA (serial)",
            SerialNumber = null,
        };

        public MettlerScale(string portNumber)
        {
            _portNumber = portNumber;
        }

        public bool Connect(bool throwOnError = false, int timeoutInSeconds = 10)
        {
            // Blocks on the async call, so a failure surfaces as an AggregateException from
            // Result.
            return ConnectAsync(throwOnError, timeoutInSeconds).Result;
        }

        public async Task<bool> ConnectAsync(bool throwOnError = false, int timeoutInSeconds = 10)
        {
            if (_connection != null)
            {
                if (_connection.IsConnected())
                {
                    return true;
                }

                await DisconnectAsync().ConfigureAwait(false);
            }

            _connection = new ScaleConnection(_portNumber);
            bool connectionSuccess = _connection.Connect();

            // A failed Connect leaves the unopened connection in _connection, and the next
            // ConnectAsync disposes it through DisconnectAsync.
            if (!connectionSuccess)
            {
                return false;
            }
            
            // Each read waits up to the timeout (10 s gives 10000 ms); a TimeoutException escapes
            // ConnectAsync, and ConnectionChanged is then not raised.
            await RetrieveFirmwareVersionAsync(TimeSpan.FromSeconds(timeoutInSeconds));
            await RetrieveSerialNumberAsync(TimeSpan.FromSeconds(timeoutInSeconds));

            ConnectionChanged?.Invoke(this, EventArgs.Empty);

            return true;
        }

        private async Task RetrieveFirmwareVersionAsync(TimeSpan timeout)
        {
            GetFirmwareVersionCommand command = new GetFirmwareVersionCommand(_connection);

            command.ExecuteCommand();

            await command.WaitForFinish(Convert.ToInt32(timeout.TotalMilliseconds)).ConfigureAwait(false);

            Info.FirmwareVersion = command.Result;
        }

        private async Task RetrieveSerialNumberAsync(TimeSpan timeout)
        {
            GetSerialNumberCommand command = new GetSerialNumberCommand(_connection);

            command.ExecuteCommand();

            await command.WaitForFinish(Convert.ToInt32(timeout.TotalMilliseconds)).ConfigureAwait(false);

            Info.SerialNumber = command.Result;
        }

        public void Disconnect()
        {
            DisconnectAsync().Wait();
        }

        public async Task DisconnectAsync()
        {
            if (_connection == null)
            {
                return;
            }

            // Streams are stopped first so their stop commands are written while the port is still
            // open.
            await Disconnect_ConnectorAsync().ConfigureAwait(false);

            _connection.Dispose();
            _connection = null;
        }


        public void SetWeight(double value)
        {
            SetWeightAsync(value).Wait();
        }

        public async Task SetWeightAsync(double value)
        {
            if(!Connected)
            {
                return;
            }

            // Stops and detaches any streams from an earlier call, so only one pair stays
            // subscribed once the fields are replaced below.
            await Disconnect_ConnectorAsync().ConfigureAwait(false);

            await Task.Delay(WAIT_TIME_PROCESSING);

            SetTargetWeightCommand setTargetWeightCommand = new SetTargetWeightCommand(value, _connection);
            setTargetWeightCommand.ExecuteCommand();
            // No timeout: this waits for a "TA " reply or for the connection to end, and an "ES"
            // reply leaves it waiting.
            await setTargetWeightCommand.WaitForFinish().ConfigureAwait(false);

            // create Subscriptions
            _currentButtonPressesCommand = new RetrieveContinuesButtonPressesCommand(_connection);
            _currentButtonPressesCommand.ButtonPressed += Connector_ButtonPressed;
            _currentButtonPressesCommand.ExecuteCommand();

            _currentUpdatesCommand = new RetrieveContinuesUpdatesCommand(_connection);
            _currentUpdatesCommand.NewWeightReceived += Connector_WeightReceived;
            _currentUpdatesCommand.ExecuteCommand();
        }

        public void Tare()
        {
            TareAsync().Wait();
        }

        public Task TareAsync()
        {
            if (!Connected)
            {
                return Task.CompletedTask;
            }
            
            TareCommand command = new TareCommand(_connection);
            command.ExecuteCommand();
            return command.WaitForFinish();
        }

        private void Connector_WeightReceived(object sender, WeightReceivedEventArgs e)
        {
            WeightReceived?.Invoke(this, e);
        }

        private void Connector_ButtonPressed(object sender, ButtonPressedEventArgs e)
        {
            ButtonPressed?.Invoke(this, e);
        }

        /// <summary>
        /// Stops the streams, and then Disconnect repeats that as a no-op while disposing an open
        /// connection; the final dispose covers a connection that never opened.
        /// </summary>
        public void Dispose()
        {
            Disconnect_Connector();

            if (Connected)
            {
                Disconnect();
            }

            _connection?.Dispose();
            _connection = null;
        }

        private void Disconnect_Connector()
        {
            Disconnect_ConnectorAsync().Wait();
        }

        private async Task Disconnect_ConnectorAsync()
        {
            if (_currentUpdatesCommand != null)
            {
                _currentUpdatesCommand.Stop();

                try
                {
                    // This command finishes only when an "I4" line arrives. A timeout is ignored
                    // here, and WaitForFinish has already dropped the subscription.
                    await _currentUpdatesCommand.WaitForFinish(1000).ConfigureAwait(false);
                }
                catch (TimeoutException)
                {
                }

                _currentUpdatesCommand.NewWeightReceived -= Connector_WeightReceived;

                _currentUpdatesCommand = null;
            }

            if (_currentButtonPressesCommand != null)
            {
                _currentButtonPressesCommand.Stop();

                try
                {
                    // Stop has already finished this command, so the wait returns without polling.
                    await _currentButtonPressesCommand.WaitForFinish(1000).ConfigureAwait(false);
                }
                catch (TimeoutException)
                {
                }

                _currentButtonPressesCommand.ButtonPressed -= Connector_ButtonPressed;

                _currentButtonPressesCommand = null;
            }
        }
    }
}
