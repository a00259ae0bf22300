/*
 * Declares the P/Invoke entry points of the bykusbcom.dll instrument driver and, in the static
 * constructor, decides whether that driver can be used. The constructor first asks WMI for the
 * FTDIBUS and FTSER2K system drivers. A driver that is found but has an unexpected file path marks
 * detection as failed and the driver as unavailable. Otherwise the constructor loads the DLL from
 * an x64 or x86 folder next to this assembly and reads its version. Available, DetectionFailed and
 * DriverVersion are set only there, once per process, and the wrapper methods test Available
 * before calling the driver.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;

namespace AN.Drivers.LORVENEX.Drivers
{
    public static class NativeMethods
    {
        public const string DriverPrerequisites = "BykComUsbShell (bykusbcom.dll and FTDI drivers)";
        public const string Driver = "bykusbcom.dll";

        /// <summary>
        /// Starts true. It becomes false only when WMI reports a driver with a mismatched path, or
        /// when the DLL can't be found at the version query.
        /// </summary>
        public static readonly bool Available;
        /// <summary>
        /// Set when the WMI check throws, or when a later load step throws anything other than
        /// DllNotFoundException. By itself it does not make the driver unavailable.
        /// </summary>
        public static readonly bool DetectionFailed;
        /// <summary>
        /// Stays 0.0 unless the load or the version query succeeds. A version reported by the DLL
        /// overrides the file version read after LoadLibrary.
        /// </summary>
        public static readonly Version DriverVersion;

        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPStr)] string lpFileName);

        [DllImport("kernel32")]
        private static extern uint GetLastError();

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern void SetLastError(uint dwErrCode);

        #region Driver methods

        [DllImport(Driver)]
        [return: MarshalAs(UnmanagedType.I4)]
        public static extern uint BYKCom_VersionDLL(StringBuilder pRes, int dwMaxRes);

        [DllImport(Driver)]
        [return: MarshalAs(UnmanagedType.I4)]
        public static extern uint BYKCom_Settings(string settings);

        [DllImport(Driver)]
        [return: MarshalAs(UnmanagedType.I4)]
        public static extern uint BYKCom_ListDevices(StringBuilder pRes, int dwMaxRes,
            ref int pdwBytesWritten);

        /// <summary>
        /// On success the driver writes the new handle through the ref parameter; the wrapper keeps
        /// that handle for Close and for commands.
        /// </summary>
        [DllImport(Driver)]
        [return: MarshalAs(UnmanagedType.I4)]
        public static extern uint BYKCom_Open(int serialNr, ref int handle);

        [DllImport(Driver)]
        [return: MarshalAs(UnmanagedType.I4)]
        public static extern uint BYKCom_Close(int handle);

        /// <summary>
        /// The command bytes are passed as a pointer into a pinned array. The reply text goes into
        /// pRes up to dwMaxRes characters, and its length comes back through pdwBytesWritten.
        /// </summary>
        [DllImport(Driver)]
        [return: MarshalAs(UnmanagedType.I4)]
        public static extern unsafe uint BYKCom_FmtCommand(int instrumentHandle, byte* pCmd, int dwCmdLen,
            StringBuilder pRes, int dwMaxRes, ref int pdwBytesWritten);

        [DllImport(Driver)]
        [return: MarshalAs(UnmanagedType.I4)]
        public static extern unsafe uint sicUSBRawCommand(int instrumentHandle, byte* pCmd, int dwCmdLen,
            byte* pRes, int dwMaxRes, ref int pdwBytesWritten);

        #endregion

        static NativeMethods()
        {
            Available = true;
            DetectionFailed = false;
            DriverVersion = new Version();

            //Try to discover if drivers have been installed...
            bool? ftdiBusCheck = null, ser2kCheck = null;
            try
            {
                // Get the driver paths from the installed system drivers
                using (var searcher = new ManagementObjectSearcher(
                    new SelectQuery("SELECT * FROM Win32_SystemDriver WHERE Name = 'FTDIBUS'")))
                using (var objects = searcher.Get())
                    foreach (var obj in objects)
                        if (obj != null)
                        {
                            var path = obj["PathName"] as string;
                            if (!string.IsNullOrEmpty(path))
                            {
                                // A later entry can turn an earlier false into true; the loop
                                // stops at the first matching path.
                                ftdiBusCheck = path.EndsWith("ftdibus.sys", StringComparison.OrdinalIgnoreCase);
                                if (ftdiBusCheck.Value) break;
                            }
                        }
                using (var searcher = new ManagementObjectSearcher(
                    new SelectQuery("SELECT * FROM Win32_SystemDriver WHERE Name = 'FTSER2K'")))
                using (var objects = searcher.Get())
                    foreach (var obj in objects)
                        if (obj != null)
                        {
                            var path = obj["PathName"] as string;
                            if (!string.IsNullOrEmpty(path))
                            {
                                ser2kCheck = path.EndsWith("ftser2k.sys", StringComparison.OrdinalIgnoreCase);
                                if (ser2kCheck.Value) break;
                            }
                        }

                // Only a definite mismatch (false) throws; a missing entry (null) is accepted. The
                // throw lands in the catch below, so both failure kinds share its logging.
                if ((ftdiBusCheck.HasValue && !ftdiBusCheck.Value) || (ser2kCheck.HasValue && !ser2kCheck.Value))
                    throw new Exception("Searched for, but couldn't find the " +
                                        (ftdiBusCheck.HasValue && !ftdiBusCheck.Value ? "FTDIBUS" : "FTSER2K") +
                                        " driver (used by BYK device detection).");
            }
            catch (Exception ex)
            {
                Trace.TraceError("Failed detection of FTDI and SER2K drivers: " + ex.Message);
                DetectionFailed = true;

                // Re-testing the flags separates a path mismatch (stop, driver unavailable) from a
                // WMI query failure (keep going to the load with DetectionFailed set).
                if ((ftdiBusCheck.HasValue && !ftdiBusCheck.Value) || (ser2kCheck.HasValue && !ser2kCheck.Value))
                {
                    Available = false;
                    return;
                }
            }

            //Load the driver
            try
            {
                var assemblyDir = Path.GetDirectoryName(new Uri(typeof(NativeMethods).Assembly.EscapedCodeBase)
                    .LocalPath);
                Trace.TraceInformation("|BYK|NativeMethods| Start loading routine " + Driver + " ");
                if (assemblyDir == null) assemblyDir = string.Empty;
                // Example: a 64-bit process with the assembly in C:\app gives
                // C:\app\x64\bykusbcom.dll.
                var path = Path.Combine(assemblyDir, Environment.Is64BitProcess ? "x64" : "x86", Driver);
                Trace.TraceInformation("|BYK|NativeMethods| Communication dll path: " + path);
                Trace.TraceInformation("|BYK|NativeMethods| Environment.CurrentDirectory: " +
                                       Environment.CurrentDirectory);

                var exists = File.Exists(path);
                Trace.TraceInformation($"|BYK|NativeMethods| Path exists: {exists}");
                if (exists)
                {
                    Trace.TraceInformation("|BYK|NativeMethods| 1. Start loading library.");
                    //try to load the library
                    var hmd = LoadLibrary(path);
                    Trace.TraceInformation("|BYK|NativeMethods| 2. Start loading library completed.");
                    if (hmd != IntPtr.Zero)
                    {
                        Available = true;
                        // new Version throws when FileVersion is null or not dotted numbers. That
                        // lands in the general catch: DetectionFailed becomes true and Available
                        // stays true.
                        DriverVersion = new Version(FileVersionInfo.GetVersionInfo(path).FileVersion);
                        Trace.TraceInformation(
                            $"|BYK|NativeMethods| 3. Load completed for driver version: {DriverVersion}.");
                    }
                    else
                    {
                        Trace.TraceError("|BYK|NativeMethods| Error loading " + path + ", Error " +
                                         GetLastError());
                        // Resets the thread's last-error value after it has been logged.
                        SetLastError(0);
                    }
                }
                else
                {
                    Trace.TraceError("|BYK|NativeMethods| Path " + path + " was not found.");
                }

                //load the DLL's version number
                var sb = new StringBuilder(255);
                // Runs even when the file was missing or LoadLibrary failed, so the normal DLL
                // search gets a chance. If that search fails too, DllNotFoundException below marks
                // the driver unavailable. A result of 0 means the version string was filled.
                if (BYKCom_VersionDLL(sb, sb.Capacity) == 0)
                    DriverVersion = new Version(sb.ToString());

                Trace.TraceInformation($"|BYK|NativeMethods| 3. Loaded library version {DriverVersion}.");
            }
            catch (DllNotFoundException ex)
            {
                Trace.TraceError(
                    $"|BYK|NativeMethods| DllNotFoundException : {ex.Message} LastError: {GetLastError()}");
                // Apart from a WMI path mismatch, this is the only place that makes the driver
                // unavailable.
                Available = false;
            }
            catch (Exception ex)
            {
                Trace.TraceError("|BYK|NativeMethods| Exception : " + ex.Message);
                DetectionFailed = true;
            }
        }
    }
}
