/*
 * Printing contract with three overload levels: no printer arguments, a named printer and format,
 * or those plus int margins given in the order top, left, bottom, right. Paper-size queries return
 * a nullable (Width, Height) tuple, so callers must handle null. Images print as either
 * System.Drawing Image sequences or Svg documents, each with a landscape flag.
 * EnsurePrinterSetupValid takes no arguments and returns nothing.
 */
using System.Collections.Generic;
using System.Drawing;
using Svg;

namespace AN.InstrumentManager.UI.Services.Print
{
    public interface IPrintService
    {
        (int Width, int Height)? GetCurrentPaperSize();
        (int Width, int Height)? GetSpecificPaperSize(string printerName, string printFormat);
        (int Width, int Height)? GetSpecificPaperSize(string printerName, string printFormat, int marginTop, int marginLeft, int marginBottom, int marginRight);
        void EnsurePrinterSetupValid();
        void PrintImage(IEnumerable<Image> images, bool landscape);
        void PrintImage(IEnumerable<Image> images, bool landscape, string printerName, string printFormat);
        void PrintImage(IEnumerable<Image> images, bool landscape, string printerName , string printFormat, int marginTop, int marginLeft, int marginBottom, int marginRight);
        void PrintSvg(IEnumerable<SvgDocument> images, bool landscape);
        void PrintSvg(IEnumerable<SvgDocument> images, bool landscape, string printerName, string printFormat);
        void PrintSvg(IEnumerable<SvgDocument> images, bool landscape, string printerName, string printFormat, int marginTop, int marginLeft, int marginBottom, int marginRight);
    }
}
