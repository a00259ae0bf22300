/*
 * Turns saved or given printer settings into System.Drawing print jobs and reports the usable page
 * area. GetPrintDocument is the shared builder: it checks the printer name via TrySetPrinter,
 * picks the paper by exact name, converts millimetre margins to hundredths of an inch and rotates
 * them for landscape, and returns null when the printer or paper is unknown. GetSpecificPaperSize
 * measures that document, and EnsurePrinterSetupValid shows a tray warning and throws for a bad
 * saved setup. The PrintImage and PrintSvg overloads fill missing arguments from Settings.Default
 * and send each image or SVG as a separate one-page job.
 */
namespace AN.InstrumentManager.UI.Services.Print
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Linq;

    using AN.InstrumentManager.UI.Extensions;
    using AN.InstrumentManager.UI.Helpers;
    using AN.InstrumentManager.UI.Properties;

    using Svg;
    using Svg.Transforms;

    public class PrintService : IPrintService
    {
        /// <summary>
        /// Width and height, in hundredths of an inch, of the area inside the saved margins for the
        /// saved printer and format, measured in portrait, or null when either is unknown.
        /// </summary>
        public (int Width, int Height)? GetCurrentPaperSize()
        {
            return GetSpecificPaperSize(
                Settings.Default.DefaultPrinter,
                Settings.Default.DefaultPrintFormat);
        }

        public (int Width, int Height)? GetSpecificPaperSize(
            string printerName,
            string printFormat)
        {
            return GetSpecificPaperSize(printerName, printFormat, Settings.Default.DefaultPrintMarginTop,
                Settings.Default.DefaultPrintMarginLeft, Settings.Default.DefaultPrintMarginBottom,
                Settings.Default.DefaultPrintMarginRight);
        }

        /// <summary>
        /// Margins are millimetres and are converted by GetPrintDocument. The document is always
        /// built in portrait, so the result is the portrait size. Null means the printer is not
        /// installed or not valid, or it has no paper named printFormat; a null document is allowed
        /// in the using block, and no dispose happens for it.
        /// </summary>
        public (int Width, int Height)? GetSpecificPaperSize(string printerName, string printFormat, int marginTop, int marginLeft, int marginBottom, int marginRight)
        {
            using (var printDocument = GetPrintDocument(printerName, printFormat, marginTop, marginLeft, marginBottom, marginRight))
            {
                var paperSize = printDocument == null || !printDocument.PrinterSettings.IsValid
                    ? null
                    : printDocument.DefaultPageSettings.PaperSize;

                if (paperSize == null)
                {
                    return null;
                }

                // Subtracts the unprintable strips on both sides, then the margins, all in
                // hundredths of an inch; e.g. width 400, printable 10..390, margins 20 and 20
                // gives 400-10-10-40 = 340.
                // Mono leaves the printable area empty: the whole paper is printable then.
                var printableArea = printDocument.DefaultPageSettings.PrintableArea;
                if (printableArea.IsEmpty)
                {
                    printableArea = new RectangleF(0, 0, paperSize.Width, paperSize.Height);
                }

                // Math.Floor drops the fraction that the float printable area can bring in; e.g.
                // 340.6 becomes 340, so the following int conversion gets a whole number.
                double width = Math.Floor(paperSize.Width
                                          - printableArea.Left
                                          - (paperSize.Width - printableArea.Right)
                                          - printDocument.DefaultPageSettings.Margins.Left
                                          - printDocument.DefaultPageSettings.Margins.Right);
                double height = Math.Floor(paperSize.Height
                                           - printableArea.Top
                                           - (paperSize.Height - printableArea.Bottom)
                                           - printDocument.DefaultPageSettings.Margins.Top
                                           - printDocument.DefaultPageSettings.Margins.Bottom);

                // Margins wider than the printable area would give a negative size, which is
                // reported as 0 instead.
                width = width < 0 ? 0 : width;
                height = height < 0 ? 0 : height;

                return (Convert.ToInt32(width), Convert.ToInt32(height));
            }
        }

        /// <summary>
        /// Checks only the saved defaults and returns quietly when both are usable. Otherwise it
        /// shows a tray warning and throws PrinterNotValidException, testing the printer first and
        /// then the format.
        /// </summary>
        public void EnsurePrinterSetupValid()
        {
            var printerName = Settings.Default.DefaultPrinter;
            var printFormat = Settings.Default.DefaultPrintFormat;

            using (var printDocument = new PrintDocument())
            {
                if (!TrySetPrinter(printDocument.PrinterSettings, printerName))
                {
                    MessageHelper.NotifyTrayUI("You first need to set a valid printer", EventLogEntryType.Warning);

                    throw new PrinterNotValidException();
                }

                // A null format never matches, and names are compared with ==, so a name that
                // differs only in case also fails.
                if (printFormat != null)
                {
                    if (printDocument.PrinterSettings.PaperSizes.Cast<PaperSize>().Any(ps => ps.PaperName == printFormat))
                    {
                        return;
                    }
                }

                MessageHelper.NotifyTrayUI("You first need to set a valid print format", EventLogEntryType.Warning);

                throw new PrinterNotValidException();
            }
        }

        public void PrintImage(IEnumerable<Image> images, bool landscape)
        {
            PrintImage(
                images,
                landscape,
                Settings.Default.DefaultPrinter,
                Settings.Default.DefaultPrintFormat,
                Settings.Default.DefaultPrintMarginTop,
                Settings.Default.DefaultPrintMarginLeft,
                Settings.Default.DefaultPrintMarginBottom,
                Settings.Default.DefaultPrintMarginRight);
        }

        public void PrintImage(IEnumerable<Image> images, bool landscape, string printerName, string printFormat)
        {
            PrintImage(
                images,
                landscape,
                printerName,
                printFormat,
                Settings.Default.DefaultPrintMarginTop,
                Settings.Default.DefaultPrintMarginLeft,
                Settings.Default.DefaultPrintMarginBottom,
                Settings.Default.DefaultPrintMarginRight);
        }

        /// <summary>
        /// Each image gets its own PrintDocument and print job, built anew per iteration. An
        /// unusable printer or format throws at the first image, and an empty sequence prints
        /// nothing and raises no error.
        /// </summary>
        public void PrintImage(IEnumerable<Image> images, bool landscape, string printerName, string printFormat, int marginTop, int marginLeft, int marginBottom, int marginRight)
        {
            foreach (var image in images)
            {
                // The page handler captures this local copy, so each job draws its own image.
                var tempImage = image;

                using (var printDocument = GetPrintDocument(printerName, printFormat, marginTop, marginLeft, marginBottom, marginRight, landscape))
                {
                    if (printDocument == null || !printDocument.PrinterSettings.IsValid)
                    {
                        throw new PrinterNotValidException();
                    }

                    void PrintPage(object sender, PrintPageEventArgs args) => PrintImagePageHandler(sender, args, tempImage);

                    // Print raises PrintPage and the handler never sets HasMorePages, so each job
                    // is one page; the handler is detached once Print returns.
                    printDocument.PrintPage += PrintPage;
                    printDocument.Print();
                    printDocument.PrintPage -= PrintPage;
                }
            }
        }

        public void PrintSvg(IEnumerable<SvgDocument> svgDocs, bool landscape)
        {
            PrintSvg(
                svgDocs,
                landscape,
                Settings.Default.DefaultPrinter,
                Settings.Default.DefaultPrintFormat,
                Settings.Default.DefaultPrintMarginTop,
                Settings.Default.DefaultPrintMarginLeft,
                Settings.Default.DefaultPrintMarginBottom,
                Settings.Default.DefaultPrintMarginRight);
        }

        public void PrintSvg(IEnumerable<SvgDocument> svgDocs, bool landscape, string printerName, string printFormat)
        {
            PrintSvg(
                svgDocs,
                landscape,
                printerName,
                printFormat,
                Settings.Default.DefaultPrintMarginTop,
                Settings.Default.DefaultPrintMarginLeft,
                Settings.Default.DefaultPrintMarginBottom,
                Settings.Default.DefaultPrintMarginRight);
        }

        /// <summary>
        /// Same flow as the image overload: one PrintDocument and one single-page job per SVG
        /// document, and PrinterNotValidException when the printer or format cannot be used.
        /// </summary>
        public void PrintSvg(
            IEnumerable<SvgDocument> svgDocs,
            bool landscape,
            string printerName,
            string printFormat,
            int marginTop,
            int marginLeft,
            int marginBottom,
            int marginRight)
        {
            foreach (var svgDoc in svgDocs)
            {
                var tempSvg = svgDoc;

                using (var printDocument = GetPrintDocument(
                    printerName,
                    printFormat,
                    marginTop,
                    marginLeft,
                    marginBottom,
                    marginRight,
                    landscape))
                {
                    if (printDocument == null || !printDocument.PrinterSettings.IsValid)
                    {
                        throw new PrinterNotValidException();
                    }

                    void PrintPage(object sender, PrintPageEventArgs args) => PrintSvgPageHandler(sender, args, tempSvg, landscape);

                    printDocument.PrintPage += PrintPage;
                    printDocument.Print();
                    printDocument.PrintPage -= PrintPage;
                }
            }
        }

        /// <summary>
        /// Draws the image with its upper-left corner on the margin corner, at its own size; it is
        /// not scaled to fit MarginBounds.
        /// </summary>
        private static void PrintImagePageHandler(object sender, PrintPageEventArgs args, Image image)
        {
            args.Graphics.DrawImage(
                image,
                args.MarginBounds.Left,
                args.MarginBounds.Top);
        }

        /// <summary>
        /// The SVG content goes into a new document of the same width and height, inside a group
        /// translated by the left and top margins. Drawing therefore starts at the margin corner,
        /// and svgDoc's own Transforms are left unchanged.
        /// </summary>
        private static void PrintSvgPageHandler(
            object sender,
            PrintPageEventArgs args,
            SvgDocument svgDoc,
            bool landscape)
        {
            var tempSvgDoc = new SvgDocument();
            var tempGroup = new SvgGroup();
            tempSvgDoc.Width = svgDoc.Width;
            tempSvgDoc.Height = svgDoc.Height;

            foreach (var svgElement in svgDoc.Children)
            {
                tempGroup.Children.Add(svgElement);
            }

            // These are the page's margins, which GetPrintDocument set in hundredths of an inch
            // and rotated for landscape.
            var marginTop = args.PageSettings.Margins.Top;
            var marginLeft = args.PageSettings.Margins.Left;

            tempGroup.Transforms = new SvgTransformCollection { new SvgTranslate(marginLeft, marginTop) };
            tempSvgDoc.Children.Add(tempGroup);

            tempSvgDoc.Draw(args.Graphics);
        }

        /// <summary>
        /// Mono throws on a printer name that the system does not know instead of leaving the
        /// settings invalid, so the name is checked against the installed printers first.
        /// </summary>
        private static bool TrySetPrinter(PrinterSettings printerSettings, string printerName)
        {
            // The name must exactly match an installed printer. Null or empty names fail before
            // the installed list is read.
            if (string.IsNullOrEmpty(printerName) || !PrinterSettings.InstalledPrinters.Cast<string>().Contains(printerName))
            {
                return false;
            }

            printerSettings.PrinterName = printerName;
            return printerSettings.IsValid;
        }

        /// <summary>
        /// Rounds to the nearest hundredth of an inch. For example, 10 mm gives 10 / 25.4 * 100 =
        /// 39.37, so 39, and 25 mm gives 98.43, so 98.
        /// </summary>
        private static int MmToHundredthsInch(float mm)
        {
            return (int)Math.Round(mm / 25.4f * 100);
        }
        
        /// <summary>
        /// The marginOffset values are millimetres, and the caller disposes the returned document.
        /// Null means an unknown printer or no paper of that exact name; when several papers share
        /// the name, the first one wins.
        /// </summary>
        private static PrintDocument GetPrintDocument(string printerName, string printFormat, int marginOffsetTop, int marginOffsetLeft, int marginOffsetBottom, int marginOffsetRight, bool landscape = false)
        {
            PrintDocument printDocument = new PrintDocument();

            if (!TrySetPrinter(printDocument.PrinterSettings, printerName))
            {
                return null;
            }

            var paperSize = printDocument.PrinterSettings.PaperSizes
                .Cast<PaperSize>().FirstOrDefault(ps => ps.PaperName == printFormat);

            if (paperSize == null)
            {
                return null;
            }

            printDocument.DefaultPageSettings.PaperSize = paperSize;

            printDocument.DefaultPageSettings.Landscape = false;

            int marginLeft = MmToHundredthsInch(marginOffsetLeft);

            int marginRight = MmToHundredthsInch(marginOffsetRight);

            int marginTop = MmToHundredthsInch(marginOffsetTop);

            int marginBottom = MmToHundredthsInch(marginOffsetBottom);

            printDocument.DefaultPageSettings.Landscape = landscape;
            // Margins takes left, right, top and bottom in that order. For example, top 10, left
            // 20, bottom 5 and right 0 mm give Margins(79, 0, 39, 20).
            printDocument.DefaultPageSettings.Margins = new Margins(marginLeft, marginRight, marginTop, marginBottom);

            // At a landscape angle of 90 the four values rotate: the new left is the given bottom,
            // right is top, top is left and bottom is right. With the example above that gives
            // Margins(20, 39, 79, 0).
            if (printDocument.DefaultPageSettings.Landscape && printDocument.PrinterSettings.LandscapeAngle == 90)
            {
                printDocument.DefaultPageSettings.Margins = new Margins(marginBottom, marginTop, marginLeft, marginRight);
            }

            // At 270 the rotation goes the other way: left takes top, right takes bottom, top
            // takes right and bottom takes left, giving Margins(39, 20, 0, 79) for the example.
            // Any other angle, such as 0 for a printer without landscape support, keeps the
            // unrotated margins.
            if (printDocument.DefaultPageSettings.Landscape && printDocument.PrinterSettings.LandscapeAngle == 270)
            {
                printDocument.DefaultPageSettings.Margins = new Margins(marginTop, marginBottom, marginRight, marginLeft);
            }

            return printDocument;
        }
    }
}
