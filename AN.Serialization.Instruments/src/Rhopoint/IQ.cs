/*
 * Represents an InstrumentType.RhopointIQ appearance reading: gloss values plus an optional haze,
 * RIQ and DOI. Haze, RIQ and DOI live in the Instrument store under lower-case keys and read back
 * as null when absent. Gloss is not declared here and comes from MeasurementBase. Both value
 * constructors call this() first and differ only in how the gloss list is built.
 */
using System.Collections.Generic;

namespace AN.Serialization.Instruments.Rhopoint
{
    public class IQ : MeasurementBase
    {
        #region Constructors

        public IQ() : base("1.0", InstrumentType.RhopointIQ, null)
        { }

        public IQ(List<GlossInfo> gloss, double? haze, double? reflectionImageQuality, double? distinctnessOfImage)
            : this()
        {
            Gloss = gloss;
            Haze = haze;
            RIQ = reflectionImageQuality;
            DOI = distinctnessOfImage;
        }

        /// <summary>
        /// Builds the gloss list in the fixed order 20, 60, 85, each value paired with its matching
        /// Rhopoint geometry definition; all three gloss values are required here, unlike haze, RIQ
        /// and DOI.
        /// </summary>
        public IQ(double gloss20, double gloss60, double gloss85, double? haze, double? reflectionImageQuality, double? distinctnessOfImage)
            : this()
        {
            Gloss = new List<GlossInfo>
            {
                new GlossInfo(GlossGeometryDefinitions.RhopointGeo20, gloss20),
                new GlossInfo(GlossGeometryDefinitions.RhopointGeo60, gloss60),
                new GlossInfo(GlossGeometryDefinitions.RhopointGeo85, gloss85)
            };
            Haze = haze;
            RIQ = reflectionImageQuality;
            DOI = distinctnessOfImage;
        }

        #endregion

        #region Properties 

        public double? Haze
        {
            get
            {
                // val is only meaningful when TryGet succeeds; a missing key gives null rather
                // than 0.
                double val;
                if (Instrument.TryGet("haze", out val))
                    return val;
                return null;
            }
            set { Instrument.Add("haze", value); }
        }

        public double? RIQ
        {
            get
            {
                double val;
                if (Instrument.TryGet("riq", out val))
                    return val;
                return null;
            }
            set { Instrument.Add("riq", value); }
        }

        public double? DOI
        {
            get
            {
                double val;
                if (Instrument.TryGet("doi", out val))
                    return val;
                return null;
            }
            set { Instrument.Add("doi", value); }
        }

        #endregion
    }
}
