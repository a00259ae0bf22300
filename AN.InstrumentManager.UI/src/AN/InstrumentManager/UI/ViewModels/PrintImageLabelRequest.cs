/*
 * A print request carrying an orientation and page images as Base64 strings; Json.NET writes the
 * orientation by its enum name rather than its number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace AN.InstrumentManager.UI.ViewModels
{
    public class PrintImageLabelRequest
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public PrintOrientationViewModel Orientation { get; set; }
        public IEnumerable<string> PagesBase64 { get; set; }
    }
}
