/*
 * Wraps the job array from the Jobs endpoint.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using RENNEDOR.Vision.Driver.Constants;

namespace RENNEDOR.Vision.Driver.Model.Action
{
    public class Jobs
    {
        /// <summary>
        /// Starts with an empty list, so failed requests still return a usable object.
        /// </summary>
        public Jobs()
        {
            JobList = new List<JobAction>();
        }

        public Jobs(List<JobAction> jobList)
        {
            JobList = jobList;
        }

        [JsonProperty("Jobs")]
        public List<JobAction> JobList { get; set; }
    }
}
