/*
 * Registers a window to receive Windows device-change broadcasts, once for each interface class
 * GUID in the list. For each GUID it builds a device-interface filter, copies it into unmanaged
 * memory and passes it to RegisterDeviceNotification. The window then gets WM_DEVICECHANGE
 * messages whose event codes match the constants declared here. _notificationHandle keeps the
 * handle from the most recent registration, and that handle is the one
 * UnregisterUsbDeviceNotification passes back.
 */
using System;
using System.Runtime.InteropServices;
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.UI.Helpers;

namespace AN.InstrumentManager.UI.InstrumentEngine.Drivers
{
    internal static class UsbNotification
    {
        /// <summary>
        /// These are the wParam values of WM_DEVICECHANGE for device arrival and for completed
        /// removal.
        /// </summary>
        public const int DbtDevicearrival = 0x8000;

        public const int DbtDeviceremovecomplete = 0x8004;

        public const int WmDevicechange = 0x0219;

        /// <summary>
        /// This is the device-type code in a broadcast header that marks a port, such as a COM
        /// port.
        /// </summary>
        public const int DbtDevTypePort = 3;

        private const int DbtDevTypeDeviceinterface = 5;

        /// <summary>
        /// Each loop iteration overwrites this field.
        /// </summary>
        private static IntPtr _notificationHandle;

        /// <summary>
        /// Each GUID gets its own registration call.
        /// </summary>
        private static readonly Guid[] GuidInterfaceList =
        {
            new Guid("219D0508-57A8-4FF5-97A1-BD86587C6C7E"),
            new Guid("86E0D1E0-8089-11D0-9CE4-08003E301F73"), // GUID_CLASS_COMPORT
        };

        /// <summary>
        /// A flags value of 0 tells Windows that the recipient is a window handle.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(
            IntPtr recipient,
            IntPtr notificationFilter,
            int flags
        );

        [DllImport("user32.dll")]
        private static extern bool UnregisterDeviceNotification(
            IntPtr handle
        );

        public static void RegisterUsbDeviceNotification(IntPtr windowHandle)
        {
            foreach (var guid in GuidInterfaceList)
            {
                // DeviceType, the structure layout and ClassGuid describe a device interface filter.
                var devBroadcastDeviceInterface =
                    new DevBroadcastDeviceinterface
                    {
                        DeviceType = DbtDevTypeDeviceinterface,
                        Reserved = 0,
                        ClassGuid = guid,
                        Name = 0,
                    };

                // Size is set after construction because it measures the marshalled layout, and
                // Windows reads it to interpret the filter.
                devBroadcastDeviceInterface.Size = Marshal.SizeOf(devBroadcastDeviceInterface);

                // Allocate memory for the Dev broadcast structure.
                var buffer = Marshal.AllocHGlobal(devBroadcastDeviceInterface.Size);

                // Copy the contents of the structure into the memory block.
                Marshal.StructureToPtr(devBroadcastDeviceInterface, buffer, true);

                // Register the device for notification.
                _notificationHandle = RegisterDeviceNotification(
                    windowHandle,
                    buffer,
                    0
                );
            }
        }

        public static void UnregisterUsbDeviceNotification()
        {
            UnregisterDeviceNotification(_notificationHandle);
        }

        /// <summary>
        /// Field order follows the Win32 device-interface broadcast layout. Name covers only the
        /// first character of the variable-length name, so 0 gives an empty name in the filter.
        /// </summary>
        private struct DevBroadcastDeviceinterface
        {
            internal int Size;
            internal int DeviceType;
            internal int Reserved;
            internal Guid ClassGuid;
            internal short Name;
        }
    }
}
