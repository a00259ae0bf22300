/*
 * The weighed amount for one colour code, read from a result's "Comp" array.
 */
using Newtonsoft.Json;
using RENNEDOR.Vision.Driver.Constants;

namespace RENNEDOR.Vision.Driver.Model
{
    [JsonObject(Title = JsonConstants.Component)]
    public class ResultComponent
    {
        [JsonProperty("C")]
        public string ColorCode { get; set; }

        [JsonProperty("W")]
        public double ActualWeigth { get; set; }

        public double TPC { get; set; }
    }
}
