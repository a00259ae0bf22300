using AN.Drivers.Variable.Enums;
using Newtonsoft.Json;

namespace AN.Drivers.Variable.Commands.CommandData
{
    /// <summary>
    /// Reply to "dev_type", and the request that sets it, which carries the factory token.
    /// </summary>
    internal class DeviceTypeCommandData : BaseCommandData
    {
        public override string Cmd { get; set; } = InstrumentCommandWord.DeviceType;

        [JsonProperty(PropertyName = "type")]
        public AmxDeviceType DeviceType { get; set; }

        [JsonProperty(PropertyName = "token", NullValueHandling = NullValueHandling.Ignore)]
        public long? Token { get; set; }

        public override string ToString()
        {
            return $@"cmd: {Cmd}, type: {DeviceType}";
        }
    }
}
