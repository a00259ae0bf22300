/*
 * Carries an L, a, b colour reading for InstrumentType.Muse. The three values are written both to
 * private fields and to the base class through AddColorValue. On read, a non-null result from
 * GetColorValue is cast to double and refreshes the field; otherwise the field's last value is
 * returned.
 */
namespace AN.Serialization.Instruments.Variable
{
    public class MuseMeasurement : MeasurementBase
    {
        #region Constructor  

        public MuseMeasurement() : base("1.0", InstrumentType.Muse, null)
        { }

        /// <summary>
        /// this() runs the base constructor before Instrument.Name and the three colour setters
        /// touch base state.
        /// </summary>
        public MuseMeasurement(string instrumentName, double lValue, double aValue, double bValue) : this()
        {
            Instrument.Name = instrumentName;
            L = lValue;
            a = aValue;
            b = bValue;
        }

        #endregion

        #region Properties 

        /// <summary>
        /// Fallback copies used when GetColorValue returns null; they stay 0 until a value is set
        /// or read back.
        /// </summary>
        private double _l;
        private double _a;
        private double _b;

        public double L
        {
            get
            {
                // dynamic lets a stored value of any boxed type reach the double cast; a value
                // that cannot be cast throws at run time.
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
