/*
 * Wraps a networked vision scale driver as a queueable instrument. Each operation first refreshes
 * the scale status; that call also sets the connection flags and raises the connect or disconnect
 * event, then the driver is called. StartMix turns a mix log into one dispense job per layer.
 * DeleteMix finds those jobs again by rebuilding the same Id from the log Id and layer number.
 * Status is shared state behind the serial and firmware properties, so those stay null until a
 * status read returns a value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AN.IM.Shared.Logger;
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.Extensions;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.InstrumentEngine.Instruments.Interfaces;
using AN.MM.Mix.Process;
using Newtonsoft.Json;
using RENNEDOR.Vision.Driver;
using RENNEDOR.Vision.Driver.Model;
using RENNEDOR.Vision.Driver.Model.Action;
using RENNEDOR.Vision.Driver.Model.Results;

namespace AN.InstrumentManager.UI.InstrumentEngine.Instruments
{
    public class RENNEDORVisionInstrument : IQueueableInstrument, IInstrument, IDisposable
    {
        /// <summary>
        /// A status counts as connected only when its manufacturer matches this value, compared
        /// after upper-casing the reported name, so letter case in the reply does not matter.
        /// </summary>
        private const string ScaleManufacturer = "SARTORIUS";
        private const int MaxRennedorTonerCodeLength = 8;
        private readonly ILogger _logger;

        public IPMAVisionScale Scale { get; set; }
        public Status Status { get; set; }

        public event EventHandler OnConnected;
        public event EventHandler OnDisconnected;

        public string Id { get; set; }
        public string Name { get; set; }
        public string TcpAddress { get; }

        /// <summary>
        /// The setter discards assigned values; the serial comes only from the last status read and
        /// is null before any read, or after a read that returned nothing.
        /// </summary>
        public string SerialNumber
        {
            get => Status?.ScaleSerial;
            set { }
        }

        public string FirmwareVersion { get => Status?.SwVersion; set { } }

        public string MinimumFirmwareVersion => Status?.SwVersion;

        public string ConnectionType { get => "Network"; set { } }

        public InstrumentType InstrumentType => Common.Enums.InstrumentType.RENNEDORVisionScale;

        public bool? IsWiFiConfigured { get; set; }

        public bool IsConnected { get; set; }
        public bool IsActive { get; set; }
        public bool IsDiscovered { get; set; }

        /// <summary>
        /// Builds a driver for the given address with JSON content; the other constructor accepts a
        /// scale supplied by the caller instead.
        /// </summary>
        public RENNEDORVisionInstrument(string id, string name, string tcpAddress, ILogger logger)
            : this(id,
                  name,
                  tcpAddress,
                  logger,
                  new RENNEDORVisionScale(new ConnectionInfo(tcpAddress, "application/json")))
        {
        }

        public RENNEDORVisionInstrument(string id, string name, string tcpAddress, ILogger logger, IPMAVisionScale scale)
        {
            Id = id;
            Name = name;
            TcpAddress = tcpAddress;
            _logger = logger;

            Scale = scale;
        }

        /// <summary>
        /// Every call raises exactly one of the two events, even when the state has not changed,
        /// and raises it before the flags are updated, so handlers still see the previous
        /// IsConnected value.
        /// </summary>
        public bool GetScaleStatus()
        {
            Status = Scale.GetScaleStatus();
            if (Status != null)
                _logger.LogInfo(Status.ToString());

            if (Status != null && Status.ScaleManufacturer.ToUpperInvariant().Equals(ScaleManufacturer))
            {
                // A blank serial is replaced with a fixed default so that SerialNumber and
                // ToConnectedString have a value to show.
                if (string.IsNullOrWhiteSpace(Status.ScaleSerial))
                    Status.ScaleSerial = "00000001";

                OnConnected?.Invoke(this, EventArgs.Empty);
                IsConnected = true;
                IsActive = true;
                return true;
            }

            OnDisconnected?.Invoke(this, EventArgs.Empty);
            IsConnected = false;
            IsActive = false;
            return false;
        }

        public MixLog StartMix(MixLog log)
        {
            log.State = MixState.Queued;
            // If the status check fails, no jobs are sent and the log comes back marked Queued
            // with its layers left unchanged.
            if (GetScaleStatus())
            {
                for (int i = 0; i < log.Layers.Count; i++)
                {
                    var mixLayer = log.Layers[i];

                    // Layer 0 is the primer, shown as "Primer" with header tag "P", while layer 2
                    // gives "Layer 2" and "2".
                    var layerText = mixLayer.Number == 0 ? "Primer" : $"Layer {mixLayer.Number}";
                    // For layer 2 with amount 1.5 and unit 3, the second header reads "1.50 Kg,
                    // Layer 2"; amounts always use two decimals and a dot whatever the machine
                    // culture.
                    var layerId = mixLayer.Number == 0 ? "P" : $"{mixLayer.Number}";


                    // The job Id is the mix log Id followed by the layer number, e.g. log "A12"
                    // layer 3 gives "A123". DeleteMix relies on this by exact match.
                    var jobToDispense = new Job
                    {
                        Id = $"{log.Id}{mixLayer.Number}",
                        Header1 = log.Description + " " + layerId,
                        Header2 = mixLayer.DesiredAmount.ToString("F2", CultureInfo.InvariantCulture) + " " + UnitToString(mixLayer.UnitOfMeasure) + ", " + layerText,
                        Code = "",
                        Name = log.Description + " - " + layerText,
                        Variant = "",
                        Amount = mixLayer.DesiredAmount.ToString("F2", CultureInfo.InvariantCulture) + " " + UnitToString(mixLayer.UnitOfMeasure)
                    };

                    var layerRecipe = new JobRecipe
                    {
                        Name = layerText,
                        Components = new List<JobComponent>()
                    };

                    foreach (var component in mixLayer.Components)
                    {
                        // Descriptions longer than the RENNEDOR code limit of 8 characters go in
                        // ColorDescription with no ColorCode, so the scale never receives an
                        // over-long code.
                        var isDescriptionTooLongForColorCode = component.Description.Length > MaxRennedorTonerCodeLength;

                        // Amounts below 0.10 are raised to 0.10, e.g. 0.04 and 0.06 both become 0.1.
                        // This changes the component itself, not only the job.
                        if (component.DesiredAmount < 0.10)
                        {
                            component.DesiredAmount = 0.10;
                        }

                        // Tolerance is 5% of the target after clamping, so 2.00 gives 0.10 and a
                        // clamped 0.10 gives 0.005.
                        var jobComponent = new JobComponent
                        {
                            ColorCode = isDescriptionTooLongForColorCode ? null : component.Description,
                            ColorDescription = isDescriptionTooLongForColorCode ? component.Description : component.TonerDescription,
                            TargetWeight = component.DesiredAmount,
                            Tolerance = 0.05 * component.DesiredAmount
                        };
                        layerRecipe.Components.Add(jobComponent);
                    }

                    // Each job carries a single recipe named after its layer.
                    jobToDispense.Recipe.Add(layerRecipe);

                    // Each layer is marked Queued before its job is sent, one job per layer, in
                    // layer order.
                    mixLayer.State = MixLayerState.Queued;
                    Scale.SendJob(jobToDispense);
                }
            }

            return log;
        }

        #region RENNEDOR TonerPro

        /// <summary>
        /// Returns false without touching the scale if the status check fails; otherwise deletes
        /// every result whose Status is not 2 and returns the driver's answer for that delete.
        /// </summary>
        public bool ClearResults()
        {
            if (!GetScaleStatus())
            {
                return false;
            }

            var existingResults = Scale.GetAllJobResults();
            return Scale.DeleteJobResults(existingResults.Results.Where(r => r.Status != 2).Select(x => x.Id));
        }

        /// <summary>
        /// Unlike the public overload, this deletes all results whatever their status and reports
        /// nothing back.
        /// </summary>
        internal void ClearResults(SyncRequest request)
        {
            if (GetScaleStatus())
            {
                var existingResults = Scale.GetAllJobResults();
                Scale.DeleteJobResults(existingResults.Results.Select(x => x.Id));
            }
        }

        public ResultInfo GetMixJobResults()
        {
            return Sync(new SyncRequest());
        }

        /// <summary>
        /// Returns every job result the scale reports, with no status check first.
        /// </summary>
        internal ResultInfo Sync(SyncRequest request)
        {
            return Scale.GetAllJobResults();
        }

        public int DeleteMix(string mixLogId, int layerDisplayNumber)
        {
            // The Id is built the same way as the job Id in StartMix and must match it exactly,
            // so "A12" with layer 1 matches "A121" but not "A1210".
            return DeleteMix(new DeleteMixRequest { MixId = $"{mixLogId}{layerDisplayNumber}" });
        }

        /// <summary>
        /// Compares each job Id to the request by exact string equality and deletes each match, so
        /// the count is 0 when nothing matches and can exceed 1 if the scale holds duplicate Ids.
        /// </summary>
        internal int DeleteMix(DeleteMixRequest request)
        {
            var successCount = 0;
            var jobs = Scale.GetAllJobs();
            foreach (var job in jobs.JobList)
            {
                if (job.Id == request.MixId)
                {
                    Scale.DeleteJob(job.Id);
                    successCount++;
                }
            }
            return successCount;
        }
        #endregion

        public string ToConnectedString()
        {
            // The translated text is a format string filled with the instrument type, followed by
            // the serial in parentheses.
            return $"{string.Format(IsConnected ? TranslationHelper.InstrumentConnected : TranslationHelper.InstrumentDisconnected, InstrumentType)} ({SerialNumber})";
        }

        public string ToShortString(bool isActive)
        {
            return (isActive ? $"{TranslationHelper.Active}: " : string.Empty) + $"{Name}, {(IsConnected ? ConnectionType : TranslationHelper.Unconnected)}";
        }

        /// <summary>
        /// Unit codes 1 to 6 map to named units; any other value, including 0 or a negative code,
        /// falls back to "L".
        /// </summary>
        private string UnitToString(int unitOfMeasure)
        {
            switch (unitOfMeasure)
            {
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
                default:
                    return "L";
            }
        }

        /// <summary>
        /// Dropping all event subscribers means this instance no longer keeps their handler targets
        /// reachable.
        /// </summary>
        public void Dispose()
        {
            OnConnected = null;
            OnDisconnected = null;
        }
    }
}
