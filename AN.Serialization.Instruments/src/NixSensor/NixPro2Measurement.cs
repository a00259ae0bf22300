/*
 * Holds an L, a, b colour reading for InstrumentType.NixPro2 on top of MeasurementBase. Each
 * property keeps a private backing field and copies every write into the base class through
 * AddColorValue. Reads prefer what GetColorValue returns and fall back to the field, so a value
 * already in the base store wins over the cached one.
 */
namespace AN.Serialization.Instruments.NixSensor
{
    public class NixPro2Measurement : MeasurementBase
    {
        #region Constructor  

        public NixPro2Measurement() : base("1.0", InstrumentType.NixPro2, null)
        { }

        /// <summary>
        /// Chains to this() so the base constructor has finished before Instrument.Name and the
        /// colour setters are used.
        /// </summary>
        public NixPro2Measurement(string instrumentName, double lValue, double aValue, double bValue) : this()
        {
            Instrument.Name = instrumentName;
            L = lValue;
            a = aValue;
            b = bValue;
        }

        #endregion

        #region Properties 

        /// <summary>
        /// Caches the last known values so a getter still has a result when GetColorValue yields
        /// null; each starts at 0.
        /// </summary>
        private double _l;
        private double _a;
        private double _b; 

        public double L
        {
            get
            {
                // A non-null stored value is cast to double and also refreshes _l; a null one
                // returns the cached value, 0 if nothing was ever set.
                dynamic value = GetColorValue("L");
                if (value != null)
                    _l = (double)value;
                return _l;
            }
            set
            {
                _l = value;
                AddColorValue("L", _l);
            }
        }

        public double a
        {
            get
            {
                dynamic value = GetColorValue("a");
                if (value != null)
                    _a = (double)value;
                return _a;
            }
            set
            {
                _a = value;
                AddColorValue("a", _a);
            }
        }

        public double b
        {
            get
            {
                dynamic value = GetColorValue("b");
                if (value != null)
                    _b = (double)value;
                return _b;
            }
            set
            {
                _b = value;
                AddColorValue("b", _b);
            }
        }

        #endregion
    }
}
