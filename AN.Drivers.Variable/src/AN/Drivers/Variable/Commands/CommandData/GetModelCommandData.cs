/*
 * Carries the model command reply and derives the product line and hardware name from the number.
 */
using Newtonsoft.Json;

namespace AN.Drivers.Variable.Commands.CommandData
{
    internal class GetModelCommandData : BaseCommandData
    {
        [JsonProperty(PropertyName = "model_no")]
        public int ModelNumber { get; set; }

        /// <summary>
        /// Pro covers model numbers 150 to 199 inclusive.
        /// </summary>
        public bool IsAmxPro => 150 <= ModelNumber && ModelNumber < 200;

        public string ModelName
        {
            get
            {
                // Model 162 gives AMX Pro, HW12 (162 mod 50), and model 62 gives AMX, HW12.
                var model = $"HW{ModelNumber % 50}";
                return (IsAmxPro ? "AMX Pro" : "AMX") + ", " + model;
            }
        }

        public override string ToString()
        {
            return $@"cmd: {Cmd}, Model number {ModelNumber}";
        }

        public override string Cmd { get; set; } = "model";
    }
}
