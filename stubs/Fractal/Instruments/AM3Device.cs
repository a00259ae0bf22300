// Stand-in for the Fractal instrument SDK, which can't be had here: a simulated instrument that
// runs in-process, attached through DeviceManager.Attach. It keeps a worklist the host reads
// and writes; Measure plays the user measuring a worklist item at the instrument.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SELROTEC.DDC.DataExchange.Contracts;
using SELROTEC.DDC.Fractal.Interfaces;

namespace SELROTEC.DDC.Fractal.Instruments
{
    public class AM3Device : ICanConnect, ICanTransferWorkList
    {
        private readonly object _lock = new object();
        private List<AM3WorkListItem> _workList = new List<AM3WorkListItem>();

        internal AM3Device(string instrumentId)
        {
            InstrumentId = instrumentId;
        }

        public string Make => "SELROTEC";

        public string Model => "Fractal";

        public string InstrumentId { get; }

        public bool Connected { get; private set; }

        public IDictionary<string, object> DriverVersions { get; } = new Dictionary<string, object> { { "CatalogNr", "6330" }, { "Firmware", "1.4.2" } };

        public bool Calibrated { get; set; } = true;

        public void Connect()
        {
            if (!DeviceManager.IsAttached(this))
            {
                throw new InvalidOperationException("Instrument " + InstrumentId + " is not attached");
            }

            Connected = true;
        }

        public void Disconnect()
        {
            Connected = false;
        }

        public IWorkList GetWorkList()
        {
            EnsureConnected();
            var workList = new AM3WorkList();
            lock (_lock) workList.AddRange(_workList.Select(Copy));
            return workList;
        }

        public void SetWorkList(IWorkList workList)
        {
            EnsureConnected();
            var items = workList.Select(i => Copy(i as AM3WorkListItem ?? new AM3WorkListItem(i.Name, string.Empty, -1) { Measurement = i.Measurement })).ToList();
            lock (_lock) _workList = items;
        }

        /// <summary>
        /// The user measures the first unmeasured worklist item of that name.
        /// </summary>
        public SpectralMeasurement Measure(string itemName)
        {
            SpectralMeasurement measurement;
            lock (_lock)
            {
                var item = _workList.FirstOrDefault(i => i.Name == itemName && i.Measurement == null);
                if (item == null)
                {
                    throw new InvalidOperationException("No unmeasured worklist item named '" + itemName + "'");
                }

                item.Measurement = measurement = Compute(item);
            }

            return measurement;
        }

        private void EnsureConnected()
        {
            if (!Connected || !DeviceManager.IsAttached(this))
            {
                throw new InvalidOperationException("Instrument " + InstrumentId + " is not connected");
            }
        }

        private static AM3WorkListItem Copy(AM3WorkListItem item)
        {
            var coarseness = item.VisualCoarseness.HasValue ? (int)item.VisualCoarseness.Value : -1;
            return new AM3WorkListItem(item.Name, item.Carmake, coarseness) { Measurement = item.Measurement };
        }

        /// <summary>
        /// The reading follows from the item: a hash of name and car make places a reflectance
        /// band in the spectrum; a given coarseness makes it an effect paint whose reflectance
        /// falls from -15 to 110 degrees, otherwise all geometries read alike (solid).
        /// </summary>
        private SpectralMeasurement Compute(AM3WorkListItem item)
        {
            var seed = 2166136261;
            foreach (var c in item.Name + "|" + item.Carmake)
            {
                seed = (seed ^ c) * 16777619;
            }

            var peak = 400 + seed % 301;
            var width = 40 + (seed >> 9) % 120;
            var floor = 3 + (seed >> 16) % 20;
            var height = 20 + (seed >> 21) % 60;
            var effect = item.VisualCoarseness.HasValue ? 0.5 + item.VisualCoarseness.Value / 10 : 0;
            var range = AM3Factory.Range;

            var measurement = new SpectralMeasurement
            {
                Created = DateTime.Now,
                Calibrated = Calibrated,
                InstrumentInfo = new MeasurementInstrumentInfo { InstrumentId = InstrumentId, PanelTemperature = 20 + seed % 80 / 10.0 }
            };
            foreach (var geometry in AM3Factory.Geometries)
            {
                var angle = int.Parse(geometry.Substring(0, geometry.IndexOf("as", StringComparison.Ordinal)), CultureInfo.InvariantCulture);
                var factor = Math.Max(0.1, 1 + effect * (45 - angle) / 60.0);
                var values = Enumerable.Range(0, range.Count).Select(i => range.Offset + i * range.Step)
                    .Select(w => new KeyValuePair<int, double>(w, Math.Round((floor + height * Math.Exp(-Math.Pow((w - peak) / (double)width, 2))) * factor, 2)));
                measurement.Geometries.Add(new GeometryValues { Geometry = geometry, Values = values.ToList() });
            }

            return measurement;
        }
    }
}
