using AN.InstrumentManager.Common.Exceptions;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;

namespace AN.InstrumentManager.Common.Translations
{
    /// <summary>
    /// Process-wide holder of two translation sets: the embedded default set and the current set,
    /// which is downloaded or read from the local cache. Call InitializeTranslation before any
    /// lookup. Until then DefaultTranslations is null, so a lookup throws NullReferenceException
    /// instead of falling back.
    /// </summary>
    public class TranslationManager
    {
        /// <summary>
        /// Created on the first access to Instance and kept for the life of the process.
        /// </summary>
        private static TranslationManager _instance;
        private string WebApiUri;

        public const string DEFAULT_LOCALE = "en";
        public const string URI_AVAILABLE_LANGUAGES = "Translations/Languages?useLocalLanguage=true";
        /// <summary>
        /// The {0} placeholder takes the locale code. The result is appended to WebApiUri.
        /// </summary>
        public const string URI_UI_TRANSLATIONS = "uitranslations/GetUITranslationFileForLanguage?lang={0}&domain=www.paintcloud.example";
        /// <summary>
        /// Cache file per locale, e.g. "nl" gives "UITranslations.nl.json" in bin/Resources under
        /// the local app-data folder.
        /// </summary>
        public const string TRANSLATION_FILE = "UITranslations.{0}.json";

        public Translation DefaultTranslations { get; internal set; }
        /// <summary>
        /// When no locale is passed, SaveTranslationsToFile and LoadTranslationsFromApi fall back
        /// to this value.
        /// </summary>
        public string CurrentLocale { get; set; }
        public Translation CurrentTranslations { get; internal set; }
        /// <summary>
        /// Cached language list. GetAvailableLanguages downloads only while it is empty.
        /// </summary>
        public List<Language> Languages { get; internal set; }

        public static TranslationManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TranslationManager();
                }
                return _instance;
            }
        }

        private TranslationManager()
        {
            Languages = new List<Language>();
        }

        /// <summary>
        /// Initializes the translation manager with a given language and retrieves default translations
        /// </summary>
        /// <param name="webApiUrl">Translation webapi to retrieve translations from</param>
        /// <param name="lang">Language the translations are needed in</param>
        /// <param name="forceReload">If true download translations otherwise perform lookup</param>
        /// <remarks>This has to be done before any instances are created because they might use translations in their constructors</remarks>
        public void InitializeTranslation(string webApiUrl, string lang = DEFAULT_LOCALE, bool forceReload = false)
        {
            // WebApiUri must be set before loading, because a missing cache file or forceReload
            // triggers a download that builds its URL from it.
            WebApiUri = webApiUrl;
            CurrentLocale = lang;
            LoadTranslationsFromFile(lang, forceReload);
        }

        /// <summary>
        /// Throws TranslationKeyNotFoundException when the key is in neither the current set nor
        /// the default set.
        /// </summary>
        public static string Translate(string key) { return Instance.GetTranslation(key); }

        /// <summary>
        /// Get the translation by key, phrased in the current locale
        /// Falls back to english when key is not found in the current locale
        /// </summary>
        /// <param name="key">Key for the needed translation</param>
        public string GetTranslation(string key)
        {
            try
            {
                // The current set wins. When it lacks the key, the default set is tried. A miss
                // there raises KeyNotFoundException, which is rethrown below with the key in the
                // message.
                return KeyExists(key) ? CurrentTranslations.Translations[key] : DefaultTranslations.Translations[key];
            }
            catch (KeyNotFoundException)
            {
                throw new TranslationKeyNotFoundException(key);
            }
        }

        /// <summary>
        /// One entry per file in the resource folder, cut from the first dot up to the last dot.
        /// For example, "UITranslations.nl.json" gives ".nl", with the leading dot included. Throws
        /// DirectoryNotFoundException if the folder does not exist.
        /// </summary>
        public List<string> GetLocalTranslationFileCodes()
        {
            var appDataPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JaltaVan", "Instrument Manager"), "bin/Resources");
            var cultureCodes = new List<string>();
            foreach (var file in Directory.EnumerateFiles(appDataPath))
            {
                var fileName = Path.GetFileName(file);
                var start = fileName.IndexOf('.');
                var end = fileName.LastIndexOf('.');
                cultureCodes.Add(fileName.Substring(start, (end - start)));
            }
            return cultureCodes;
        }

        /// <summary>
        /// Checks if the given key exists in the current translations
        /// </summary>
        /// <param name="key"></param>
        /// <returns>True if the key exists, otherwise false</returns>
        public bool KeyExists(string key)
        {
            // Before anything is loaded, this reports "not found", which sends every lookup to the
            // default set.
            if (CurrentTranslations == null)
            {
                return false;
            }
            return CurrentTranslations.Translations.ContainsKey(key);
        }

        /// <summary>
        /// Loads the currently set translated message set
        /// </summary>
        private void LoadTranslationsFromFile(string locale = DEFAULT_LOCALE, bool forceReload = false)
        {
            // Same folder that SaveTranslationsToFile writes to.
            var appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JaltaVan", "Instrument Manager");
            var path = Path.Combine(appDataPath, "bin/Resources", string.Format(TRANSLATION_FILE, locale));
            var defaultPath = Path.Combine(appDataPath, "bin/Resources", string.Format(TRANSLATION_FILE, DEFAULT_LOCALE));
            // Always load the default translations to ensure translations are always complete
            var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("AN.InstrumentManager.Common.Resources.UITranslations.default.json"));
            var defaultJson = reader.ReadToEnd();
            DefaultTranslations = Translation.FromJson(defaultJson);

            // A missing cache file forces a download, so the first start in a locale needs the web
            // service.
            forceReload = forceReload || !File.Exists(path);
            // if the translations are not available or reloading is forced download them
            if (forceReload)
            {
                try
                {
                    // On success this also writes the cache file, so the next start reads the
                    // translations locally.
                    LoadTranslationsFromApi(locale);
                }
                catch (Exception)
                {
                    // When downloading does not work use the cached translations, else the english ones
                    CurrentTranslations = File.Exists(path) ? null : DefaultTranslations;
                }

                // A downloaded set, or the default set when there is no cache file, ends here.
                // Otherwise the cached file is read below.
                if (CurrentTranslations?.Translations != null    // Verify not null
                    && CurrentTranslations.Translations.Count > 0  // and not empty
                    )
                {
                    return;
                }
            }
            // When translations are available read locally
           ReadFileAndConvertTranslations(path);
        }

        private void ReadFileAndConvertTranslations(string path)
        {
            var result = File.ReadAllText(path);
            CurrentTranslations = Translation.FromJson(result);
        }


        /// <summary>
        /// Save the given (or current) translations to their json file
        /// </summary>
        /// <param name="locale">Locale to save</param>
        private void SaveTranslationsToFile(string locale = null)
        {
            // A null locale means the current locale, or "en" when none is set.
            if (locale == null)
            {
                locale = CurrentLocale ?? DEFAULT_LOCALE;
            }
            var path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JaltaVan", "Instrument Manager"), "bin/Resources", string.Format(TRANSLATION_FILE, locale));
            // Writes CurrentTranslations whole. This serialized form is what
            // ReadFileAndConvertTranslations later passes to Translation.FromJson.
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(CurrentTranslations);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, json);
        }

        /// <summary>
        /// Get the availble locales from the web api
        /// </summary>
        /// <returns>List with available languages</returns>
        public List<Language> GetAvailableLanguages()
        {
            // Once filled, the list is returned from memory. A new list is fetched only while it
            // is empty.
            if (Languages != null && Languages.Count > 0)
            {
                return Languages;
            }
            string result = string.Empty;
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(WebApiUri + URI_AVAILABLE_LANGUAGES);
            // Accept compressed responses and let the framework decompress them.
            httpWebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            using (var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            {
                using (Stream stream = httpResponse.GetResponseStream())
                {
                    using (var streamReader = new StreamReader(stream))
                    {
                        result = streamReader.ReadToEnd();
                    }
                }
            }
            // The body must be a JSON array of languages. A malformed body throws here, and the
            // cached list stays as it was.
            Languages = Newtonsoft.Json.JsonConvert.DeserializeObject<Language[]>(result).ToList();
            return Languages;
        }

        /// <summary>
        /// Loads the currently set translated message set
        /// </summary>
        public void LoadTranslationsFromApi(string locale = null)
        {
            if (locale == null)
            {
                locale = CurrentLocale ?? DEFAULT_LOCALE;
            }
            string result = string.Empty;

            // The base URI and path template are joined first, then the locale fills {0}.
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(string.Format(WebApiUri + URI_UI_TRANSLATIONS, locale));
            httpWebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            using (var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            {
                using (Stream stream = httpResponse.GetResponseStream())
                {
                    using (var streamReader = new StreamReader(stream))
                    {
                        // GetResponse already throws WebException for error status codes, so this
                        // branch only handles other non-OK responses.
                        if (httpResponse.StatusCode == HttpStatusCode.OK)
                        {
                            result = streamReader.ReadToEnd();
                        }
                        else
                        {
                            throw new Exception(Translate(TranslationKeys.HttpTranslationsCallError));
                        }
                    }
                }
            }

            // The response holds named sections. Only the "IM" section is used here.
            var all = Newtonsoft.Json.JsonConvert.DeserializeObject<IDictionary<string, Object>>(result);
            if (all.ContainsKey("IM"))
            {
                var translation = ConvertJObjectToTranslations(all["IM"] as JObject);
                // Only a non-empty set replaces the current one and is cached. Anything else ends
                // in the throw below, which LoadTranslationsFromFile turns into the default set.
                if (translation != null && translation.Translations.Count > 0)
                {
                    CurrentTranslations = translation;
                    SaveTranslationsToFile(locale);
                    return;
                }
            }

            throw new Exception(Translate(TranslationKeys.TranslationKeyNotFound));
        }

        /// <summary>
        /// Each JSON property becomes one entry, with its value read as a string.
        /// </summary>
        private Translation ConvertJObjectToTranslations(JObject obj)
        {
            var result = new Translation();
            foreach (var token in obj.Properties())
            {
                result.Translations.Add(token.Name, token.Value.Value<string>());
            }
            return result;
        }
    }
}
