/*
 * Holds the contact-info reply: pins_pressed maps to ArePinsPressed, and Cmd starts as the
 * contact-info word unless the reply overwrites it.
 */
using AN.Drivers.Variable.Enums;
using Newtonsoft.Json;

namespace AN.Drivers.Variable.Commands.CommandData
{
    internal class GetContactInfoCommandData : BaseCommandData
    {
        public override string Cmd { get; set; } = InstrumentCommandWord.ContactInfo;

        [JsonProperty(PropertyName = "pins_pressed")]
        public bool ArePinsPressed { get; set; }

        public override string ToString()
        {
            return $@"cmd: {Cmd}, pins pressed: {ArePinsPressed}";
        }
    }
}
