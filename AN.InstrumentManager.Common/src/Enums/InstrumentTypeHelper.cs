/*
 * Maps InstrumentType values to fixed display strings and back, with one private constant per type
 * so both directions share the same text. GetNameString and GetByName are inverse switches: for
 * each type that has a case, passing its name string to GetByName returns that type. Input with no
 * match falls through to an empty string or to None. IsValid treats every value except None as
 * valid, whether or not it has a name string.
 */
namespace AN.InstrumentManager.Common.Enums
{
    /// <summary>
    /// Helper methods for the instrument types supported by the instrument manager
    /// </summary>
    public static class InstrumentTypeHelper
    {
        /// <summary>
        /// Each constant serves both as a return value and as a case label, so editing one text
        /// changes the displayed name and what GetByName accepts together; the texts must stay
        /// distinct or the switch will not compile.
        /// </summary>
        private const string Stub = "Virtual scale (stub)";
        private const string AutomatchicVision = "AutomatchicVision";
        private const string RENNEDOR7500Scale = "Sartorius RENNEDOR (Serial)";
        private const string VirtualScale = "Paint weighing scale";
        private const string RENNEDORVisionScale = "Sartorius RENNEDOR Vision";
        private const string MettlerBBA = "Mettler BBA (Serial)";
        private const string Fractal = "Fractal";
        private const string Sartorius = "Sartorius";
        private const string VirtualSerialScale = "Virtual scale (serial)";
        private const string AutomatchicX = "AutomatchicX";

        /// <summary>
        /// Gets the type of the name string.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>the type of instrument string</returns>
        public static string GetNameString(this InstrumentType type)
        {
            switch (type)
            {
                case InstrumentType.Stub:
                    return Stub;
                case InstrumentType.AutomatchicVision:
                    return AutomatchicVision;
                case InstrumentType.RENNEDOR7500Scale:
                    return RENNEDOR7500Scale;
                case InstrumentType.VirtualScale:
                    return VirtualScale;
                case InstrumentType.RENNEDORVisionScale:
                    return RENNEDORVisionScale;
                case InstrumentType.MettlerBBA:
                    return MettlerBBA;
                case InstrumentType.Fractal:
                    return Fractal;
                case InstrumentType.Sartorius:
                    return Sartorius;
                case InstrumentType.VirtualSerialScale:
                    return VirtualSerialScale;
                case InstrumentType.AutomatchicX:
                    return AutomatchicX;
                // Any value without a case, such as None or an integer cast to InstrumentType,
                // yields an empty string instead of throwing.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Determines whether the specified instrument type is valid.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>
        /// <c>true</c> if the specified instrument type is valid; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsValid(this InstrumentType type)
        {
            // Only None is rejected; a cast integer that matches no enum member still counts as
            // valid here.
            return type != InstrumentType.None;
        }

        /// <summary>
        /// Gets the instrument type by name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>the instrument type</returns>
        public static InstrumentType GetByName(this string name)
        {
            // A string switch compares ordinally and case-sensitively, so "fractal" or "Fractal "
            // falls to default, and so does a null name.
            switch (name)
            {
                case Stub:
                    return InstrumentType.Stub;
                case AutomatchicVision:
                    return InstrumentType.AutomatchicVision;
                case RENNEDOR7500Scale:
                    return InstrumentType.RENNEDOR7500Scale;
                case VirtualScale:
                    return InstrumentType.VirtualScale;
                case RENNEDORVisionScale:
                    return InstrumentType.RENNEDORVisionScale;
                case MettlerBBA:
                    return InstrumentType.MettlerBBA;
                case Fractal:
                    return InstrumentType.Fractal;
                case Sartorius:
                    return InstrumentType.Sartorius;
                case VirtualSerialScale:
                    return InstrumentType.VirtualSerialScale;
                case AutomatchicX:
                    return InstrumentType.AutomatchicX;
                // Unknown, empty and null names all map to None, which IsValid then reports as
                // invalid; for example "Mettler".GetByName().IsValid() is false.
                default:
                    return InstrumentType.None;
            }
        }
    }
}
