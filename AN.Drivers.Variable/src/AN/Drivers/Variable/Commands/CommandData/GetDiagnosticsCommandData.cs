/*
 * Holds the self-test reply, whose outcome arrives as free text under result and is kept as an
 * unparsed string.
 */
using AN.Drivers.Variable.Enums;
using Newtonsoft.Json;

namespace AN.Drivers.Variable.Commands.CommandData
{
    internal class GetDiagnosticsCommandData : BaseCommandData
    {
        public override string Cmd { get; set; } = InstrumentCommandWord.Diagnostics;

        [JsonProperty(PropertyName = "result")]
        public string Result { get; set; }

        public override string ToString()
        {
            return $@"cmd: {Cmd}, result: {Result}";
        }
    }
}
