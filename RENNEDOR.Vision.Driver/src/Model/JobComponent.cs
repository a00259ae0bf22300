/*
 * One colour component of a recipe. Its short JSON keys are what the scale exchanges for code,
 * description, target weight and tolerance.
 */
using Newtonsoft.Json;
using RENNEDOR.Vision.Driver.Constants;

namespace RENNEDOR.Vision.Driver.Model
{
    [JsonObject(Title = JsonConstants.Component)]
    public class JobComponent
    {
        [JsonProperty("C")]
        public string ColorCode { get; set; }

        [JsonProperty("D")]
        public string ColorDescription { get; set; }

        [JsonProperty("W")]
        public double TargetWeight { get; set; }

        [JsonProperty("T")]
        public double Tolerance { get; set; }
    }
}
