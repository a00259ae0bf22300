/*
 * Tests TranslationManager against a local TranslationsApiServer offering English and Dutch, with
 * Dutch sets for IM and WEB. xUnit builds a new instance per test, so each test gets its own
 * server and cache folder. The singleton manager keeps whatever the previous test loaded, so every
 * test calls InitializeTranslation first. The tests cover choosing the IM set, writing the cache
 * file, falling back to cache or embedded defaults when the server is unreachable, and listing
 * languages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using AN.InstrumentManager.Common.Exceptions;
using AN.InstrumentManager.Common.Translations;
using TranslationsApi;
using Xunit;

namespace AN.InstrumentManager.Common.Tests
{
    /// <summary>
    /// TranslationManager is one per process, so these run in one class (in order). The cache
    /// folder is redirected to a temporary one through XDG_DATA_HOME (Mono's local app data).
    /// </summary>
    public class TranslationTests : IDisposable
    {
        private readonly string _dataHome = Path.Combine(Path.GetTempPath(), "im-translations-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the value from
        /// before the test changes it, for Dispose to restore.
        /// </summary>
        private readonly string _oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly TranslationsApiServer _api;

        public TranslationTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
            _api = new TranslationsApiServer(
                new Dictionary<string, string> { { "en", "English" }, { "nl", "Nederlands" } },
                new Dictionary<string, Dictionary<string, Dictionary<string, string>>>
                {
                    ["nl"] = new Dictionary<string, Dictionary<string, string>>
                    {
                        ["IM"] = new Dictionary<string, string> { ["Menu_File_Exit"] = "Afsluiten", ["Instrument_IsBusy"] = "Instrument is bezig" },
                        ["WEB"] = new Dictionary<string, string> { ["Menu_File_Exit"] = "Sluiten" }
                    }
                });
        }

        public void Dispose()
        {
            _api.Dispose();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _oldDataHome);
            if (Directory.Exists(_dataHome))
                Directory.Delete(_dataHome, true);
        }

        /// <summary>
        /// Path where the manager is expected to cache the set for a locale.
        /// </summary>
        private static string CacheFile(string locale) =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JaltaVan", "Instrument Manager", "bin/Resources", $"UITranslations.{locale}.json");

        /// <summary>
        /// Binding port 0 lets the OS pick a free port; stopping the listener leaves nothing there,
        /// so requests to the URL cannot connect.
        /// </summary>
        private static string DeadUrl()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return $"http://127.0.0.1:{port}/";
        }

        [Fact]
        public void InitializeTranslation_TakesTheIMSetFromTheWebApiAndCachesIt()
        {
            TranslationManager.Instance.InitializeTranslation(_api.Url, "nl", true);

            // Afsluiten rather than Sluiten shows that the IM set is used, not WEB.
            Assert.Equal("Afsluiten", TranslationHelper.Exit);
            Assert.Equal("Instrument is bezig", TranslationHelper.InstrumentIsBusy);
            Assert.Equal("Afsluiten", Translation.FromJson(File.ReadAllText(CacheFile("nl"))).Translations["Menu_File_Exit"]);
        }

        [Fact]
        public void KeyNotInTheSet_ComesFromTheEmbeddedDefault_UnknownKeyThrows()
        {
            TranslationManager.Instance.InitializeTranslation(_api.Url, "nl", true);

            // Error is absent from the Dutch IM set, so it comes from the embedded default.
            Assert.Equal("Error", TranslationHelper.Error);
            Assert.Equal("Error", new TranslationsService().Translate(TranslationKeys.Error));
            Assert.Throws<TranslationKeyNotFoundException>(() => TranslationManager.Translate("No_Such_Key"));
        }

        [Fact]
        public void WebApiUnreachable_UsesTheCachedSet_ElseTheEmbeddedDefault()
        {
            // Fills this test's fresh cache folder first; caches written by earlier tests were in
            // folders already deleted.
            TranslationManager.Instance.InitializeTranslation(_api.Url, "nl", true);
            var deadUrl = DeadUrl();

            TranslationManager.Instance.InitializeTranslation(deadUrl, "nl", true);
            Assert.Equal("Afsluiten", TranslationHelper.Exit);

            // Nothing was ever cached for fr, so the embedded default applies, and the failed
            // fetch writes no cache file.
            TranslationManager.Instance.InitializeTranslation(deadUrl, "fr", true);
            Assert.Equal("Exit", TranslationHelper.Exit);
            Assert.False(File.Exists(CacheFile("fr")));
        }

        [Fact]
        public void GetAvailableLanguages_ListsTheLanguagesOfTheWebApi()
        {
            TranslationManager.Instance.InitializeTranslation(_api.Url, "nl", true);

            var languages = TranslationManager.Instance.GetAvailableLanguages();

            // Codes come back in the server's order, and ToString gives the display name.
            Assert.Equal(new[] { "en", "nl" }, languages.ConvertAll(l => l.Code));
            Assert.Equal("Nederlands", languages[1].ToString());
        }
    }
}
