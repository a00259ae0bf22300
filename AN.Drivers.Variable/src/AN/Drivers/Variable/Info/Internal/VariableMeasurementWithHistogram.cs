/*
 * Decodes a base64 measurement record whose layout differs from the compact one in a single place.
 * Three histograms sit between the four header bytes and the spectra, and every later field
 * follows in the same order and types as in VariableMeasurementCompact. BinaryReader reads
 * strictly in sequence and little-endian, so the order of reads is the byte layout. Reordering,
 * adding or skipping a read shifts every later field. A truncated payload makes BinaryReader throw
 * EndOfStreamException, and trailing bytes are ignored.
 */
using System;
using System.IO;

namespace AN.Drivers.Variable.Info.Internal
{
    internal class VariableMeasurementWithHistogram : VariableMeasurementCompact   
    {
        public Histogram[] Histograms { get; private set; }

        public static VariableMeasurementWithHistogram CreateFromPayload(string payload)
        {
            using (var stream = new MemoryStream(Convert.FromBase64String(payload)))
            using (var bin = new BinaryReader(stream))
                return CreateFromPayloadReader(bin);
        }

        public static VariableMeasurementWithHistogram CreateFromPayloadReader(BinaryReader bin)
        {
            var x = new VariableMeasurementWithHistogram
            {
                HasSavedData = bin.ReadByte(),
                HasSpectra = bin.ReadByte(),
                FwMajor = bin.ReadByte(),
                FwMinor = bin.ReadByte(),
                Histograms = new Histogram[3]
            };

            // Each histogram is a uint count followed by exactly 255 uints, whatever the count
            // says. That fixes the block at 3 × (1 + 255) × 4 = 3072 bytes.
            for (var i = 0; i < 3; i++)
            {
                var histo = new Histogram();
                histo.num_binds = bin.ReadUInt32();
                histo.vals = new uint[255];

                for (var j = 0; j < histo.vals.Length; j++)
                    histo.vals[j] = bin.ReadUInt32();

                x.Histograms[i] = histo;
            }
            
            // Spectra take the angle count times the points count in 4-byte floats, grouped by
            // angle.
            x.Spectra = new float[VMInfo.SPECTRAL_ANGLE_COUNT][];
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

            // The record ends with a 4-byte timestamp followed by four single-byte flags.
            x.Timestamp = bin.ReadUInt32();
            x.Gloss = bin.ReadByte();
            x.Fluorescence = bin.ReadByte();
            x.ContactFault = bin.ReadByte();
            x.MotionFault = bin.ReadByte();

            return x;
        }

    }
}
