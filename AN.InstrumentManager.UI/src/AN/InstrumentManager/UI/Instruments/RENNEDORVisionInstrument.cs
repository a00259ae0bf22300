/*
 * Wraps a networked scale behind the instrument contract and keeps the last reported scale Status
 * together with the IsConnected and IsActive flags. GetScaleStatus polls the scale, updates those
 * flags and raises OnConnected or OnDisconnected. StartMix and ClearResults call it first and skip
 * all scale work when it fails, while Sync and DeleteMix call the scale directly. StartMix turns
 * each layer of a mix log into one job holding one recipe, sends it, and records each accepted
 * layer through MixRegistration. DeleteMix later finds those jobs by their id prefix.
 */
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.UI.Helpers;
using AN.MM.Mix.Process;
using RENNEDOR.Vision.Driver;
using RENNEDOR.Vision.Driver.Model;
using RENNEDOR.Vision.Driver.Model.Action;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace AN.InstrumentManager.UI.Instruments
{
    public class RENNEDORVisionInstrument : IInstrument, IDisposable
    {
        #region events

        public event EventHandler OnConnected;
        public event EventHandler OnDisconnected;

        #endregion events

        #region constants

        /// <summary>
        /// GetScaleStatus compares this against the reported manufacturer after upper-casing it,
        /// and only a matching scale counts as connected.
        /// </summary>
        private const string ScaleManufacturer = "SARTORIUS";

        /// <summary>
        /// A component description longer than this is treated as having no color code. For
        /// example, a 9-character description is sent only as the color description, while an
        /// 8-character one is sent as the code.
        /// </summary>
        private const int MaxRennedorTonerCodeLength = 8;

        #endregion constants

        #region properties

        public IPMAVisionScale Scale { get; set; }

        public Status Status { get; set; }

        // Generic
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// SerialNumber and FirmwareVersion read from the last polled Status, and their setters
        /// discard the value. Both are null until GetScaleStatus has stored a non-null Status.
        /// </summary>
        public string SerialNumber { get => Status?.ScaleSerial; set { } }

        public string FirmwareVersion { get => Status?.SwVersion; set { } }

        /// <summary>
        /// Returns the same reported version as FirmwareVersion.
        /// </summary>
        public string MinimumFirmwareVersion => Status?.SwVersion;

        public string ConnectionType { get => "Network"; set { } }

        public InstrumentType InstrumentType => InstrumentType.RENNEDORVisionScale;

        public string TcpAddress { get; }

        public bool? IsWiFiConfigured { get; set; }

        public bool IsConnected { get; set; }

        public bool IsActive { get; set; }

        public bool IsDiscovered { get; set; }

        #endregion properties

        public RENNEDORVisionInstrument(string id, string name, string tcpAddress)
        {
            LogHelper.LogInfo("[rennedorVisionInstrument] <Initialize>", "start");
            this.Id = id;
            this.Name = name;
            this.TcpAddress = tcpAddress;
            // Builds its own scale client from the address with a JSON content type. The overload
            // below takes an already built client instead.
            this.Scale = new RENNEDORVisionScale(new ConnectionInfo(tcpAddress, "application/json"));
            LogHelper.LogInfo("[rennedorVisionInstrument] <Initialize>", "finish");
        }

        public RENNEDORVisionInstrument(string id, string name, string tcpAddress, IPMAVisionScale scale)
        {
            LogHelper.LogInfo("[rennedorVisionInstrument] <Initialize>", "start");
            this.Id = id;
            this.Name = name;
            this.TcpAddress = tcpAddress;
            this.Scale = scale;
            LogHelper.LogInfo("[rennedorVisionInstrument] <Initialize>", "finish");
        }

        #region helpermethods

        /// <summary>
        /// Returns true only when the scale answers and its manufacturer matches. Status is
        /// overwritten on every call, even with null. Each call raises exactly one of the two
        /// events, so repeated polling raises repeated events. OnConnected fires before the flags
        /// are set, so its handlers still see the previous IsConnected value.
        /// </summary>
        public bool GetScaleStatus()
        {
            LogHelper.LogInfo("[rennedorVisionInstrument] <GetScaleStatus>", "finish");

            Status = Scale.GetScaleStatus();
            if (Status != null)
            {
                LogHelper.LogInfo("[rennedorVisionInstrument] <GetScaleStatus>", Status.ToString());
            }

            if (Status != null && Status.ScaleManufacturer.ToUpperInvariant().Equals(ScaleManufacturer))
            {
                if (string.IsNullOrWhiteSpace(Status.ScaleSerial))
                {
                    // A blank serial is replaced with a fixed value, so SerialNumber and
                    // ToConnectedString show a non-empty serial.
                    Status.ScaleSerial = "00000001";
                }
                // Invoke connected event
                OnConnected?.Invoke(this, EventArgs.Empty);
                IsConnected = true;
                IsActive = true;

                LogHelper.LogInfo("[rennedorVisionInstrument] <GetScaleStatus>", "finish");
                return true;
            }

            LogHelper.LogInfo("[rennedorVisionInstrument] <GetScaleStatus>", "finish");

            // Invoke disconnect request
            OnDisconnected?.Invoke(this, EventArgs.Empty);
            IsConnected = false;
            IsActive = false;
            return false;
        }

        #endregion helpermethods

        #region request methods

        /// <summary>
        /// Builds a new MixRegistration for each layer, and the method returns the log of the last
        /// one. The result is null if the scale check fails or the log has no layers. Each job id
        /// is the mix log id followed by the layer number. For example, mix id "M12" and layer 3
        /// give "M123".
        /// </summary>
        internal MixLog StartMix(MixLog log)
        {
            LogHelper.LogInfo("[rennedorVisionInstrument] <StartMix>", "start");
            var mixRegistration = (MixRegistration)null;
            var id = (string)null;

            if (GetScaleStatus())
            {
                for (var layerIndex = 0; layerIndex < log.Layers.Count; layerIndex++)
                {
                    var layer = log.Layers[layerIndex];
                    mixRegistration = new MixRegistration(log);
                    mixRegistration.CurrentLayer = layer;
                    mixRegistration.Queue();

                    // Layer 0 is the primer and becomes "Primer" and "P". Layer 2 becomes "Layer
                    // 2" and "2".
                    var name = layer.Number == 0 ? "Primer" : $"Layer {layer.Number}";
                    var number = layer.Number == 0 ? "P" : $"{layer.Number}";

                    id = mixRegistration.GetMixLog().Id;
                    // Amounts are always formatted with two decimals and a dot. For example, 1.5
                    // with unit 1 gives "1.50 ml" in Amount and "1.50 ml, Layer 2" in Header2.
                    var job = new Job
                    {
                        Id = $"{id}{layer.Number}",
                        Header1 = $"{log.Description} {number}",
                        Header2 = $"{layer.DesiredAmount.ToString("F2", CultureInfo.InvariantCulture)} {UnitToString(layer.UnitOfMeasure)}, {name}",
                        Code = "",
                        Name = $"{log.Description} - {name}",
                        Variant = "",
                        Amount = $"{layer.DesiredAmount.ToString("F2", CultureInfo.InvariantCulture)} {UnitToString(layer.UnitOfMeasure)}",
                    };
                    var recipe = new JobRecipe
                    {
                        Name = name,
                        Components = new List<JobComponent>()
                    };

                    foreach (var c in layer.Components)
                    {
                        // When the description is too long to be a code, it is moved into
                        // ColorDescription, and the toner description is not used.
                        var noCodePresent = c.Description.Length > MaxRennedorTonerCodeLength;

                        //Hack because the amount 0 and or 0.00 is invalid the RENNEDOR
                        if (c.DesiredAmount < 0.1)
                        {
                            // Amounts under 0.1 are raised to 0.1, so 0.04 and 0.06 both become
                            // 0.1. The raised value is written back into the layer's component, so
                            // the mix log sees it too.
                            c.DesiredAmount = 0.1;
                        }

                        // Tolerance is five percent of the target weight, e.g. 12.40 gives 0.62.
                        var component = new JobComponent
                        {
                            ColorCode = noCodePresent ? null : c.Description,
                            ColorDescription = noCodePresent ? c.Description : c.TonerDescription,
                            TargetWeight = c.DesiredAmount,
                            Tolerance = 0.05 * c.DesiredAmount
                        };
                        recipe.Components.Add(component);
                    }
                    job.Recipe.Add(recipe);
                    //sending [job] to scale
                    var succes = Scale.SendJob(job);
                    // Only layers the scale accepted are queued on the registration. A failed send
                    // leaves that layer unqueued, and the loop continues with the next layer.
                    if (succes)
                    {
                        mixRegistration.QueueLayer(layer.Number);
                    }
                }
            }

            var result = mixRegistration?.GetMixLog();
            LogHelper.LogInfo("[rennedorVisionInstrument] <StartMix>", "finish");
            return result;
        }

        /// <summary>
        /// Runs only after a successful status poll. It fetches every stored job result and then
        /// deletes all of them by id.
        /// </summary>
        internal void ClearResults(SyncRequest request)
        {
            LogHelper.LogInfo("[rennedorVisionInstrument] <ClearResults>", "start");
            if (GetScaleStatus())
            {
                var list = Scale.GetAllJobResults();
                Scale.DeleteJobResults(list.Results.Select(x => x.Id));
            }
            LogHelper.LogInfo("[rennedorVisionInstrument] <ClearResults>", "finish");
        }

        /// <summary>
        /// No status poll happens here, so the connection flags and Status stay as they were.
        /// </summary>
        internal ResultInfo Sync(SyncRequest request)
        {
            LogHelper.LogInfo("[rennedorVisionInstrument] <Sync>", "start");
            var result = Scale.GetAllJobResults();
            LogHelper.LogInfo("[rennedorVisionInstrument] <Sync>", "finish");
            return result;
        }

        /// <summary>
        /// Matches jobs by prefix, because StartMix builds each job id as the mix id plus the layer
        /// number. This way every layer job of the mix is removed. Returns the number of delete
        /// calls made.
        /// </summary>
        internal int DeleteMix(DeleteMixRequest request)
        {
            LogHelper.LogInfo("[rennedorVisionInstrument] <DeleteMix>", "start");
            int amount = 0;

            var jobs = Scale.GetAllJobs();
            foreach (var j in jobs.JobList)
            {
                if (j.Id.StartsWith(request.MixId))
                {
                    Scale.DeleteJob(j.Id);
                    amount++;
                }
            }
            LogHelper.LogInfo("[rennedorVisionInstrument] <DeleteMix>", "finish");
            return amount;
        }

        #endregion request methods

        #region ToString

        public string ToConnectedString()
        {
            var result = IsConnected ? Common.Translations.TranslationHelper.InstrumentConnected : Common.Translations.TranslationHelper.InstrumentDisconnected;
            // The translated text is formatted with the instrument type, and the serial is
            // appended in parentheses.
            return $"{string.Format(result, InstrumentType)} ({SerialNumber})";
        }

        public string ToShortString(bool isActive)
        {
            // Produces text such as "Active: Name, Network" when connected, or the name followed
            // by the unconnected text otherwise.
            string result = isActive ? $"{Common.Translations.TranslationHelper.Active}: " : string.Empty;
            result += $"{Name}, ";
            result += IsConnected ? ConnectionType : Common.Translations.TranslationHelper.Unconnected;
            return result;
        }

        #endregion ToString

        /// <summary>
        /// Clears both event handler lists, so the instrument no longer holds references to its
        /// subscribers.
        /// </summary>
        public void Dispose()
        {
            this.OnConnected = null;
            this.OnDisconnected = null;
        }

        /// <summary>
        /// Unit codes 1 to 6 map to named units. Any other value, including 0, gives "L".
        /// </summary>
        private string UnitToString(int unitOfMeasure)
        {
            switch (unitOfMeasure)
            {
                default: return "L";

                case 1:
                    return "ml";

                case 2:
                    return "Gal";

                case 3:
                    return "Kg";

                case 4:
                    return "Pt";

                case 5:
                    return "Qt";

                case 6:
                    return "Ounces";
            }
        }
    }
}
