/*
 * Loads the legal texts and checks the language list and the Wi-Fi texts chosen by country and
 * language.
 */
using System.Linq;
using AN.InstrumentManager.Common.LegalText;
using Xunit;

namespace AN.InstrumentManager.Common.Tests
{
    public class LegalTextsTests
    {
        [Fact]
        public void LegalTexts_GiveTheWifiTextsInTheChosenLanguage()
        {
            var texts = LegalTexts.DeSerialize();

            Assert.Equal(new[] { "English", "Deutsch" }, texts.GetLanguages("Generic").ToArray());
            // Without a language argument the Generic country yields its English text.
            Assert.Equal("English", texts.TextFromCountry("Generic").Language);
            Assert.StartsWith("Die erlaubten", texts.TextFromCountry("Generic", "Deutsch").WarningWifi);
            Assert.StartsWith("Bitte", texts.TextFromCountry("Generic", "Deutsch").PleaseSelectCountry);
            // A country without texts of its own gets the generic default.
            Assert.Equal("English", texts.TextFromCountry("Narnia", "Deutsch").Language);
        }
    }
}
