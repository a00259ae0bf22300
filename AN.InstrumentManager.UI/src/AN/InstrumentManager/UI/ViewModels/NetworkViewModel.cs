/*
 * Exposes translated network labels and a SubTitle that notifies the view whenever it is set.
 */
using AN.InstrumentManager.Common.Translations;

namespace AN.InstrumentManager.UI.ViewModels
{
    public class NetworkViewModel : CommonViewModel
    {
        #region Public properties
        #region General
        public string SetNetwork => TranslationHelper.SetNetwork;
        /// <summary>
        /// Appends a colon to the translated channel text, so a translation "Channel" is shown as
        /// "Channel:".
        /// </summary>
        public string Channel => $"{TranslationHelper.Channel}:";

        #endregion

        private string _subTitle;
        public string SubTitle
        {
            get => _subTitle;
            set
            {
                _subTitle = value;
                RaisePropertyChanged("SubTitle");
            }
        }
        #endregion


        #region Constructors
        public NetworkViewModel()
        {
        }
        #endregion

    }
}
