/*
 * Supplies the rename dialog's translated title, explanation and field label, each looked up again
 * on every read.
 */
using AN.InstrumentManager.Common.Translations;

namespace AN.InstrumentManager.UI.ViewModels
{
    public class RenameSetupViewModel : CommonViewModel
    {
        public string WindowTitle => TranslationManager.Translate(TranslationKeys.RenameSetupWindowTitle);
        public string RenameSetupExplanation => TranslationManager.Translate(TranslationKeys.TextRenameSetupExplanation);
        public string RenameLabel => TranslationManager.Translate(TranslationKeys.TextRenameLabel);
    }
}
