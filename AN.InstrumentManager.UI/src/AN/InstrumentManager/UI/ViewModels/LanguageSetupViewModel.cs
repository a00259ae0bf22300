/*
 * Backs the language selection dialog. LoadLanguages fills Languages from the TranslationManager,
 * sorted by name, and preselects the entry matching the saved locale. SaveSelectedLanguage loads
 * translations for the chosen code, switches the current locale and persists it in settings, and
 * ResetSelectedLanguage does the same for English. IsBusy is set around each load and save, and
 * its setter also drives LoadingVisibility.
 */
using AN.InstrumentManager.Common;
using AN.InstrumentManager.Common.LegalText;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.Properties;
using AN.IM.Shared.Logger;
using GalaSoft.MvvmLight;
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Linq;

namespace AN.InstrumentManager.UI.ViewModels
{
    public class LanguageSetupViewModel : CommonViewModel
    {
        private bool isBusy;
        private Visibility loadingVisibility;

        private Language selectedLanguage;
        private readonly ILogger _logger;

        public ObservableCollection<Language> Languages { get; set; }

        public string WindowTitle => TranslationManager.Translate(TranslationKeys.LanguageSetupWindowTitle);
        /// <summary>
        ///     Will be true when waiting for the translations to be downloaded.
        /// </summary>
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                isBusy = value;
                // Hidden rather than Collapsed keeps the animation's layout space while it is not
                // shown.
                this.LoadingVisibility = value ? Visibility.Visible : Visibility.Hidden;
                this.RaisePropertyChanged("isBusy");
            }
        }

        /// <summary>
        ///     Will be true whenever the UI may be interacted with.
        /// </summary>
        public bool IsEnabled => !IsBusy;

        /// <summary>
        ///     The visibility of the loading animation.
        /// </summary>
        public Visibility LoadingVisibility
        {
            get => loadingVisibility;
            set
            {
                loadingVisibility = value;
                RaisePropertyChanged("LoadingVisibility");
            }
        }

        public string Loading => TranslationManager.Translate(TranslationKeys.LoadingLanguages);
        public string LanguageExplanation => TranslationManager.Translate(TranslationKeys.TextLanguageExplanation);
        public string SelectLanguage => TranslationManager.Translate(TranslationKeys.TextSelectLanguage);
        public string ButtonRefresh => TranslationManager.Translate(TranslationKeys.ButtonRefresh);

        public Language SelectedLanguage
        {
            get => selectedLanguage;
            set
            {
                selectedLanguage = value;
                RaisePropertyChanged("SelectedLanguage");
            }
        }

        public LanguageSetupViewModel(ILogger logger)
        {
            Languages = new ObservableCollection<Language>();
            _logger = logger;
        }

        public bool LoadLanguages()
        {
            IsBusy = true;
            var availableLanguages = TranslationManager.Instance.GetAvailableLanguages();

            // With no languages the method logs a warning, clears the busy flag and returns false,
            // leaving Languages and the selection as they were.
            if (!TranslationManager.Instance.Languages.Any())
            {
                _logger.LogWarning("No languages found");
                IsBusy = false;
                return false;
            }

            // Clearing first keeps repeated calls from piling up duplicates in the bound
            // collection, which notifies the view on each add.
            Languages.Clear();
            foreach (var language in availableLanguages.OrderBy(x => x.Name))
            {
                Languages.Add(language);

                // Only the language code is lowercased, e.g. code "DE" matches a saved "de"; if
                // several entries match the last one wins, and if none match the previous
                // selection stays.
                if (language.Code.ToLowerInvariant().Equals(Settings.Default.CurrentLocale))
                    SelectedLanguage = language;
            }

            IsBusy = false;
            return true;
        }

        public bool SaveSelectedLanguage()
        {
            // Without a selection nothing is loaded or saved and the busy flag is left untouched.
            if (SelectedLanguage == null)
                return false;

            IsBusy = true;
            string code = SelectedLanguage.Code.ToLowerInvariant();

            // Translations for the code are loaded before it becomes the current locale;
            // Settings.Default.Save then persists the code for later sessions.
            TranslationManager.Instance.LoadTranslationsFromApi(code);
            TranslationManager.Instance.CurrentLocale = code;

            Settings.Default.CurrentLocale = code;
            Settings.Default.Save();
            IsBusy = false;
            return true;
        }

        public void ResetSelectedLanguage()
        {
            // If Languages holds no code equal to "en" ignoring case, for instance before
            // LoadLanguages has run, the selection becomes null.
            SelectedLanguage = Languages.FirstOrDefault(l => l.Code.ToLowerInvariant().Equals("en".ToLowerInvariant()));
            Settings.Default.CurrentLocale = "en";
            Settings.Default.Save();
            // English is reinitialized through InitializeTranslation with the configured web API
            // URL rather than through LoadTranslationsFromApi.
            TranslationManager.Instance.InitializeTranslation(Settings.Default.WebApiUrl, "en", false);
        }
    }
}
