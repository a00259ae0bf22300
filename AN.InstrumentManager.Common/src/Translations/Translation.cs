/*
 * Holds a key-to-text dictionary read from JSON under the property IM. It raises PropertyChanged
 * whenever the dictionary is replaced, so bound views refresh, and the constructor starts it
 * empty.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace AN.InstrumentManager.Common.Translations
{
    public class Translation : INotifyPropertyChanged
    {
        public Translation()
        {
            Reset();
        }

        private Dictionary<string, string> translations;
        [JsonProperty("IM")]
        public Dictionary<string, string> Translations
        {
            get { return translations; }
            // Raises the event on every assignment, even when the same dictionary is set again;
            // edits inside the dictionary raise nothing.
            set { translations = value; RaisePropertyChanged("Translations"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        internal void Reset()
        {
            Translations = new Dictionary<string, string>();
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public static Translation FromJson(string json)
        {
            // DateParseHandling.None in Settings keeps date-like JSON values as plain strings in
            // the dictionary.
            return JsonConvert.DeserializeObject<Translation>(json, Converter.Settings);
        }
    }

    internal static class Converter
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None,
            Converters =
            {
                new IsoDateTimeConverter {DateTimeStyles = DateTimeStyles.AssumeUniversal}
            }
        };
    }
}
