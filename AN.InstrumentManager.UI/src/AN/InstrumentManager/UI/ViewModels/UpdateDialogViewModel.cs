/*
 * Supplies the update dialog's translated title, explanation and install button text, translated
 * afresh on each property read.
 */
using AN.InstrumentManager.Common.Translations;

namespace AN.InstrumentManager.UI.ViewModels
{
    public class UpdateDialogViewModel : CommonViewModel
    {
        public string WindowTitle => TranslationManager.Translate(TranslationKeys.UpdateDialogWindowTitle);
        public string UpdateExplanation => TranslationManager.Translate(TranslationKeys.TextUpdateExplanation);
        public string ButtonInstallUpdate => TranslationManager.Translate(TranslationKeys.ButtonInstallUpdate);
    }
}
