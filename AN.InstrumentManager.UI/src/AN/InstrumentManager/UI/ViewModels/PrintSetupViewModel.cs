/*
 * Supplies the print setup dialog's translated texts: title, explanation, printer and format
 * prompts, margin labels and orientation label. Each property translates again on every read, so
 * it reflects whatever locale is current when the view reads it.
 */
using AN.InstrumentManager.Common.Translations;
using System.Windows;


namespace AN.InstrumentManager.UI.ViewModels
{
    public class PrintSetupViewModel : CommonViewModel
    {
        public string WindowTitle => TranslationManager.Translate(TranslationKeys.PrintSetupWindowTitle);

        public string PrintSetupExplanation => TranslationManager.Translate(TranslationKeys.TextPrintSetupExplanation);
        public string PrintSelectPrinter => TranslationManager.Translate(TranslationKeys.TextPrintSelectPrinter);
        public string PrintSelectFormat => TranslationManager.Translate(TranslationKeys.TextPrintSelectFormat);

        /// <summary>
        /// The margin group heading, followed by one label for each side: top, bottom, left and
        /// right.
        /// </summary>
        public string Margins => TranslationManager.Translate(TranslationKeys.TextMargins);
        public string MarginTop => TranslationManager.Translate(TranslationKeys.TextMarginTop);
        public string MarginBottom => TranslationManager.Translate(TranslationKeys.TextMarginBottom);
        public string MarginLeft => TranslationManager.Translate(TranslationKeys.TextMarginLeft);
        public string MarginRight => TranslationManager.Translate(TranslationKeys.TextMarginRight);

        /// <summary>
        /// The orientation label is taken from a key in the button group of translation keys.
        /// </summary>
        public string PrintOrientationLabel => TranslationManager.Translate(TranslationKeys.ButtonPrintOrientationLabel);
    }
}
