/*
 * Holds what was read for one serial port and works out its COM number from the display name.
 * Other collects any further properties as name/value pairs.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AN.Drivers.Variable.Interfaces;

namespace AN.Drivers.Variable.Info
{
    /// <summary>
    /// A serial port as the WMI scan (Win32_PNPEntity) or the port-name fallback reports it.
    /// </summary>
    public class SerialPortInfo : ISerialPortInfo
    {
        /// <summary>
        /// Captures the digits of a "(COMn)" tag anywhere in the name, ignoring case, so "(com3)"
        /// also matches.
        /// </summary>
        private static readonly Regex ComPortRegex = new Regex(@"\(COM(?<number>\d+)\)", RegexOptions.IgnoreCase);

        public string DeviceId { get; set; }
        public string Name { get; set; }
        public string Manufacturer { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public string ConfigManagerCode { get; set; }
        public List<(string name, object value)> Other { get; } = new List<(string name, object value)>();

        public ushort PortNumber
        {
            get
            {
                // A null Name is matched as empty, so it yields 0 instead of throwing. "USB Serial
                // (COM12)" gives 12, while a name without the tag or with a number above 65535
                // gives 0.
                var match = ComPortRegex.Match(Name ?? string.Empty);
                return match.Success && ushort.TryParse(match.Groups["number"].Value, out var number) ? number : (ushort)0;
            }
        }

        public override string ToString()
        {
            return $"{Name} ({DeviceId}), manufacturer: {Manufacturer}, status: {Status}";
        }
    }
}
