/*
 * Code-behind for a XAML user control whose constructor only calls InitializeComponent to load its
 * markup.
 */
using System.Windows.Controls;

namespace AN.InstrumentManager.UI.UserControls
{
    /// <summary>
    ///     Interaction logic for HorizontalSeparator.xaml
    /// </summary>
    public partial class HorizontalSeparator : UserControl
    {
        public HorizontalSeparator()
        {
            InitializeComponent();
        }
    }
}
