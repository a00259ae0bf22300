using AN.Drivers.Variable.Enums;

namespace AN.Drivers.Variable.Commands.CommandData
{
    /// <summary>
    /// Class for the template of error messages from the instrument
    /// </summary>
    public class ErrorCommandData :BaseCommandData
    {
        /// <summary>
        /// Any reply line can be parsed as this type; a line with no code gets the default enum
        /// value.
        /// </summary>
        public override string Cmd { get; set; } = "error";

        public AMXErrorCodes Code { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }

        public override string ToString()
        {
            return $"cmd: {Cmd}, code: {Code}, title: {Title}, message: {Message}";
        }
    }
}
