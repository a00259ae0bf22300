/*
 * Encodes records for the decoder tests as Base64: each public method passes Write a lambda that
 * fills a BinaryWriter, and Write returns the flushed bytes. A compact record holds a four-byte
 * header, optional histograms, 6 × 31 spectrum floats, 18 further floats, a Unix timestamp and
 * four trailer bytes. A worklist item puts an id byte, an order byte and three 30-byte text fields
 * before one compact record.
 */
using System;
using System.IO;
using System.Text;

namespace AN.Drivers.Variable.Tests
{
    /// <summary>
    /// Builds instrument records in the byte layout the decoders read (little-endian).
    /// </summary>
    internal static class Payloads
    {
        /// <summary>
        /// Unix seconds written into every compact record; RulesTests expects the decoded
        /// measurement date to equal this instant.
        /// </summary>
        public const uint Timestamp = 1700000000;

        /// <summary>
        /// Spectrum value of angle a at point w: 10 a + w / 2.
        /// </summary>
        public static float Spectrum(int a, int w) => 10 * a + w / 2f;

        public static string Compact(bool hasData = true, byte contactFault = 0) =>
            Write(bin => WriteCompact(bin, hasData, contactFault, false));

        public static string WithHistograms() => Write(bin => WriteCompact(bin, true, 0, true));

        public static string WorklistItem(byte id, byte order, string name, string label1, string label2, bool measured) =>
            Write(bin =>
            {
                bin.Write(id);
                bin.Write(order);
                foreach (var text in new[] { name, label1, label2 })
                    bin.Write(Encoding.ASCII.GetBytes((text ?? "").PadRight(30, '\0')));
                WriteCompact(bin, measured, 0, false);
            });

        private static string Write(Action<BinaryWriter> write)
        {
            using (var stream = new MemoryStream())
            using (var bin = new BinaryWriter(stream))
            {
                write(bin);
                bin.Flush();
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        private static void WriteCompact(BinaryWriter bin, bool hasData, byte contactFault, bool histograms)
        {
            // The first two bytes are 1 with hasData and 0 without; an unmeasured worklist item
            // uses the zero form and decodes without a measurement.
            bin.Write(new byte[] { (byte)(hasData ? 1 : 0), (byte)(hasData ? 1 : 0), 6, 12 });
            if (histograms)
                for (var i = 0; i < 3; i++)
                {
                    // Each histogram is a count of 255 followed by 255 values 1000 i + j, so
                    // histogram 2, bin 254 holds 2254.
                    bin.Write(255u);
                    for (var j = 0; j < 255; j++)
                        bin.Write((uint)(1000 * i + j));
                }
            for (var a = 0; a < 6; a++)
                for (var w = 0; w < 31; w++)
                    bin.Write(Spectrum(a, w));
            // Coarseness .. SparklingIntensity75: 18 floats, value 1 + index / 4.
            for (var i = 0; i < 18; i++)
                bin.Write(1 + i / 4f);
            bin.Write(Timestamp);
            bin.Write(new byte[] { 1, 2, contactFault, 0 });
        }
    }
}
