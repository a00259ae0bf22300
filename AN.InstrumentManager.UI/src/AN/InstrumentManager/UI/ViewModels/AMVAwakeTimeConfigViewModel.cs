/*
 * Exposes translated strings for the awake-time configuration window: its title, an explanatory
 * text and the options label. The Save and Cancel labels come from CommonViewModel.
 */
using AN.InstrumentManager.Common.Translations;
using GalaSoft.MvvmLight.Command;

namespace AN.InstrumentManager.UI.ViewModels
{
    public class AMVAwakeTimeConfigViewModel : CommonViewModel
    {
        public string WindowTitle
        {
            get { return TranslationManager.Translate(TranslationKeys.AmvSetAwakeTime); }
        }

        public string AwakeTimeExplanation
        {
            get { return TranslationManager.Translate(TranslationKeys.TextAmvAwakeDescription); }
        }

        public string AwakeTimeLabel
        {
            get { return TranslationManager.Translate(TranslationKeys.TextAmvAwakeOptionsTitle); }
        }
    }
}
