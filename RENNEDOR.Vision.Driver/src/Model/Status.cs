/*
 * The scale's status reply, as read by GetScaleStatus. JSON keys ScaleSn and SwVers map onto the
 * renamed properties.
 */
using Newtonsoft.Json;

namespace RENNEDOR.Vision.Driver.Model
{
    public class Status
    {
        public string ScaleManufacturer { get; set; }
        public string ScaleModel { get; set; }

        [JsonProperty("ScaleSn")]
        public string ScaleSerial { get; set; }
        public string DeviceId { get; set; }

        [JsonProperty("SwVers")]
        public string SwVersion { get; set; }
        public int Queued { get; set; }
        public int Results { get; set; }
        public string CurrentJob { get; set; }

        /// <summary>
        /// Lists only the identity fields. Queued, Results and CurrentJob are left out.
        /// </summary>
        public override string ToString()
        {
            return $"\r\nScaleManufacturer:{ScaleManufacturer}" +
                   $"\r\nScaleModel:{ScaleModel}" +
                   $"\r\nScaleSerial:{ScaleSerial}" +
                   $"\r\nDeviceId:{DeviceId}" +
                   $"\r\nSwVersion:{SwVersion}";
        }
    }
}
