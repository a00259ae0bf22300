/*
 * Simulated scale instrument that drives a mix through a StubScalePlugin. It reports identity from
 * the plugin's Info and is always connected and active. The mix methods create or update a
 * MixRegistration and then push the amount still to pour to the plugin as its target. Weights
 * raised by the plugin are fed back through Scale_WeightReceived into MixRegistration.UpdateToner
 * and republished as WeightStatusReceived. StartMix or ResumeMix must run first, because the other
 * mix methods use MixRegistration without a null check. SyncLock serialises these calls with the
 * weight handler.
 */
using System;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.UI.Helpers;
using AN.MM.Mix.Process;
using AN.MM.Scale.Shared;
using AN.MM.Scale.Shared.EventArgs;
using AN.InstrumentManager.Common.EventArgs;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.Common.Contracts;

namespace AN.InstrumentManager.UI.Instruments
{
    public class StubScaleInstrument : IMixInstrument
    {
        /// <summary>
        /// Created in the constructor and never replaced, so its WeightReceived subscription lasts
        /// for the lifetime of the instance.
        /// </summary>
        protected StubScalePlugin Scale;
        protected MixRegistration MixRegistration { get; set; }

        public event EventHandler<GenericEventArgs<MixStatus>> WeightStatusReceived;
        public event EventHandler<GenericEventArgs<MixActions>> ScaleActionReceived;

        /// <summary>
        /// Guards MixRegistration and the plugin's target amount, so a weight update cannot
        /// interleave with a layer or toner change.
        /// </summary>
        protected readonly object SyncLock = new object();

        public StubScaleInstrument()
        {
            Scale = new StubScalePlugin();
            
            Scale.WeightReceived += Scale_WeightReceived;
        }

        #region IMixInstrumentBase

        /// <summary>
        /// The active form shows Id and connection type, and the inactive form shows only Id.
        /// </summary>
        public string ToShortString(bool isActive)
        {
            return isActive ? $"{TranslationHelper.Active}: {Id}, {ConnectionType}" : $"{Id}"; 
        }
        
        public string ToConnectedString()
        {
            var caption = IsConnected ? TranslationHelper.InstrumentConnected : TranslationHelper.InstrumentDisconnected;
            // The translated caption is used as a format string, with InstrumentType filled into
            // its placeholder.
            return $"{string.Format(caption, InstrumentType)} ({SerialNumber})";
        }

        #endregion

        #region IInstrument

        /// <summary>
        /// The identity properties read live from the plugin's Info. Their setters discard the
        /// assigned value, so assignments have no effect.
        /// </summary>
        public string Id { get { return Scale.Info.Id; } set{} }

        public string Name { get { return Scale.Info.Name; } set {} }

        public string SerialNumber { get { return Scale.Info.SerialNumber; } set {} }

        public string FirmwareVersion { get { return Scale.Info.FirmwareVersion; } set {} }

        public string ConnectionType { get { return Scale.Info.ConnectionType; } set {} }

        public InstrumentType InstrumentType { get { return Scale.Info.InstrumentType; } }

        /// <summary>
        /// Always reports connected, and IsActive mirrors it, so the stub is always active too.
        /// Writes to either property are ignored.
        /// </summary>
        public bool IsConnected { get { return true; } set {} }

        public bool IsActive { get { return IsConnected; } set {} }

        public string MinimumFirmwareVersion => "0.0";

        public bool? IsWiFiConfigured { get; set; }

        #endregion

        #region IMixInstrument

        /// <summary>
        /// Starting a mix follows the same path as resuming it at the given layer.
        /// </summary>
        public MixLog StartMix(MixLog log, int layerNumber)
        {
            LogHelper.LogInfo("[stubScaleInstrument] <StartMix>", "start");

            var mixLog = ResumeMix(log, layerNumber);

            LogHelper.LogInfo("[stubScaleInstrument] <StartMix>", "finish");

            return mixLog;
        }

        public MixLog ResumeMix(MixLog log, int layerNumber)
        {
            LogHelper.LogInfo("[stubScaleInstrument] <ResumeMix>", "start");

            lock (SyncLock)
            {
                // Connect runs on every resume, before the registration is rebuilt from the log.
                Scale?.Connect(false, 10);

                // A new MixRegistration replaces any earlier one, so state from a previous mix is
                // dropped and the log passed in becomes the source of truth.
                MixRegistration = new MixRegistration(log);
                MixRegistration.Resume(layerNumber);

                var mixComponent = MixRegistration.CurrentLayer.GetSelectedMixComponent();
                // The full desired amount of the selected component becomes the plugin's target.
                Scale.SetDesiredAmount(mixComponent.DesiredAmount);

                var mixLog = MixRegistration.GetMixLog();

                LogHelper.LogInfo("[stubScaleInstrument] <ResumeMix>", "finish");

                return mixLog;
            }
        }

        public MixLog CompleteLayer(bool cancelled)
        {
            LogHelper.LogInfo("[stubScaleInstrument] <CompleteLayer>", "start");

            lock (SyncLock)
            {
                MixRegistration.CompleteLayer(cancelled);

                var mixLog = MixRegistration.GetMixLog();

                LogHelper.LogInfo("[stubScaleInstrument] <CompleteLayer>", "finish");

                return mixLog;
            }
        }

        public MixLayer NextLayer(MixLayer nextLayer)
        {
            LogHelper.LogInfo("[stubScaleInstrument] <NextLayer>", "start");

            lock (SyncLock)
            {
                // The caller's layer replaces the current one directly, without going through
                // MixRegistration's own navigation.
                MixRegistration.CurrentLayer = nextLayer;

                var mixComponent = MixRegistration.CurrentLayer.GetSelectedMixComponent();

                // The target is the remaining amount, not the full amount. For DesiredAmount 50
                // and Poured 20, the plugin is set to 30.
                Scale.SetDesiredAmount(mixComponent.DesiredAmount - mixComponent.Poured);

                LogHelper.LogInfo("[stubScaleInstrument] <NextLayer>", "finish");

                return MixRegistration.CurrentLayer;
            }
        }

        public MixLayer NextToner()
        {
            LogHelper.LogInfo("[stubScaleInstrument] <NextToner>", "start");

            lock (SyncLock)
            {
                var activeLayer = MixRegistration.NextToner();

                var mixComponent = activeLayer.GetSelectedMixComponent();

                // After moving to the next toner, the target is that component's full desired
                // amount, with nothing subtracted for amounts already poured.
                Scale.SetDesiredAmount(mixComponent.DesiredAmount);

                LogHelper.LogInfo("[stubScaleInstrument] <NextToner>", "finish");

                return activeLayer;
            }
        }

        public MixLayer Skip()
        {
            LogHelper.LogInfo("[stubScaleInstrument] <Skip>", "start");

            lock (SyncLock)
            {
                var activeLayer = MixRegistration.Skip();

                var mixComponent = activeLayer.GetSelectedMixComponent();

                // Like NextLayer, the target after skipping is DesiredAmount minus Poured for the
                // newly selected component.
                Scale.SetDesiredAmount(mixComponent.DesiredAmount - mixComponent.Poured);

                LogHelper.LogInfo("[stubScaleInstrument] <Skip>", "finish");

                return activeLayer;
            }
        }

        public MixLayer Recalculate()
        {
            LogHelper.LogInfo("[stubScaleInstrument] <Recalculate>", "start");

            lock (SyncLock)
            {
                var activeLayer = MixRegistration.Recalculate();

                var mixComponent = activeLayer.GetSelectedMixComponent();

                // After recalculation, the target is reset to the component's full desired amount.
                Scale.SetDesiredAmount(mixComponent.DesiredAmount);

                LogHelper.LogInfo("[stubScaleInstrument] <Recalculate>", "finish");

                return activeLayer;
            }
        }

        public MixLog PauseMix()
        {
            LogHelper.LogInfo("[stubScaleInstrument] <PauseMix>", "start");

            lock (SyncLock)
            {
                // The registration is paused before the plugin disconnects, and the returned log
                // reflects the paused state.
                MixRegistration.Pause();
                Scale?.Disconnect();

                var mixLog = MixRegistration.GetMixLog();

                LogHelper.LogInfo("[stubScaleInstrument] <PauseMix>", "finish");

                return mixLog;
            }
        }

        public MixLog CompleteMix()
        {
            LogHelper.LogInfo("[stubScaleInstrument] <CompleteMix>", "start");

            lock (SyncLock)
            {
                // The mix is marked complete before the plugin disconnects. MixRegistration is
                // kept, so later weight events still reach UpdateToner.
                MixRegistration.CompleteMix();
                Scale?.Disconnect();

                var mixLog = MixRegistration.GetMixLog();

                LogHelper.LogInfo("[stubScaleInstrument] <CompleteMix>", "finish");

                return mixLog;
            }
        }

        public MixLayer UpdateBatchIdForActiveToner(string tonerCode, string batchId)
        {
            LogHelper.LogInfo("[stubScaleInstrument] <UpdateBatchIdForActiveToner>", "start");

            lock (SyncLock)
            {
                var mixComponent = MixRegistration.CurrentLayer.GetSelectedMixComponent();

                // Returns the current layer without changing MixRegistration.
                var activeLayer = MixRegistration.CurrentLayer;

                LogHelper.LogInfo("[stubScaleInstrument] <UpdateBatchIdForActiveToner>", "finish");

                return activeLayer;
            }
        }

        public void SetWeight(double value)
        {
            LogHelper.LogInfo("[stubScaleInstrument] <SetWeight>", "start");

            // Hands the value to the plugin, which reports weights back through WeightReceived and
            // so into Scale_WeightReceived.
            Scale.SetWeight(value);

            LogHelper.LogInfo("[stubScaleInstrument] <SetWeight>", "finish");
        }

        protected void Scale_WeightReceived(object sender, WeightReceivedEventArgs e)
        {
            LogHelper.LogInfo("[stubScaleInstrument] <Scale_WeightReceived>", "start");

            lock (SyncLock)
            {
                // Weights that arrive before the first StartMix or ResumeMix are ignored, because
                // no registration exists yet.
                if (MixRegistration == null)
                {
                    LogHelper.LogInfo("[stubScaleInstrument] <Scale_WeightReceived>", "finish");
                    return;
                }

                var mixStatus = MixRegistration.UpdateToner(e.Weight);

                // The plugin's sender is forwarded, so subscribers see the plugin and not this
                // instance as the event source.
                WeightStatusReceived?.Invoke(sender, new GenericEventArgs<MixStatus>(mixStatus));

                LogHelper.LogInfo("[stubScaleInstrument] <Scale_WeightReceived>", "finish");
            }
        }

        #endregion
    }
}
