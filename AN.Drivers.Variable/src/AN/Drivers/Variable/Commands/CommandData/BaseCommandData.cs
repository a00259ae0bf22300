/*
 * Provides the shared "cmd" field for every command packet sent to or received from the
 * instrument, plus helpers that turn one JSON reply line into a typed packet.
 */
using System;
using Newtonsoft.Json;

namespace AN.Drivers.Variable.Commands.CommandData
{
    /// <summary>
    /// Base class for all the Command JSON packets
    /// </summary>
    public class BaseCommandData
    {
        [JsonProperty(PropertyName = "cmd")]
        public virtual string Cmd { get; set; }

        public override string ToString()
        {
            return "cmd: " + Cmd;
        }

        public BaseCommandData(string cmd)
        {
            Cmd = cmd;
        }

        /// <summary>
        /// Lets object initializers and JSON deserialization create instances without passing a
        /// command name.
        /// </summary>
        public BaseCommandData()
        {
        }

        /// <summary>
        /// Rejects replies with more than one line by throwing ArgumentException that lists every
        /// line; a single-line reply is deserialized from its first element.
        /// </summary>
        public static T DeserializeOneLine<T>(string[] response) where T : BaseCommandData
        {
            if (response.Length > 1)
                throw new ArgumentException("Response from Instrument has more than 1 line:\n" + string.Join(Environment.NewLine, response), nameof(response));
            return JsonConvert.DeserializeObject<T>(response[0]);

        }

        /// <summary>
        /// Deserializes the given line as it is, with no check on the line count.
        /// </summary>
        public static T DeserializeOneLine<T>(string response) where T : BaseCommandData
        {
            return JsonConvert.DeserializeObject<T>(response);
        }

    }
}
