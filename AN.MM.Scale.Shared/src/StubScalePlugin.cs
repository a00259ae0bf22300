/*
 * Virtual scale that needs no hardware. It always reports itself connected, and connecting,
 * disconnecting and taring succeed without doing anything. SetWeight and SetWeightAsync turn a
 * value into a WeightReceived event at once, offset by an amount set earlier through
 * SetDesiredAmount. With no desired amount set, the value is passed through unchanged.
 */
using System;
using System.Threading.Tasks;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.Translations;
using log4net;
using AN.MM.Scale.Shared.EventArgs;
using AN.MM.Scale.Shared.Model;

namespace AN.MM.Scale.Shared
{
    public class StubScalePlugin : IScalePlugin
    {
        /// <summary>
        /// Stored negated, so adding it to a value subtracts the desired amount.
        /// </summary>
        private double _desiredAmount;
        /// <summary>
        /// A new ScaleInfo is built on every read.
        /// </summary>
        public ScaleInfo Info => new ScaleInfo
        {
            ConnectionType = TranslationHelper.Unconnected,
            FirmwareVersion = string.Empty,
            Id = $"virtual-scale",
            InstrumentType = InstrumentType.Stub,
            Name = InstrumentTypeHelper.GetNameString(InstrumentType.Stub),
            SerialNumber = string.Empty
        };

        public bool Connected => true;

        public event EventHandler<WeightReceivedEventArgs> WeightReceived;
        public event EventHandler<ButtonPressedEventArgs> ButtonPressed;

        public bool Connect(bool throwOnError = false, int timeoutInSeconds = 10)
        {
            return true;
        }

        public Task<bool> ConnectAsync(bool throwOnError = false, int timeoutInSeconds = 10)
        {
            return Task.FromResult(true);
        }

        public void Disconnect()
        {
            
        }

        public Task DisconnectAsync()
        {
            return Task.CompletedTask;
        }

        public void Dispose()
        {
        }

        public void SetWeight(double value)
        {
            // Raised on the caller's thread before returning. Example: after SetDesiredAmount(50),
            // SetWeight(30) reports 30 + (-50) = -20. Nothing happens when there are no
            // subscribers.
            WeightReceived?.Invoke(this, new WeightReceivedEventArgs(_desiredAmount + value));
        }

        public Task SetWeightAsync(double value)
        {
            // Raises the event synchronously, then returns an already completed task.
            WeightReceived?.Invoke(this, new WeightReceivedEventArgs(_desiredAmount + value));
            return Task.CompletedTask;
        }

        public void Tare()
        {
            
        }

        public Task TareAsync()
        {
            return Task.CompletedTask;
        }

        public void SetDesiredAmount(double desiredAmount)
        {
            // Negating here turns a later reading of exactly the desired amount into zero.
            _desiredAmount = (-1) * desiredAmount;
        }
    }
}
