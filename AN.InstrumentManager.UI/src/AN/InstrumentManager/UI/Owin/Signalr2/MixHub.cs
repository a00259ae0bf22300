/*
 * SignalR 2 hub that lets clients start or stop mixing on the active scale and set a target
 * weight, and that pushes weight readings and requested mix actions to every connected client.
 * MixHubHelper picks the active instrument from the Mettler or RENNEDOR7500 driver by the
 * ScaleBrand setting. It forwards that instrument's WeightReceived and ScaleActionReceived events
 * to the hub's static broadcast methods. start_mix attaches the handlers before connecting, and
 * stop_mix detaches them before disconnecting.
 */
#nullable disable
namespace AN.InstrumentManager.UI.Owin.Signalr2
{
    using AN.InstrumentManager.UI.InstrumentEngine.Api;
    using AN.MM.Mix.Process;
    using Microsoft.AspNet.SignalR;
    using Microsoft.AspNet.SignalR.Hubs;
    using System.Threading.Tasks;

    public class MixHub : Hub
    {
        [HubMethodName("start_mix")]
        public async Task StartMix()
        {
            // Handlers are attached before the connect call, so readings that arrive once the
            // scale is connected reach clients.
            MixHubHelper.Activate();
            await MixHubHelper.Instrument.ConnectAsync().ConfigureAwait(false);
        }

        [HubMethodName("stop_mix")]
        public async Task StopMix()
        {
            MixHubHelper.Deactivate();
            await MixHubHelper.Instrument.DisconnectAsync().ConfigureAwait(false);
        }

        [HubMethodName("set_target_weight")]
        public async Task SetTargetWeight(double value)
        {
            await MixHubHelper.Instrument.SetTargetWeightAsync(value).ConfigureAwait(false);
        }

        /// <summary>
        /// Called from instrument events outside any hub call, so it gets the hub context from
        /// GlobalHost; UpdateWeight is a dynamic client method and its name is not checked at
        /// compile time.
        /// </summary>
        internal static void UpdateMixWeight(double newWeight)
        {
            var context = GlobalHost.ConnectionManager.GetHubContext<MixHub>();
            context.Clients.All.UpdateWeight(newWeight);
        }

        internal static void RequestMixAction(MixActions mixAction)
        {
            var context = GlobalHost.ConnectionManager.GetHubContext<MixHub>();
            context.Clients.All.RequestActionExecution(mixAction);
        }
    }

    public static class MixHubHelper
    {
        /// <summary>
        /// Resolved from the SimpleIoc container anew on every access.
        /// </summary>
        private static IInstrumentEngineApiService _instrumentEngineApiService => GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<IInstrumentEngineApiService>();

        public static Common.Contracts.IMixInstrumentV2 Instrument
        {
            get
            {
                // Mirrors the brand check in InstrumentEngine: any brand other than "mettler"
                // reads the RENNEDOR7500 driver. The as cast yields null when there is no active
                // instrument or it is of another type.
                if (UI.Properties.Settings.Default.ScaleBrand.Equals("mettler", System.StringComparison.OrdinalIgnoreCase))
                {
                    return _instrumentEngineApiService.GetMettlerDriver().ActiveInstrument as InstrumentEngine.Instruments.MettlerInstrument;
                }
                return _instrumentEngineApiService.GetRENNEDOR7500Driver().ActiveInstrument as InstrumentEngine.Instruments.PMAV7500Instrument;
            }
        }

        public static void Activate()
        {
            if (Instrument == null)
            {
                return;
            }
            // Removing first means repeated start_mix calls leave a single handler on the
            // instrument.
            Instrument.WeightReceived -= InstrumentOnWeightReceived;
            Instrument.WeightReceived += InstrumentOnWeightReceived;

            Instrument.ScaleActionReceived -= InstrumentOnScaleActionReceived;
            Instrument.ScaleActionReceived += InstrumentOnScaleActionReceived;
        }

        public static void Deactivate()
        {
            if (Instrument == null)
            {
                return;
            }
            Instrument.WeightReceived -= InstrumentOnWeightReceived;
            Instrument.ScaleActionReceived -= InstrumentOnScaleActionReceived;

        }

        /// <summary>
        /// Forwards each reading to all clients of MixHub.
        /// </summary>
        private static void InstrumentOnWeightReceived(object sender, Common.EventArgs.GenericEventArgs<double> e)
        {
            MixHub.UpdateMixWeight(e.EventData);
        }

        private static void InstrumentOnScaleActionReceived(object sender, Common.EventArgs.GenericEventArgs<MixActions> e)
        {
            MixHub.RequestMixAction(e.EventData);
        }
    }
}
