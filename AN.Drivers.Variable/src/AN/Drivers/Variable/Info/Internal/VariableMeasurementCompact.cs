using System;
using System.IO;

namespace AN.Drivers.Variable.Info.Internal
{
    /// <summary>
    /// Fixed binary layout decoded by BinaryReader, little-endian: 4 bytes, 744 bytes of spectra,
    /// 18 floats (72 bytes), a 4-byte uint and 4 bytes, 828 bytes in all.
    /// </summary>
    internal class VariableMeasurementCompact       
    {
        public byte HasSavedData { get; protected set; }    // Is there a saved measurement?
        public byte HasSpectra { get; protected set; }      // Is there a saved set of spectra?
        public byte FwMajor { get; protected set; }         // V_VAR_FW_VRS_MJR
        public byte FwMinor { get; protected set; }         // V_VAR_FW_VRS_MNR
        public float[][] Spectra { get; protected set; }          // [6 spectral sets][31 values per spectrum]
        public float Coarseness { get; protected set; }               // Coarseness measurement
        public float DiffuseCoarseness { get; protected set; }        // Coarseness measurement filtered with the Diffuse filter
        public float Glints25 { get; protected set; }                 // Number of glints per square centimeter in the image at 25 degrees
        public float Glints45 { get; protected set; }                 // Number of glints per square centimeter in the image at 45 degrees
        public float Glints75 { get; protected set; }                 // Number of glints per square centimeter in the image at 75 degrees
        public float BodyTemperature { get; protected set; }          // Temperature of the body of the instrument, in degrees Celsius
        public float BodyHumidity { get; protected set; }             // Humidity of the body of the instrument
        public float PanelTemperature { get; protected set; }         // Temperature of the panel of the instrument
        public float Graininess { get; protected set; }               // A metric representing the perceptibility of the dot texture in print defined as the root mean square noise in the reflectance factor
        public float SparklingArea15 { get; protected set; }          // % Sparkle area, 15deg
        public float SparklingArea45 { get; protected set; }          // % Sparkle area, 45deg
        public float SparklingArea75 { get; protected set; }          // % Sparkle area, 75deg
        public float SparklingGrade15 { get; protected set; }         // Sparkle grade, 15deg
        public float SparklingGrade45 { get; protected set; }         // Sparkle grade, 45deg
        public float SparklingGrade75 { get; protected set; }         // Sparkle grade, 75deg
        public float SparklingIntensity15 { get; protected set; }     // Sparkle intensity, 15deg
        public float SparklingIntensity45 { get; protected set; }     // Sparkle intensity, 45deg
        public float SparklingIntensity75 { get; protected set; }     // Sparkle intensity, 75deg
        public uint Timestamp { get; protected set; }                 // Measurement timestamp
        public byte Gloss { get; protected set; }                     // Gloss state at time of measurement, V_VAR_GL_OFF, V_VAR_GL_ON, V_VAR_GL_UNKNOWN
        public byte Fluorescence { get; protected set; }              // Fluorescence state at time of measurement, V_VAR_FL_OFF, V_VAR_FL_CAL_ON, or V_VAR_FL_SAM_ON
        public byte ContactFault { get; protected set; }              // If contact fault occured/recorded, 0 otherwise.
        public byte MotionFault { get; protected set; }               // If motion fault occured/recorded, 0 otherwise.

        /// <summary>
        /// Throws FormatException on invalid base64 and EndOfStreamException if the decoded bytes
        /// run short; extra trailing bytes are ignored.
        /// </summary>
        public static VariableMeasurementCompact CreateCompactFromPayload(string payload)
        {
            using (var stream = new MemoryStream(Convert.FromBase64String(payload)))
            using (var bin = new BinaryReader(stream))
                return CreateCompactFromPayloadReader(bin);
        }

        /// <summary>
        /// Field order here is the wire order; reordering, adding or dropping a read shifts every
        /// later field.
        /// </summary>
        public static VariableMeasurementCompact CreateCompactFromPayloadReader(BinaryReader bin)
        {
            var x = new VariableMeasurementCompact
            {
                HasSavedData = bin.ReadByte(),
                HasSpectra = bin.ReadByte(),
                FwMajor = bin.ReadByte(),
                FwMinor = bin.ReadByte(),
                Spectra = new float[VMInfo.SPECTRAL_ANGLE_COUNT][]
            };

            // Spectra are stored set by set, each with 31 consecutive floats.
            for (int i = 0; i < VMInfo.SPECTRAL_ANGLE_COUNT; i++)
            {
                x.Spectra[i] = new float[VMInfo.SPECTRAL_PTS_CNT];
                for (int j = 0; j < VMInfo.SPECTRAL_PTS_CNT; j++)
                {
                    x.Spectra[i][j] = bin.ReadSingle();
                }
            }

            x.Coarseness = bin.ReadSingle();
            x.DiffuseCoarseness = bin.ReadSingle();

            x.Glints25 = bin.ReadSingle();
            x.Glints45 = bin.ReadSingle();
            x.Glints75 = bin.ReadSingle();

            x.BodyTemperature = bin.ReadSingle();
            x.BodyHumidity = bin.ReadSingle();
            x.PanelTemperature = bin.ReadSingle();

            x.Graininess = bin.ReadSingle();

            x.SparklingArea15 = bin.ReadSingle();
            x.SparklingArea45 = bin.ReadSingle();
            x.SparklingArea75 = bin.ReadSingle();
            x.SparklingGrade15 = bin.ReadSingle();
            x.SparklingGrade45 = bin.ReadSingle();
            x.SparklingGrade75 = bin.ReadSingle();
            x.SparklingIntensity15 = bin.ReadSingle();
            x.SparklingIntensity45 = bin.ReadSingle();
            x.SparklingIntensity75 = bin.ReadSingle();

            // Raw uint as sent by the instrument; it is not converted to a date here.
            x.Timestamp = bin.ReadUInt32();
            x.Gloss = bin.ReadByte();
            x.Fluorescence = bin.ReadByte();
            x.ContactFault = bin.ReadByte();
            x.MotionFault = bin.ReadByte();

            return x;
        }

    }
}
