/*
 * Keeps user-given instrument names in the InstrumentNames setting as JSON: a map from the
 * instrument type's name string to a map from serial number or id to name. Every call deserializes
 * the whole setting again. ClearInstrumentName and SaveInstrumentName write the full map back and
 * save the settings, so their changes persist at once.
 */
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.UI.Properties;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace AN.InstrumentManager.UI.Helpers
{
    internal static class InstrumentNameHelper
    {
        internal static string GetInstrumentName(string serialNumber, InstrumentType instrumentType)
        {
            // An empty setting means no names have been stored yet.
            if(string.IsNullOrEmpty(Settings.Default.InstrumentNames))
                return null;
            var storedNames = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(Settings.Default.InstrumentNames);
            // Returns a name only when both the type key and the serial key exist, and keys must
            // match exactly as stored.
            if (storedNames.TryGetValue(InstrumentTypeHelper.GetNameString(instrumentType), out Dictionary<string, string> instrumentNames) && instrumentNames.TryGetValue(serialNumber, out string instrumentName))
                return instrumentName;
            return null;
        }

        internal static string ClearInstrumentName(string serialNumber, InstrumentType instrumentType)
        {
            if (string.IsNullOrEmpty(Settings.Default.InstrumentNames))
                return null;
            var storedNames = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(Settings.Default.InstrumentNames);
            // The settings are rewritten only when the type has an entry, and removing a serial
            // that is absent still saves.
            if (storedNames.TryGetValue(InstrumentTypeHelper.GetNameString(instrumentType), out Dictionary<string, string> instrumentNames)) 
            {
                instrumentNames.Remove(serialNumber);
                Settings.Default.InstrumentNames = JsonConvert.SerializeObject(storedNames, Formatting.Indented);
                Settings.Default.Save();
            }
            // The result is null in every case.
            return null;
        }

        internal static bool SaveInstrumentName(string serialNumberOrId, InstrumentType instrumentType, string name)
        {
            try
            {
                var storedNames = string.IsNullOrEmpty(Settings.Default.InstrumentNames) ? new Dictionary<string, Dictionary<string, string>>() : JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(Settings.Default.InstrumentNames);
                // Creates the type's map on first use and overwrites any existing name for the
                // key. Any exception, such as unparsable JSON, makes the method return false.
                if (!storedNames.ContainsKey(InstrumentTypeHelper.GetNameString(instrumentType)))
                {
                    storedNames.Add(InstrumentTypeHelper.GetNameString(instrumentType), new Dictionary<string, string>());
                }
                storedNames[InstrumentTypeHelper.GetNameString(instrumentType)][serialNumberOrId] = name;
                Settings.Default.InstrumentNames = JsonConvert.SerializeObject(storedNames, Formatting.Indented);
                Settings.Default.Save();
                return true;
            }
            catch
            {

            }
            return false;
        }
    }
}
