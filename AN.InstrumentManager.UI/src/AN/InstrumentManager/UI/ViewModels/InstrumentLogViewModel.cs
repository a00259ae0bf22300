/*
 * View model for the instrument log window: a subtitle that raises PropertyChanged on every set,
 * even to the same value, and a title translated on each read.
 */
namespace AN.InstrumentManager.UI.ViewModels
{
    public class InstrumentLogViewModel : CommonViewModel
    {
		private string _subTitle;
		public string SubTitle
		{
			get => _subTitle;
			set
			{
				_subTitle = value;
				RaisePropertyChanged(nameof(SubTitle));
			}
		}

		public string WindowTitle => Common.Translations.TranslationManager.Translate(Common.Translations.TranslationKeys.InstrumentLogWindowTitle);
    }
}
