/*
 * Keeps a process-wide cached list of serial ports by querying WMI for Plug and Play devices whose
 * name contains "(COM". If that query throws, it falls back to the bare names from
 * SerialPort.GetPortNames. Creating the singleton subscribes it to SerialPortMonitorService, so
 * each device change rescans the list and then raises the static PortsChanged event with a copy of
 * it. ScanAll rebuilds the whole list. ScanByPortNumber looks up one port and merges it into the
 * cache through AddOrUpdateSerialPort. Both scans lock on the singleton instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Management;
using AN.Drivers.Variable.Enums;
using AN.Drivers.Variable.Info;

namespace AN.Drivers.Variable.Driver
{
    internal class PortScanner : IDisposable
    {
        private static PortScanner _portScanner;

        /// <summary>
        /// The instance is created on first access. Until then the monitor subscription in the
        /// constructor does not exist, so no PortsChanged events are raised.
        /// </summary>
        public static PortScanner Instance => _portScanner ?? (_portScanner = new PortScanner());

        private PortScanner()
        {
            SerialPortMonitorService.PortsChanged += SerialPortMonitorServiceOnPortsChanged;
        }

        private void SerialPortMonitorServiceOnPortsChanged(object sender, PortsChangedEventArgs e)
        {
            ScanAll();
            // The rescan runs before the event fires, so subscribers receive the refreshed list.
            // ToArray hands them a snapshot that later scans will not change.
            PortsChanged?.Invoke(sender, new PortsChangedEventArgs(e.EventType, SerialPorts.ToArray()));
        }

        public static event EventHandler<PortsChangedEventArgs> PortsChanged;

        public List<SerialPortInfo> SerialPorts { get; private set; } = new List<SerialPortInfo>();

        public void ScanAll()
        {
            lock (_portScanner)
            {
                try
                {
                    // The list is cleared first, so it is rebuilt rather than merged. If the query
                    // fails partway, entries added before the failure stay and the fallback
                    // entries follow them.
                    SerialPorts.Clear();
                    // The LIKE pattern matches any device name containing "(COM", such as "USB
                    // Serial Device (COM3)".
                    foreach (var port in ScanQuery(new SelectQuery("SELECT * FROM Win32_PNPEntity WHERE Name Like '%(COM%'")))
                    {
                        // ConfigManagerCode turns the numeric WMI code into its
                        // ConfigManagerErrorCode member name, or null when no member matches.
                        var info = new SerialPortInfo
                        {
                            DeviceId = port["DeviceID"] as string,
                            Name = port["Name"] as string,
                            Manufacturer = port["Manufacturer"] as string,
                            Description = port["Description"] as string,
                            Status = port["Status"] as string,
                            ConfigManagerCode = Enum.GetName(typeof(ConfigManagerErrorCode), port["ConfigManagerErrorCode"])
                        };
                        foreach (PropertyData property in port.Properties)
                        {
                            // Every WMI property is also kept as a name/value pair, including the
                            // ones already mapped to fields above.
                            info.Other.Add((property.Name, port[property.Name]));
                        }
                        Trace.TraceInformation(port.ToString());
                        SerialPorts.Add(info);
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceError("Failed to run SELECT * FROM Win32_PNPEntity WHERE Name Like '%(COM%': " + e.Message, e.StackTrace);
                    foreach (var portName in SerialPort.GetPortNames())
                    {
                        Trace.TraceInformation(portName);
                        // Fallback entries carry only a synthesized name such as
                        // "SerialPort(COM3)" and Status "OK". DeviceId, Manufacturer and the other
                        // fields stay null.
                        SerialPorts.Add(new SerialPortInfo {Name = $"SerialPort({portName})", Status = "OK"});
                    }
                }
                   
            }
        }

        public void AddOrUpdateSerialPort(SerialPortInfo portInfo)
        {
            // Ports are matched by PortNumber, so at most one entry per number survives an update.
            // The newest entry goes to the end of the list.
            var serialPort = SerialPorts.FirstOrDefault(p => p.PortNumber == portInfo.PortNumber);
            if (serialPort != null)
            {
                SerialPorts.Remove(serialPort);
            }
            SerialPorts.Add(portInfo);
        }

        public SerialPortInfo ScanByPortNumber(ushort portNumber)
        {
            lock (_portScanner)
            {
                // For portNumber 3 the pattern is '%(COM3)', which requires the name to end in
                // "(COM3)" and so does not match "(COM13)".
                var query = $"SELECT * FROM Win32_PNPEntity WHERE Name Like '%(COM{portNumber})'";
                SerialPortInfo serialPortInfo = null;
                try
                {
                    serialPortInfo = (from ManagementBaseObject device in ScanQuery(new SelectQuery(query))
                                      let info = new SerialPortInfo
                                      {
                                          DeviceId = device["DeviceID"] as string,
                                          Name = device["Name"] as string,
                                          Manufacturer = device["Manufacturer"] as string,
                                          Description = device["Description"] as string,
                                          Status = device["Status"] as string,
                                          ConfigManagerCode = Enum.GetName(typeof(ConfigManagerErrorCode), device["ConfigManagerErrorCode"])
                                      }
                                      select info).FirstOrDefault(p => p.PortNumber == portNumber);
                }
                catch (Exception e)
                {
                    Trace.TraceError("Failed to run " + query + ": " + e.Message, e.StackTrace);
                    foreach (var portName in SerialPort.GetPortNames())
                    {
                        if (portName.Equals($"COM{portNumber}", StringComparison.InvariantCultureIgnoreCase))
                        {
                            serialPortInfo = new SerialPortInfo
                            {
                                Name = $"SerialPort({portName})",
                                Status = "OK"
                            };
                            break;
                        }
                    }
                }
                if (serialPortInfo != null)
                {
                    AddOrUpdateSerialPort(serialPortInfo);
                }

                // The result comes from the cache, not the scan. If the port was not found, any
                // earlier cached entry with that number is still returned, otherwise null.
                return SerialPorts.FirstOrDefault(p => p.PortNumber == portNumber);
            }
        }

        private static IEnumerable<ManagementBaseObject> ScanQuery(SelectQuery selectQuery)
        {
            try
            {
                // A default ManagementScope targets the local machine. The query is logged and
                // rethrown so callers can apply their own fallback.
                var objectSearcher = new ManagementObjectSearcher(new ManagementScope(), selectQuery);
                var devices = objectSearcher.Get();

                return devices.Cast<ManagementBaseObject>();
            }
            catch (ManagementException e)
            {
                Trace.TraceError($"Failed to run {selectQuery}: " + e.Message, e.StackTrace);

                throw;
            }
            catch (Exception exception)
            {
                Trace.TraceError($"Error: {exception}");

                throw;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the managed disposal path clears the list. The finalizer passes false and
                // releases nothing.
                SerialPorts = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~PortScanner()
        {
            Dispose(false);
        }
    }
}
