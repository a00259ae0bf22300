/*
 * Body with one Id, posted to delete a job or result.
 */
using Newtonsoft.Json;

namespace RENNEDOR.Vision.Driver.Model.Action
{
    public class DeleteAction
    {
        [JsonProperty("Id")]
        public string Id { get; set; }
    }
}
