/*
 * Loads legal texts for Wi-Fi setup from the XML stream that ResourceHelper supplies and picks one
 * text for display. LegalTexts holds countries, each country holds texts per language, and the
 * indexers look them up by name. The extension methods fall back to the country named Generic when
 * a country or language is missing. That country must therefore exist in the XML, or the fallbacks
 * throw NullReferenceException.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using AN.InstrumentManager.Common.Helpers;

namespace AN.InstrumentManager.Common.LegalText
{
    [XmlRoot("WifiSetupLegalTexts", IsNullable = false)]
    public class LegalTexts
    {
        [XmlElement("Country")]
        public List<LegalTextCountry> Countries { get; set; }

        [XmlIgnore]
        public LegalTextCountry this[string countryName]
        {
            // Returns null when no country matches, and the match is case-sensitive;
            // SingleOrDefault throws InvalidOperationException if two countries share the name.
            get { return Countries.SingleOrDefault(ltc => ltc.Name == countryName); }
        }

        public static LegalTexts DeSerialize()
        {
            var stream = ResourceHelper.LegalTexts;
            var serializer = new XmlSerializer(typeof(LegalTexts));

            return (LegalTexts)serializer.Deserialize(stream);
        }
    }

    [XmlRoot("Country")]
    public class LegalTextCountry
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlElement("LegalText")]
        public List<LegalText> LegalTexts { get; set; }

        [XmlIgnore]
        public LegalText this[string language]
        {
            get { return LegalTexts.SingleOrDefault(lt => lt.Language == language); }
        }

        [XmlIgnore]
        public LegalText Default
        {
            // Null when no text is marked Default, and throws if more than one is.
            get { return LegalTexts.SingleOrDefault(lt => lt.IsDefault); }
        }
    }

    public class LegalText
    {
        public LegalText()
        {
            IsDefault = false;
        }

        [XmlAttribute("Default", DataType = "boolean")]
        public bool IsDefault { get; set; }

        [XmlAttribute("Language")]
        public string Language { get; set; }

        [XmlElement]
        public string PleaseSelectCountry { get; set; }

        [XmlElement]
        public string WarningWifi { get; set; }
    }

    public static class LegalTextsExtensionMethods
    {
        public const string noCountryOption = "Generic";

        /// <summary>
        /// An unknown country gets Generic's first text. A country's lone non-default text is
        /// returned as is; otherwise its default is used, and failing that, Generic's default. For
        /// example, a country with English and German texts, neither default, yields Generic's
        /// default.
        /// </summary>
        public static LegalText TextFromCountry(this LegalTexts texts, string countryName = noCountryOption)
        {
            var country = texts[countryName];
            if (country == null)
                return texts[noCountryOption].LegalTexts.First();

            // if country contains a "single" text, that isn't default, just return it
            if (country.LegalTexts.Count == 1 && !country.LegalTexts.First().IsDefault)
                return country.LegalTexts.Single();

            // if it contains a default text, return the default text
            if (country.LegalTexts.Any(lt => lt.IsDefault))
                return country.LegalTexts.Single(lt => lt.IsDefault);

            // return Generic default
            return texts[noCountryOption].Default;
        }

        /// <summary>
        /// Tries the country's text in the language, then Generic's text in that language, then the
        /// country default, then the country's first text. An unknown country gets Generic's
        /// default, which is null if none is marked.
        /// </summary>
        public static LegalText TextFromCountry(this LegalTexts texts, string countryName, string language)
        {
            var country = texts[countryName];
            if (country != null)
            {
                if (country[language] != null)
                    return country[language];
                if (texts[noCountryOption][language] != null)
                    return texts[noCountryOption][language];
                if (country.Default != null)
                    return country.Default;
                return country.LegalTexts.First();
            }
            // return Generic default
            return texts[noCountryOption].Default;
        }

        /// <summary>
        /// Lists the country's languages, then Generic's, without duplicates; Generic or an unknown
        /// country gives only Generic's languages.
        /// </summary>
        public static IEnumerable<string> GetLanguages(this LegalTexts texts, string countryName = noCountryOption)
        {
            var languages = new List<string>();
            if (texts[countryName] != null && countryName != noCountryOption)
            {
                languages.AddRange(texts[countryName].LegalTexts.Select(lt => lt.Language));
            }
            languages.AddRange(texts[noCountryOption].LegalTexts.Select(lt => lt.Language));
            return languages.Distinct();
        }
    }
}
