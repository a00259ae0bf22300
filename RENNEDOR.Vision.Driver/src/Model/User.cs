/*
 * Login entry sent with a job, with the password under "Pass".
 */
using Newtonsoft.Json;

namespace RENNEDOR.Vision.Driver.Model
{
    public class User
    {
        public string Name { get; set; }

        [JsonProperty("Pass")]
        public string Password { get; set; }
    }
}
