// Stand-in for the Fractal instrument SDK, which can't be had here: a simulated instrument that
// runs in-process (see Instruments/AM3Device). This file: the measurement data it hands out.
using System;
using System.Collections.Generic;

namespace SELROTEC.DDC.DataExchange.Contracts
{
    /// <summary>
    /// One measurement: the values of each geometry and the state of the instrument.
    /// </summary>
    public class SpectralMeasurement
    {
        public DateTime Created { get; set; }

        public bool Calibrated { get; set; }

        public MeasurementInstrumentInfo InstrumentInfo { get; set; } = new MeasurementInstrumentInfo();

        public IList<GeometryValues> Geometries { get; set; } = new List<GeometryValues>();
    }

    /// <summary>
    /// Reflectance in percent by wavelength (nm) for one geometry, named by its aspecular angle
    /// first, e.g. "-15as45" or "110as45".
    /// </summary>
    public class GeometryValues
    {
        public string Geometry { get; set; }

        public IList<KeyValuePair<int, double>> Values { get; set; } = new List<KeyValuePair<int, double>>();
    }

    public class MeasurementInstrumentInfo
    {
        public string InstrumentId { get; set; }

        public double? PanelTemperature { get; set; }
    }
}
