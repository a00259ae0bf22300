/*
 * Models an InstrumentType.RMSD77_79G reading as a complex transmission with an optional
 * reflection, a wavelength and a body temperature. Transmission and Wavelength are kept through
 * TryGetTagValue and AddTagValue, while Reflection and BodyTemperature go through
 * Instrument.TryGet and Instrument.Add. The constructors chain inward: the dB and degree form
 * converts to a Complex through GetTransmission, the Complex-only form fixes calibrated to true,
 * reflection to null and the wavelength to _defaultWavelength, and the full form calls this()
 * before writing every value. AmplitudeIndB and PhaseInDegrees are computed from the stored
 * transmission on each read.
 */
using System;
using System.Numerics;
using System.ComponentModel.DataAnnotations;

namespace AN.Serialization.Instruments.Perisens
{
    public class RmsdMeasurement : MeasurementBase
    {
        #region Constants

        private const double _defaultWavelength = 0.003918855660130719;
        private const double _pi = 3.141592653589793;

        #endregion

        #region Constructors

        public RmsdMeasurement() : base("1.0", InstrumentType.RMSD77_79G, null)
        { }

        /// <summary>
        /// Example: amplitude -6 dB and phase 90 degrees give magnitude 10^(-6/20), about 0.501, at
        /// angle π/2, so a transmission of about 0 + 0.501i.
        /// </summary>
        public RmsdMeasurement(string name, string instrumentId, double amplitude, double phaseInDegrees)
            : this(name, instrumentId, GetTransmission(amplitude, phaseInDegrees))
        { }

        public RmsdMeasurement(string name, string instrumentId, Complex transmission)
            : this(name, instrumentId, true, transmission, null, _defaultWavelength)
        { }

        /// <summary>
        /// Calls this() first so the base constructor has run before Name and Instrument are
        /// written.
        /// </summary>
        public RmsdMeasurement(string name, string instrumentId, bool calibrated, Complex transmission, Complex? reflection, double wavelength)
            : this()
        {
            Name = name;
            Instrument.Name = instrumentId;
            Instrument.Calibrated = calibrated;
            Transmission = transmission;
            Reflection = reflection;
            Wavelength = wavelength;
        }

        #endregion

        #region Properties

        public Complex Transmission
        {
            get
            {
                Complex val;
                if (TryGetTagValue("transmission", out val))
                    return val;
                return Complex.Zero;
            }
            set { AddTagValue("transmission", value); }
        }

        public double AmplitudeIndB
        {
            get
            {
                var transmission = Transmission;
                // Reverses the magnitude step of GetTransmission: a magnitude of 0.501 reads back
                // as about -6 dB, and a zero transmission, including the missing-tag default,
                // gives negative infinity.
                return 20d * Math.Log10(Complex.Abs(transmission));
            }
        }

        public double PhaseInDegrees
        {
            get
            {
                var transmission = Transmission;
                var phase = transmission.Phase;
                // Complex.Phase lies between -π and π, so the result lies between -180 and 180; a
                // phase of 270 degrees given to the constructor reads back as -90.
                return 180 * phase / _pi;
            }
        }

        public Complex? Reflection
        {
            get
            {
                Complex val;
                if (Instrument.TryGet("reflection", out val))
                    return val;
                return null;
            }
            set { Instrument.Add("reflection", value); }
        }

        [Required]
        public double Wavelength
        {
            get
            {
                double val;
                if (TryGetTagValue("wavelength", out val))
                    return val;
                // NaN marks a missing wavelength, unlike Transmission, which falls back to
                // Complex.Zero.
                return double.NaN;
            }
            set { AddTagValue("wavelength", value); }
        }

        private double? _bodyTemperature;
        public double? BodyTemperature
        {
            get
            {
                double val;
                // A found value refreshes the cached field; otherwise the getter returns the last
                // value set on this object, or null if none was set.
                if (Instrument.TryGet("BodyTemperature", out val))
                    _bodyTemperature = val;
                return _bodyTemperature;
            }
            set
            {
                _bodyTemperature = value;
                Instrument.Add("BodyTemperature", _bodyTemperature);
            }
        }

        #endregion

        #region Private Methods

        private static Complex GetTransmission(double amplitudeIndB, double phaseInDegrees)
        {
            var amplitude = Math.Pow(10, amplitudeIndB / 20);
            var phase = phaseInDegrees * _pi / 180;

            return Complex.FromPolarCoordinates(amplitude, phase);
        }

        #endregion
    }
}
