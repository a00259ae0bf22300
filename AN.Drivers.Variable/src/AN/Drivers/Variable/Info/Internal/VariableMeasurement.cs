/*
 * Decodes one measurement record sent by the instrument into typed fields. CreateFromPayload turns
 * a Base64 string into a stream and hands a BinaryReader to CreateFromPayloadReader. That method
 * reads fields strictly in wire order: four header bytes, three histograms, the spectra grid,
 * eighteen floats, a timestamp and four status bytes. Every value is read by position with no
 * tags, so the order of the reads is the format; moving or inserting one read shifts every later
 * field.
 */
using System.IO;

namespace AN.Drivers.Variable.Info.Internal
{
    class VariableMeasurement
    {
        public byte HasSavedData { get; private set; }
        public byte HasSpectra { get; private set; }
        public byte FwMajor { get; private set; }
        public byte FwMinor { get; private set; }

        public Histogram[] Histograms { get; private set; }
        public float[][] Spectra { get; private set; }
        public float Coarseness { get; private set; }
        public float DiffuseCoarseness { get; private set; }
        public float Glints25 { get; private set; }
        public float Glints45 { get; private set; }
        public float Glints75 { get; private set; }

        public float BodyTemperature { get; private set; }
        public float BodyHumidity { get; private set; }
        public float PanelTemperature { get; private set; }

        public float Graininess { get; private set; }

        public float SparklingArea15 { get; private set; }
        public float SparklingArea45 { get; private set; }
        public float SparklingArea75 { get; private set; }
        public float SparklingGrade15 { get; private set; }
        public float SparklingGrade45 { get; private set; }
        public float SparklingGrade75 { get; private set; }
        public float SparklingIntensity15 { get; private set; }
        public float SparklingIntensity45 { get; private set; }
        public float SparklingIntensity75 { get; private set; }

        public uint Timestamp { get; private set; }

        public byte Gloss { get; private set; }
        public byte Fluorescence { get; private set; }
        public byte ContactFault { get; private set; }
        public byte MotionFault { get; private set; }

        /// <summary>
        /// Invalid Base64 makes Convert throw FormatException. Both the stream and the reader are
        /// disposed whether the parse returns or throws.
        /// </summary>
        public static VariableMeasurement CreateFromPayload(string payload)
        {
            using (var stream = new MemoryStream(System.Convert.FromBase64String(payload)))
            {
                using (var bin = new BinaryReader(stream))
                {
                    return CreateFromPayloadReader(bin);
                }
            }
        }

        /// <summary>
        /// Values are read little-endian, as BinaryReader does. A payload shorter than the record
        /// raises EndOfStreamException instead of returning a partial object. Callers may pass a
        /// reader over a larger stream; its position then ends just past the record.
        /// </summary>
        public static VariableMeasurement CreateFromPayloadReader(BinaryReader bin)
        {
            var inst = new VariableMeasurement()
            {
                HasSavedData = bin.ReadByte(),
                HasSpectra = bin.ReadByte(),
                FwMajor = bin.ReadByte(),
                FwMinor = bin.ReadByte(),
                Histograms = new Histogram[3]
            };

            // Each histogram is a UInt32 num_binds followed by exactly 255 UInt32 values, so it
            // takes 4 + 255*4 = 1024 bytes, or 3072 for all three. vals is always 255 long,
            // whatever num_binds says.
            for (var i = 0; i < 3; i++)
            {
                var hist = new Histogram()
                {
                    num_binds = bin.ReadUInt32(),
                    vals = new uint[255]
                };

                for (var j = 0; j < hist.vals.Length; j++)
                {
                    hist.vals[j] = bin.ReadUInt32();
                }

                inst.Histograms[i] = hist;
            }
            // Spectra are read angle by angle, each angle a full row of SPECTRAL_PTS_CNT floats,
            // so the flat wire data fills Spectra[angle][point] in row-major order.
            inst.Spectra = new float[VMInfo.SPECTRAL_ANGLE_COUNT][];
            for (var i = 0; i < VMInfo.SPECTRAL_ANGLE_COUNT; i++)
            {
                inst.Spectra[i] = new float[VMInfo.SPECTRAL_PTS_CNT];
                for (var j = 0; j < VMInfo.SPECTRAL_PTS_CNT; j++)
                {
                    inst.Spectra[i][j] = bin.ReadSingle();
                }
            }

            // The next 18 floats take 72 bytes, and their wire order must match these assignments
            // exactly.
            inst.Coarseness = bin.ReadSingle();
            inst.DiffuseCoarseness = bin.ReadSingle();

            inst.Glints25 = bin.ReadSingle();
            inst.Glints45 = bin.ReadSingle();
            inst.Glints75 = bin.ReadSingle();
            inst.BodyTemperature = bin.ReadSingle();
            inst.BodyHumidity = bin.ReadSingle();
            inst.PanelTemperature = bin.ReadSingle();

            inst.Graininess = bin.ReadSingle();

            inst.SparklingArea15 = bin.ReadSingle();
            inst.SparklingArea45 = bin.ReadSingle();
            inst.SparklingArea75 = bin.ReadSingle();
            inst.SparklingGrade15 = bin.ReadSingle();
            inst.SparklingGrade45 = bin.ReadSingle();
            inst.SparklingGrade75 = bin.ReadSingle();
            inst.SparklingIntensity15 = bin.ReadSingle();
            inst.SparklingIntensity45 = bin.ReadSingle();
            inst.SparklingIntensity75 = bin.ReadSingle();

            // Raw 32-bit value as sent by the device; it is not converted to a date here.
            inst.Timestamp = bin.ReadUInt32();

            inst.Gloss = bin.ReadByte();
            inst.Fluorescence = bin.ReadByte();
            inst.ContactFault = bin.ReadByte();
            inst.MotionFault = bin.ReadByte();

            // Fixed record size is 4 + 3072 + 744 + 72 + 4 + 4 = 3900 bytes; trailing bytes are
            // ignored.
            return inst;
        }
    }
}
