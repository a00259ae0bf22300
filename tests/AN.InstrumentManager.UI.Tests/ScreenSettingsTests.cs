/*
 * Checks the settings that the setup screens keep, by calling the same services and view models
 * those screens call. It covers printer and paper checks in PrintService, choosing a language
 * through TranslationManager against a local translations server, and the info-log and telemetry
 * switches on the logger. Each instance points XDG_DATA_HOME at a fresh temporary folder so that
 * saved settings land there. Dispose restores the old value and deletes the folder, and each test
 * puts back the settings it changed in finally.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using AN.IM.Shared.Logger;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.Extensions;
using AN.InstrumentManager.UI.Properties;
using AN.InstrumentManager.UI.Services.Print;
using AN.InstrumentManager.UI.ViewModels;
using GalaSoft.MvvmLight.Ioc;
using TranslationsApi;
using Xunit;

namespace AN.InstrumentManager.UI.Tests
{
    /// <summary>
    /// The setup screens that only keep settings (print, language, logs and telemetry), through the
    /// services and view models they use. Settings are saved under a temporary XDG_DATA_HOME.
    /// </summary>
    public class ScreenSettingsTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives every test its own folder.
        /// </summary>
        private readonly string _dataHome = Path.Combine(Path.GetTempPath(), "im-screens-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Captured before the constructor overwrites it. If it is null, Dispose's restore removes
        /// the variable again.
        /// </summary>
        private readonly string _oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public ScreenSettingsTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _oldDataHome);
            if (Directory.Exists(_dataHome))
            {
                Directory.Delete(_dataHome, true);
            }
        }

        [Fact]
        public void PrintSetup_PrinterAndPageSizeFromTheSystem_MarginsAsThePrintServiceReadsThem()
        {
            // What PrintSetup lists: the installed printers (CUPS: PDF) and the chosen one's paper sizes.
            Assert.Contains("PDF", PrinterSettings.InstalledPrinters.Cast<string>());
            const string format = "A4";
            // The printer must offer A4; otherwise the setup treated as valid below would not be.
            Assert.Contains(format, new PrinterSettings { PrinterName = "PDF" }.PaperSizes.Cast<PaperSize>().Select(p => p.PaperName));
            // The tuple captures all six settings so that finally restores them in one assignment.
            var saved = (Settings.Default.DefaultPrinter, Settings.Default.DefaultPrintFormat, Settings.Default.DefaultPrintMarginTop, Settings.Default.DefaultPrintMarginBottom, Settings.Default.DefaultPrintMarginLeft, Settings.Default.DefaultPrintMarginRight);
            var service = new PrintService();
            try
            {
                // As PrintSetup and MainView save them.
                Settings.Default.DefaultPrinter = "PDF";
                Settings.Default.DefaultPrintFormat = format;
                Settings.Default.DefaultPrintMarginTop = 50;
                Settings.Default.DefaultPrintMarginBottom = 0;
                Settings.Default.DefaultPrintMarginLeft = 100;
                Settings.Default.DefaultPrintMarginRight = 0;

                // Must not throw for a printer and paper that the system has.
                service.EnsurePrinterSetupValid();
                // Margins in mm, each read under its own side.
                Assert.Equal(service.GetSpecificPaperSize("PDF", format, 50, 100, 0, 0), service.GetCurrentPaperSize());
                Assert.NotEqual(service.GetSpecificPaperSize("PDF", format, 100, 50, 0, 0), service.GetCurrentPaperSize());

                Settings.Default.DefaultPrintFormat = "No such paper";
                // A paper name the printer lacks makes the check throw PrinterNotValidException.
                Assert.Throws<PrinterNotValidException>(() => service.EnsurePrinterSetupValid());
            }
            finally
            {
                (Settings.Default.DefaultPrinter, Settings.Default.DefaultPrintFormat, Settings.Default.DefaultPrintMarginTop, Settings.Default.DefaultPrintMarginBottom, Settings.Default.DefaultPrintMarginLeft, Settings.Default.DefaultPrintMarginRight) = saved;
            }
        }

        [Fact]
        public void LanguageSetup_ListsTheWebApiLanguages_ChoosingOneSetsTheLocaleAndReloadsTheLabels()
        {
            // A local server with two languages and a single Dutch label in the IM group.
            using (var api = new TranslationsApiServer(
                new Dictionary<string, string> { { "en", "English" }, { "nl", "Nederlands" } },
                new Dictionary<string, Dictionary<string, Dictionary<string, string>>>
                {
                    ["nl"] = new Dictionary<string, Dictionary<string, string>> { ["IM"] = new Dictionary<string, string> { ["Menu_File_Exit"] = "Afsluiten" } },
                }))
            {
                try
                {
                    Settings.Default.CurrentLocale = "en";
                    // Starts in English so that the English label can be captured before
                    // switching.
                    TranslationManager.Instance.InitializeTranslation(api.Url, "en", true);
                    var main = new MainViewModel();
                    var english = main.MenuFileExit;
                    var raised = new List<string>();
                    // Records property-change notifications to show that reloading the labels
                    // notifies the view.
                    main.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

                    // LanguageSetupViewModel (not loadable on Mono: it holds a WPF Visibility) lists
                    // these, and saves the chosen one's code as below.
                    var languages = TranslationManager.Instance.GetAvailableLanguages();
                    Assert.Equal(new[] { "English", "Nederlands" }, languages.Select(l => l.Name).OrderBy(n => n));
                    var code = languages.Single(l => l.Name == "Nederlands").Code.ToLowerInvariant();
                    TranslationManager.Instance.LoadTranslationsFromApi(code);
                    TranslationManager.Instance.CurrentLocale = code;
                    Settings.Default.CurrentLocale = code;
                    // Saving and then reloading makes the assertion read the locale back from the
                    // saved settings, not just the in-memory value.
                    Settings.Default.Save();
                    Settings.Default.Reload();
                    Assert.Equal(("nl", "nl"), (Settings.Default.CurrentLocale, TranslationManager.Instance.CurrentLocale));

                    // MainView's ReloadLabels.
                    main.InvalidateTranslationsLabels();
                    Assert.Contains(nameof(MainViewModel.MenuFileExit), raised);
                    Assert.Equal("Afsluiten", main.MenuFileExit);
                    Assert.NotEqual(english, main.MenuFileExit);
                }
                finally
                {
                    Settings.Default.CurrentLocale = "en";
                    // Resets the shared TranslationManager to English so that Dutch does not carry
                    // into later tests.
                    TranslationManager.Instance.InitializeTranslation(api.Url, "en", true);
                }
            }
        }

        [Fact]
        public void InfoLogsAndTelemetrySwitches_ReachTheLoggerAndTheSavedSettings()
        {
            // Clears the container so that InitializeDependencies registers fresh instances.
            SimpleIoc.Default.Reset();
            Dependencies.InitializeDependencies();
            try
            {
                var logger = SimpleIoc.Default.GetInstance<ILogger>();

                // MainView's EnableInfoLogs_Checked and EnableTelemetry_Checked.
                Settings.Default.ShowInfoLogs = true;
                logger.ToggleInfoLogs(Settings.Default.ShowInfoLogs);
                Settings.Default.TelemetryEnabled = true;
                logger.ToggleTelemetry(Settings.Default.TelemetryEnabled);
                Settings.Default.Save();
                Assert.True(logger.ShowInfoLogs && logger.IsTelemetryEnabled);

                // The next start builds its logger from the saved switches.
                Settings.Default.Reload();
                // Reset drops the first logger, so GetInstance below returns a logger built anew
                // after the settings were reloaded.
                SimpleIoc.Default.Reset();
                Dependencies.InitializeDependencies();
                var restarted = SimpleIoc.Default.GetInstance<ILogger>();
                Assert.True(restarted.ShowInfoLogs && restarted.IsTelemetryEnabled);
            }
            finally
            {
                // Both switches are turned off and saved again so that later runs start with them
                // off.
                Settings.Default.ShowInfoLogs = false;
                Settings.Default.TelemetryEnabled = false;
                Settings.Default.Save();
                SimpleIoc.Default.Reset();
            }
        }
    }
}
