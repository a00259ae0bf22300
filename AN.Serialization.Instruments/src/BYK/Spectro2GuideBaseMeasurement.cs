/*
 * Holds the readings shared by Spectro2Guide measurements (visual coarseness, fluorescence,
 * fluorescence delta and L, a, b colour values) on top of the BYK measurement base. Each property
 * reads and writes its backing tag or colour entry directly rather than a field. Subclasses pass
 * the instrument type and a version; a null version becomes the latest format, and the stored
 * version decides where IsFluorescent is read from.
 */
using System.Runtime.Serialization;
using AN.Serialization.Instruments.Enums;
using AN.Serialization.Measurement;
using System;

namespace AN.Serialization.Instruments.BYK
{
    [DataContract]
    public class Spectro2GuideBaseMeasurement : BykMeasurementBase
    {

         /// <summary>
         /// Format version whose fluorescence flag is read from the instrument entries rather than
         /// from the tags.
         /// </summary>
         private const string version1 = "1.0";

        /// <summary>
        /// Used whenever a constructor receives a null version, so new measurements are written in
        /// this format.
        /// </summary>
        private const string latestVersion = "1.1";

        protected Spectro2GuideBaseMeasurement(string version, InstrumentType instrumentType)
            : base(version ?? latestVersion, instrumentType)
        {
        }

        protected Spectro2GuideBaseMeasurement(string version, InstrumentType instrumentType, int visualCoarseness)
            : base(version ?? latestVersion, instrumentType)
        {
            VisualCoarseness = visualCoarseness;
        }

        /// <summary>
        /// Sets every common reading through its property setter, so the values land in the same
        /// tag and colour stores that the getters read from.
        /// </summary>
        protected Spectro2GuideBaseMeasurement(string version, InstrumentType instrumentType, int visualCoarseness, bool isFluorescent, float deltaFl,
            double lValue, double aValue, double bValue)
            : base(version ?? latestVersion, instrumentType)
        {
            VisualCoarseness = visualCoarseness;
            IsFluorescent = isFluorescent;
            DeltaFl = deltaFl;
            L = lValue;
            a = aValue;
            b = bValue;
        }

        // Common Spectro2Guide Fields
        public int? VisualCoarseness
        {
            get
            {
                int? value;
                GetTagValue(GlobalConstants.VisualCoarsenessTag, out value);
                return value;
            }
            set
            {
                AddTagValue(GlobalConstants.VisualCoarsenessTag, value);
            }
        }

        // Common Spectro2Guide Fields
        public bool? IsFluorescent
        {
            get
            {
                bool? value;
                // Measurements in format 1.0 keep this flag with the instrument entries; every
                // other version, including 1.1, reads it from the tags.
                if (Version == version1)
                {
                    Instrument.Get(GlobalConstants.IsFluorescent, out value);
                }
                else
                {
                    GetTagValue(GlobalConstants.IsFluorescent, out value);
                }
                return value;
            }
            set
            {
                // Writes to the tags in every version, while only non-1.0 measurements read the
                // flag back from there.
                AddTagValue(GlobalConstants.IsFluorescent, value);
            }
        }

        // Common Spectro2Guide Fields
        public float? DeltaFl
        {
            get
            {
                float? value;
                GetTagValue(GlobalConstants.DeltaFlTag, out value);
                return value;
            }
            set
            {
                AddTagValue(GlobalConstants.DeltaFlTag, value);
            }
        }

        public double L
        {
            get
            {
                double value;
                // The success flag of TryConvert is not checked, so the getter returns whatever
                // the conversion leaves in value.
                Conversion.TryConvert(GetColorValue("L"), out value);
                return value;
            }
            set
            {
                // The component names L, a and b are the keys the getters look up.
                AddColorValue("L", value);
            }
        }

        public double a
        {
            get
            {
                double value;
                Conversion.TryConvert(GetColorValue("a"), out value);
                return value;
            }
            set
            {
                AddColorValue("a", value);
            }
        }

        public double b
        {
            get
            {
                double value;
                Conversion.TryConvert(GetColorValue("b"), out value);
                return value;
            }
            set
            {
                AddColorValue("b", value);
            }
        }
    }
}
