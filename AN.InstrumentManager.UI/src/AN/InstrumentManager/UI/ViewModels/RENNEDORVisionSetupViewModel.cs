/*
 * Every text is read through TranslationManager.Translate on each access, so the dialog shows the
 * locale that is current when it binds.
 */
using AN.InstrumentManager.Common.Translations;

namespace AN.InstrumentManager.UI.ViewModels
{
    /// <summary>
    /// Translated labels and error texts for the dialog that sets a RENNEDORVision IP address and name.
    /// </summary>
    public class RENNEDORVisionSetupViewModel : CommonViewModel
    {
        public string WindowTitle => TranslationManager.Translate(TranslationKeys.RENNEDORVisionSetupWindowTitle);

        /// <summary>
        /// Explanation, label and error texts for the IP address adapter field, read in that order
        /// by the dialog's properties.
        /// </summary>
        public string IPAddressExplained => TranslationManager.Translate(TranslationKeys.TextIPAddressExplained);
        public string IPAddressAdapter => TranslationManager.Translate(TranslationKeys.TextIPAddressAdapter);
        public string IPAddressAdapterError => TranslationManager.Translate(TranslationKeys.TextIPAddressAdapterError);
        /// <summary>
        /// The device name texts follow the same explanation, label and error pattern as the
        /// address texts above.
        /// </summary>
        public string RennedorVisionNameExplained => TranslationManager.Translate(TranslationKeys.TextRennedorVisionNameExplained);
        public string RENNEDORVisionName => TranslationManager.Translate(TranslationKeys.TextRennedorVisionName);
        public string RENNEDORVisionNameError => TranslationManager.Translate(TranslationKeys.TextRennedorVisionNameError);
    }
}
