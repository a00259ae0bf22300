using Microsoft.Win32;
using System;

namespace AN.InstrumentManager.UI.Helpers
{
    /// <summary>
    /// Determines the currently installed .NET Framework on the machine.
    /// </summary>
    public static class DotNetVersionHelper
    {
        /// <summary>
        /// The value is read from the 32-bit registry view, so a 64-bit process sees the same key
        /// as a 32-bit one.
        /// </summary>
        private const string subkey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\";
        private const int dotnet472Version = 461808;

        /// <summary>
        /// Checks the registry for .NET v4.7.2 version, if it can't be found the version is too low or .NET is not installed.
        /// </summary>
        /// <returns>True if .NET 4.7.2 or higher is present</returns>
        public static bool DotNet472OrHigher()
        {
            try
            {
                using (var ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(subkey))
                {
                    // A missing key or a missing or non-int Release value throws here, and the
                    // catch below turns that into false.
                    return (int)ndpKey.GetValue("Release") >= dotnet472Version;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
