/*
 * Collects a printer, a paper format and four page margins, and keeps the margins as defaults in
 * Settings. The constructor loads the saved margins and then lists the installed printers.
 * Selecting a printer, whether the saved default or the user's choice, raises SelectionChanged,
 * which refills the format list from that printer's paper sizes. GetMargin turns the margin text
 * boxes into integers for two callers: Confirm, which saves them, and the test-print button, which
 * scales an embedded SVG to the chosen paper and sends it to IPrintService.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using AN.InstrumentManager.UI.Properties;
using AN.InstrumentManager.UI.Services.Print;
using AN.IM.Shared.Logger;
using GalaSoft.MvvmLight.Ioc;
using Svg;
using Svg.Transforms;

namespace AN.InstrumentManager.UI.Views
{
    /// <summary>
    /// Interaction logic for PrintSetup.xaml
    /// </summary>
    public partial class PrintSetup : Window
    {
        /// <summary>
        /// A single PrinterSettings instance is reused. Changing its PrinterName makes PaperSizes
        /// report the sizes of the newly chosen printer.
        /// </summary>
        private PrinterSettings _selectedPrinter;
        private readonly ILogger _logger;

        public PrintSetup(ILogger logger)
        {
            _logger = logger;
            InitializeComponent();
            _selectedPrinter = null;
            // The handler is attached before InitializePrinters, so preselecting the saved default
            // printer also fills the format list.
            CmbPrinter.SelectionChanged += CmbPrinter_SelectionChanged;
            // The format combo stays disabled until a printer selection fills it in
            // InitializeFormats.
            CmbFormat.IsEnabled = false;
            MarginTop.Text =     Settings.Default.DefaultPrintMarginTop   .ToString();
            MarginBottom.Text =  Settings.Default.DefaultPrintMarginBottom.ToString();
            MarginLeft.Text =    Settings.Default.DefaultPrintMarginLeft  .ToString();
            MarginRight.Text =   Settings.Default.DefaultPrintMarginRight .ToString();
            InitializePrinters();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // Both combos must hold a string selection for a true result.
            if (!(CmbPrinter.SelectedItem is string) || !(CmbFormat.SelectedItem is string))
            {
                DialogResult = false;
                _logger.LogWarning("No printer and/or format selected");
            }
            else
            {
                DialogResult = true;
            }
            // The margins are saved whether the result is true or false.
            SaveMargins();
            Close();
        }

        private void SaveMargins()
        {
            var (top, right, bottom, left) = GetMargin();
            Settings.Default.DefaultPrintMarginTop = top;
            Settings.Default.DefaultPrintMarginBottom = bottom;
            Settings.Default.DefaultPrintMarginLeft = left;
            Settings.Default.DefaultPrintMarginRight = right;
            Settings.Default.Save();
        }

        /// <summary>
        /// The tuple is ordered top, right, bottom, left, but IPrintService takes top, left,
        /// bottom, right, so callers reorder the values. Text that does not parse becomes 0: "abc"
        /// gives 0, while "-5" is kept as -5.
        /// </summary>
        private (int Top, int Right, int Bottom, int Left) GetMargin()
        {
            int top;
            if (!int.TryParse(MarginTop.Text, out top)) top =  0;
            int bottom;
            if (!int.TryParse(MarginBottom.Text, out bottom)) bottom =  0;
            int left;
            if (!int.TryParse(MarginLeft.Text, out left)) left =  0;
            int right;
            if (!int.TryParse(MarginRight.Text, out right)) right =  0;
            return (top, right, bottom, left);
        }

        private void InitializePrinters()
        {
            // The instance is created before the loop because selecting the default printer inside
            // the loop runs the handler, which writes its PrinterName.
            _selectedPrinter = new PrinterSettings();
            CmbPrinter.Items.Clear();
            foreach (var printer in PrinterSettings.InstalledPrinters)
            {
                CmbPrinter.Items.Add(printer);
                // InstalledPrinters yields printer names as strings, which is why the combo items
                // are cast to string here and elsewhere.
                if (Settings.Default.DefaultPrinter == (string)printer)
                {
                    _selectedPrinter.PrinterName = (string)printer;
                    CmbPrinter.SelectedItem = printer;
                }
            }
        }

        private void CmbPrinter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // AddedItems[0] is the newly selected name. Setting PrinterName first makes the
            // PaperSizes read below belong to that printer.
            _selectedPrinter.PrinterName = e.AddedItems[0] as string;
            InitializeFormats(_selectedPrinter.PaperSizes);
        }

        private void InitializeFormats(PrinterSettings.PaperSizeCollection ps)
        {
            CmbFormat.IsEnabled = true;
            CmbFormat.Items.Clear();
            foreach (PaperSize paperSize in ps)
            {
                var name = paperSize.PaperName;
                CmbFormat.Items.Add(name);
                // Formats are matched by PaperName. If the saved format is not offered by this
                // printer, nothing is selected, and Confirm will then return false.
                if (Settings.Default.DefaultPrintFormat == name)
                    CmbFormat.SelectedItem = name;
            }
        }

        /// <summary>
        /// Prints a test page: an embedded arrows SVG stretched to the selected paper, which shows
        /// how the margins and orientation come out.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            if(!(CmbPrinter.SelectedItem is string printer) || !(CmbFormat.SelectedItem is string format))
                return;
            
            var printService = SimpleIoc.Default.GetInstance<IPrintService>();
            var (top, right, bottom, left) = GetMargin();
            // A null paper size means the printer and format could not be resolved, and nothing is
            // printed.
            var paperSize = printService.GetSpecificPaperSize(printer, format, top, left, bottom, right);

            if (paperSize == null)
                return;

            // The manifest resource name is the default namespace plus the folder path, with dots
            // in place of slashes; a mismatch gives null and the method returns.
            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("AN.InstrumentManager.UI.Images.arrows-directions.svg");
            if (stream == null) return;
            var sr = new StreamReader(stream);
            var text = sr.ReadToEnd();
            var xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(text);
            var document = SvgDocument.Open(xmlDocument);
            var gr = new SvgGroup();
            // The document's top-level elements are wrapped in one group so that a single
            // transform scales the whole drawing.
            foreach (var child in document.Children)
            {
                gr.Children.Add(child);
            }

            // The artwork is taken to span 500 units each way, and each axis is scaled separately
            // to the paper. A paper size of 827 by 1169 gives scale factors of 1.654 and 2.338.
            gr.Transforms = new SvgTransformCollection { new SvgScale(paperSize.Value.Width / 500f, paperSize.Value.Height / 500f) };
            document.Children.Clear();
            document.Children.Add(gr);

            // The margins are passed in the service's top, left, bottom, right order, not in
            // GetMargin's order.
            printService.PrintSvg(new List<SvgDocument>() { document },false, printer, format,  top, left, bottom, right);

            stream.Dispose();
            sr.Dispose();
        }
    }
}
