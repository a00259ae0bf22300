/*
 * Contract every scale plugin implements. Callers connect, then subscribe to WeightReceived and
 * ButtonPressed for readings and button presses, and send tare or set-weight requests. Each
 * operation has a synchronous and a Task-returning form.
 */
using System;
using AN.MM.Scale.Shared.EventArgs;
using AN.MM.Scale.Shared.Model;
using System.Threading.Tasks;

namespace AN.MM.Scale.Shared
{
    public interface IScalePlugin
    {
        event EventHandler<WeightReceivedEventArgs> WeightReceived;
        event EventHandler<ButtonPressedEventArgs> ButtonPressed;
        bool Connected { get; }
        ScaleInfo Info { get; }
        /// <summary>
        /// Defaults allow ten seconds and report failure as false unless throwOnError is set.
        /// </summary>
        bool Connect(bool throwOnError = false, int timeoutInSeconds = 10);
        Task<bool> ConnectAsync(bool throwOnError = false, int timeoutInSeconds = 10);
        void Disconnect();
        Task DisconnectAsync();
        void SetWeight(double value);
        Task SetWeightAsync(double value);
        void Tare();
        Task TareAsync();
    }
}
