/*
 * One job entry as returned in the job list.
 */
using Newtonsoft.Json;
using RENNEDOR.Vision.Driver.Constants;

namespace RENNEDOR.Vision.Driver.Model.Action
{
    public class JobAction
    {
        [JsonProperty("Id")]
        public string Id { get; set; }
    }
}
