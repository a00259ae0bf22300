/*
 * Decodes a base64 worklist entry. It reads two single-byte fields and three fixed-width character
 * fields, then a compact measurement from the same reader, so the measurement starts right after
 * the last label.
 */
using System;
using System.IO;

namespace AN.Drivers.Variable.Info.Internal
{
    internal class VariableWorklistItem
    {
        private const int _NAME_CHAR_LENGH = 30;
        private const int _LABEL_CHAR_LENGH = 30;
        public byte Id { get; private set; }
        public byte DisplayOrder { get; private set; }
        public char[] Name { get; private set; }        //char[N_CHARS]
        public char[] Label1 { get; private set; }      //char[N_LABELS][N_CHARS]
        public char[] Label2 { get; private set; }      //char[N_LABELS][N_CHARS]
        public VariableMeasurementCompact Measurement { get; private set; }

        public static VariableWorklistItem CreateFromCompactPayload(string payload)
        {
            var bytes = Convert.FromBase64String(payload);
            var x = new VariableWorklistItem();

            using (var stream = new MemoryStream(bytes))
            using (var bin = new BinaryReader(stream))
            {
                x.Id = bin.ReadByte();
                x.DisplayOrder = bin.ReadByte();
                // ReadChars counts characters, not bytes. With BinaryReader's default UTF-8
                // decoding, 30 ASCII characters take 30 bytes, but any multi-byte character moves
                // every later field.
                x.Name = bin.ReadChars(_NAME_CHAR_LENGH);
                x.Label1 = bin.ReadChars(_LABEL_CHAR_LENGH);
                x.Label2 = bin.ReadChars(_LABEL_CHAR_LENGH);
                x.Measurement = VariableMeasurementCompact.CreateCompactFromPayloadReader(bin);
            }

            return x;
        }
    }
}
