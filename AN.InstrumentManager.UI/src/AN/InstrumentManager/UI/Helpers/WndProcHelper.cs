/*
 * Window-procedure hook that reacts to Windows device-change messages for serial ports, reading
 * the port name from the broadcast structure in lParam. On arrival it offers the port to each
 * instrument-engine driver without a connected instrument, stopping once one connects. On removal
 * it notifies the connected driver using that port. It never sets handled and always returns zero,
 * so other handlers still see every message.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using AN.InstrumentManager.UI.InstrumentEngine;
using GalaSoft.MvvmLight.Ioc;

namespace AN.InstrumentManager.UI.Helpers
{
    public static class WndProcHelper
    {
        // Device Notifications messages/constants
        const int WmDevicechange = 0x219;
        const int DbtDevicearrival = 0x8000;
        const int DbtDeviceremovecomplete = 0x08004;
        const int DbtDevtypPort = 0x0003;

        public static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            string portIdentifier = null;

            if (msg == WmDevicechange)
            {
                switch ((int)wParam)
                {
                    case DbtDevicearrival:
                        // The device type is read 4 bytes into the broadcast header, and for a
                        // port broadcast the name starts at byte 12. For other device types
                        // portIdentifier stays null, and the drivers still receive that null.
                        if (Marshal.ReadInt32(lParam, 4) == DbtDevtypPort)
                        {
                            portIdentifier = Marshal.PtrToStringAuto((IntPtr)(lParam.ToInt64() + 12));
                        }
                        var drivers =
                            SimpleIoc.Default.GetInstance<IInstrumentEngine>()
                                .GetDrivers().Where(i => i.ActiveInstrument == null || !i.ActiveInstrument.IsConnected).ToList();
                        if (!drivers.Any())
                            break;

                        // Drivers are tried in engine order and the loop ends once one reports a
                        // connected instrument, so at most one driver takes the new device.
                        foreach (var driver in drivers)
                        {
                            driver.Usb_DeviceAdded(portIdentifier);
                            if (driver.ActiveInstrument != null && driver.ActiveInstrument.IsConnected)
                                break;
                        }                        

                        break;

                    case DbtDeviceremovecomplete:
                        if (Marshal.ReadInt32(lParam, 4) == DbtDevtypPort)
                        {
                            portIdentifier = Marshal.PtrToStringAuto((IntPtr)(lParam.ToInt64() + 12));
                        }

                        // Only the first connected driver whose non-blank PortIdentifier equals
                        // the removed port is notified. With a null port name no driver matches
                        // and nothing happens.
                        SimpleIoc.Default.GetInstance<IInstrumentEngine>().GetDrivers().FirstOrDefault(
                            i => i.ActiveInstrument != null && i.ActiveInstrument.IsConnected && !string.IsNullOrWhiteSpace(i.PortIdentifier) &&
                                 i.PortIdentifier.Equals(portIdentifier))?.Usb_DeviceRemoved();
                        break;
                }
            }

            return IntPtr.Zero;
        }
    }
}
