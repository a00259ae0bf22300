/*
 * Carries the reply to the ser command; device info reads it as its first message.
 */
namespace AN.Drivers.Variable.Commands.CommandData
{
    internal class GetSerialCommandData : BaseCommandData
    {
        public string Serial { get; set; }

        public override string ToString()
        {
            return "cmd: " + Cmd + ", Serial " + Serial;
        }

        public override string Cmd { get; set; } = "ser";
    }
}
