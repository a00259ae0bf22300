/*
 * Wraps a measurement whose instrument is of no specific enumerated kind: every constructor passes
 * InstrumentType.Any to MeasurementBase, along with a version and a type name. The numeric type
 * code is kept in two places, a private field and an "InstrumentType" entry on the Instrument
 * object. The getter refreshes the field from that entry, so a value stored on Instrument wins
 * over the field.
 */
using System;
using AN.Serialization.Measurement;

namespace AN.Serialization.Instruments
{
    public class GenericMeasurement : MeasurementBase
    {
        /// <summary>
        /// Defaults to version "1.0" and a null instrument type name.
        /// </summary>
        public GenericMeasurement()
            : base("1.0", AN.Serialization.Instruments.InstrumentType.Any, null)
        {

        }

        public GenericMeasurement(string version, string instrumentTypeName, string instrumentName)
            : base(version, AN.Serialization.Instruments.InstrumentType.Any, instrumentTypeName)
        {
            Instrument.Name = instrumentName;
        }

        /// <summary>
        /// Only numeric codes that are not defined InstrumentType members are accepted. For
        /// example, if 3 is a defined member it throws, while an undefined 9999 is stored.
        /// </summary>
        public GenericMeasurement(string version, int instrumentType, string instrumentTypeName, string instrumentName)
            : base(version, AN.Serialization.Instruments.InstrumentType.Any, instrumentTypeName)
        {
            if (Enum.IsDefined(typeof(InstrumentType), instrumentType))
            {
                throw new InvalidOperationException($"Use specific measurement class for instrument type '{(InstrumentType)instrumentType}'");
            }
            Instrument.Name = instrumentName;
            InstrumentType = instrumentType;
        }

        private int? _instrumentType;
        public int? InstrumentType
        {
            get
            {
                int t;
                // Reads Instrument on every get, so the field only changes when this lookup
                // succeeds. Otherwise the last cached value, or null, is returned.
                if (Instrument.TryGet("InstrumentType", out t))
                {
                    _instrumentType = t;
                }
                return _instrumentType;
            }
            set
            {
                _instrumentType = value;
                // Also written to Instrument, so the value travels with the instrument's key/value
                // data.
                Instrument.Add("InstrumentType", _instrumentType);
            }
        }
    }
}
