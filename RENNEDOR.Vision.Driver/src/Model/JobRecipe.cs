/*
 * A named recipe within a job. Its component list starts empty and is written under the "Comp"
 * key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using RENNEDOR.Vision.Driver.Constants;

namespace RENNEDOR.Vision.Driver.Model
{
    [JsonObject(Title = JsonConstants.Recipe)]
    public class JobRecipe
    {
        public JobRecipe()
        {
            Components = new List<JobComponent>();
        }

        public string Name { get; set; }

        public string Color { get; set; }

        public string Warnings { get; set; }

        [JsonProperty("Comp")]
        public IList<JobComponent> Components { get; set; }
    }
}
