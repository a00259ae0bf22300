/*
 * Carries the acknowledgement that the worklist download sends after each reply chunk; the
 * download loop sets "ack" to 0 to ask for the last chunk again.
 */
using Newtonsoft.Json;

namespace AN.Drivers.Variable.Commands.CommandData
{
    internal class AcknowledgeCommandData : BaseCommandData
    {
        [JsonProperty(PropertyName = "ack")]
        public int Acknowledge { get; set; } = 1;

        public AcknowledgeCommandData(string cmd) : base(cmd)
        {
        }

        public override string ToString()
        {
            return $"cmd: {Cmd}, ack:{Acknowledge}";
        }
    }
}
