using System;
using System.Runtime.InteropServices;
using AN.InstrumentManager.UI.Helpers;

namespace AN.InstrumentManager.UI.Drivers
{
	/// <summary>
	/// Provides registration helpers for USB device notifications used by the prototype.
	/// </summary>
	internal static class UsbNotification
	{
		public const int DbtDevicearrival = 0x8000;
		public const int DbtDeviceremovecomplete = 0x8004;
		public const int WmDevicechange = 0x0219;
		public const int DbtDevTypePort = 0x0003;
		private const int DbtDevTypeDeviceinterface = 0x0005;
		/// <summary>
		/// Each pass of the registration loop overwrites this, so it holds the handle from the
		/// registration for the last class GUID.
		/// </summary>
		private static IntPtr _notificationHandle;

		/// <summary>
		/// Class GUIDs for USB device interface notifications.
		/// </summary>
		private static readonly Guid[] GuidInterfaceList = new[]
		{
			// 219D0508-57A8-4FF5-97A1-BD86587C6C7E
			new Guid(0x219D0508, 0x57A8, 0x4FF5, 0x97, 0xA1, 0xBD, 0x86, 0x58, 0x7C, 0x6C, 0x7E),
			// 86E0D1E0-8089-11D0-9CE4-08003E301F73 (Interface class GUID)
			new Guid(0x86E0D1E0, 0x8089, 0x11D0, 0x9C, 0xE4, 0x08, 0x00, 0x3E, 0x30, 0x1F, 0x73)
		};

		/// <summary>
		/// Structure required by RegisterDeviceNotification for device change notifications.
		/// </summary>
		private struct DevBroadcastDeviceinterface
		{
			internal int Size;
			internal int DeviceType;
			internal int Reserved;
			internal Guid ClassGuid;
			/// <summary>
			/// Stands in for the variable-length name field; the filter passes no name, so a single
			/// zeroed short is enough.
			/// </summary>
			internal short Name;
		}

		[DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr notificationFilter, int flags);

		[DllImport("user32.dll")]
		private static extern bool UnregisterDeviceNotification(IntPtr handle);

		/// <summary>
		/// Registers the specified window to receive USB device notifications.
		/// </summary>
		/// <param name="windowHandle">The handle of the window that will receive device events.</param>
		public static void RegisterUsbDeviceNotification(IntPtr windowHandle)
		{
			LogHelper.LogInfo("[usbNotification] <RegisterUsbDeviceNotification>", "start");

			// One filter is registered per class GUID, since each filter names a single class.
			foreach (Guid guid in GuidInterfaceList)
			{
				var dbi = new DevBroadcastDeviceinterface
				{
					DeviceType = DbtDevTypeDeviceinterface,
					Reserved = 0,
					ClassGuid = guid,
					Name = 0
				};
				// Size is taken from the marshalled layout before copying, because
				// RegisterDeviceNotification reads it from the buffer.
				dbi.Size = Marshal.SizeOf(dbi);
				IntPtr buffer = Marshal.AllocHGlobal(dbi.Size);
				Marshal.StructureToPtr(dbi, buffer, true);

				// Flags 0 names windowHandle as a window, so notices arrive there as
				// WM_DEVICECHANGE messages.
				_notificationHandle = RegisterDeviceNotification(windowHandle, buffer, 0);
			}

			LogHelper.LogInfo("[usbNotification] <RegisterUsbDeviceNotification>", "finish");
		}

		/// <summary>
		/// Unregisters USB device notifications.
		/// </summary>
		public static void UnregisterUsbDeviceNotification()
		{
			LogHelper.LogInfo("[usbNotification] <UnregisterUsbDeviceNotification>", "start");

			UnregisterDeviceNotification(_notificationHandle);

			LogHelper.LogInfo("[usbNotification] <UnregisterUsbDeviceNotification>", "finish");
		}
	}
}
