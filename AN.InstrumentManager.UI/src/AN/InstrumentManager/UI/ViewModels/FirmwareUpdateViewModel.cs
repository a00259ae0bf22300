/*
 * Holds translated strings for the firmware update window, plus the serial number of the
 * instrument being updated.
 */
using AN.InstrumentManager.Common.Translations;
using GalaSoft.MvvmLight.Command;

namespace AN.InstrumentManager.UI.ViewModels
{
    public class FirmwareUpdateViewModel : CommonViewModel
    {
        /// <summary>
        /// Plain auto-property: assigning it raises no PropertyChanged by itself, so set it before
        /// the view binds or call InvalidateTranslationsLabels afterwards.
        /// </summary>
        public string InstrumentSerialNumber { get; set; }

        public string WindowTitle
        {
            get { return TranslationManager.Translate(TranslationKeys.FirmwareUpdateWindowTitle); }
        }

        public string UpdateRequired
        {
            get { return TranslationManager.Translate(TranslationKeys.TextUpdateRequired); }
        }

        public string ButtonPreformUpdate
        {
            get { return TranslationManager.Translate(TranslationKeys.ButtonPreformUpdate); }
        }
    }
}
