/*
 * Label print request whose Orientation is written and read as the enum member's name, with pages
 * carried as Base64 strings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace AN.InstrumentManager.UI.ViewModels
{
	public class PrintLabelRequest
	{
		[JsonConverter(typeof(StringEnumConverter))]
		public PrintOrientationViewModel Orientation { get; set; }
		public IEnumerable<string> PagesBase64 { get; set; }
	}
}
