/*
 * Posts label data to PrintLabelHub and checks the printed result. For each label type the test
 * counts the files in the printer's output folder, invokes Print with JSON built partly from
 * shared toner and total fragments, and waits for a new file. It then converts the newest file to
 * text with pdftotext and looks for every expected field. The constructor sets the default printer
 * and page format before connecting, and Dispose unregisters the messenger handler and
 * disconnects. A second test listens for the tray message sent when the data cannot be processed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using AN.InstrumentManager.UI.Messages;
using AN.InstrumentManager.UI.Properties;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace AN.InstrumentManager.UI.Tests
{
    /// <summary>
    /// PrintLabelHub prints the labels a web client sends on the default printer: CUPS' PDF printer here,
    /// whose jobs land as files in ~/PDF.
    /// </summary>
    public class HubTestsPrint : IClassFixture<ProgramFixture>, IDisposable
    {
        private const string Hub = "PrintLabelHub";
        /// <summary>
        /// Falls back to /root when HOME is unset.
        /// </summary>
        private static readonly string PdfFolder = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "/root", "PDF");
        /// <summary>
        /// Relaxed JSON with unquoted names and single quotes, which Json.NET parses. It is spliced
        /// into several InlineData payloads.
        /// </summary>
        private const string Weights = "[{ name: 'T1', description: 'White', weight: 60.5, unit: 'g' }, { name: 'T2', description: 'Black', weight: 39.5, unit: 'g' }]";
        private const string Total = "{ name: 'Total', weight: 100, unit: 'g' }";
        private readonly HubClient _client;

        public HubTestsPrint(ProgramFixture program)
        {
            Settings.Default.DefaultPrinter = "PDF";
            Settings.Default.DefaultPrintFormat = "A5";
            Directory.CreateDirectory(PdfFolder);
            _client = new HubClient(program.InternalAddress + "signalr", Hub);
        }

        [Theory]
        [InlineData("formula", "Base|100.00 g|T1 White|60.5g|100.0g|Red Bright red|R1|OEM|Dec 01, 2026|Base 1|Price 12.50", "{ color: 'Red', colorDescription: 'Bright red', productline: 'Base', codes: ['R1'], original: 'OEM', formulaDate: '2026-12-01', amount: 100, unit: 'g', tonerWeights: " + Weights + ", total: " + Total + ", layer: 'Base', layerNumber: 1, primer: 'P', showPrice: true, priceGroup: 'A', showLayerPrice: true, layerPrice: { label: 'Price', value: 12.5 } }")]
        [InlineData("distributor", "Mixed by: Shop, Dec 01, 2026|Red (Bright red)|R1|Batch: #B7|Base: P|Total: 100.00 g|Group: A|IM:", "{ color: 'Red', colorDescription: { description: 'Bright red' }, colorCodes: { codes: ['R1'] }, mixedBy: { name: 'Mixed by', shopName: 'Shop', mixedAt: '2026-12-01' }, formulaVersion: { name: 'Version', formulaVersionDate: '2026-12-01' }, productline: { name: 'Line', productLine: 'Base' }, batchNumber: { name: 'Batch', number: 'B7' }, layer: 'Base', layerNumber: 1, primer: 'P', totalPouredLiters: " + Total + ", priceGroup: { name: 'Group', group: 'A' }, imVersion: { name: 'IM' } }")]
        [InlineData("commercialproductformula", "1.00 l|Thinner|T1|60.5g|100.0g|Price 3.00", "{ description: 'Thinner', amount: 1, unit: 'l', componentWeights: " + Weights + ", total: " + Total + ", showPrice: true, price: { label: 'Price', value: 3 } }")]
        // The space before "Optimized" holds that line to its own start: nothing such as a "$" before it.
        [InlineData("mix", "Dec 01, 2026|Base|100.00 g|T1 White|60.5g|Total|100.0g|Red| Optimized Formula: hood-front|M1 #B7|WO1|SN3K, AB-77|Price 12.50|Base 1", "{ color: 'Red', productline: 'Base', measurementName: 'hood-front', mixOriginName: 'Spectro scan', isOptimized: true, codes: ['SN3K', 'AB-77'], amount: 100, unit: 'g', tonerPoured: [{ toner: 'T1', description: 'White', weight: 60.5, unit: 'g' }], totalPoured: { toner: 'Total', weight: 100, unit: 'g' }, mix: 'M1', batchNumber: 'B7', mixDate: '12/01/2026 10:00:00', layer: 'Base', layerNumber: 1, isPrimer: false, showLayerPrice: true, layerPrice: { label: 'Price', value: 12.5 }, workOrderNumbers: ['WO1'], imVersion: { name: 'IM' } }")]
        [InlineData("ufiCode", "UFI: N1QV-R02E-F00K-3T6V|Mix: M1|Layer: Base|Total: 100.00|IM:", "{ Ufi: 'N1QV-R02E-F00K-3T6V', Mix: { Label: 'Mix', Value: 'M1' }, Layer: { Label: 'Layer', Value: 'Base' }, TotalAmount: { Label: 'Total', Amount: 100 }, UfiRules: [], ImVersion: { name: 'IM' } }")]
        public void LabelIsPrintedWhole(string labelType, string fields, string json)
        {
            // Counting the existing files lets the wait below detect a new one even when earlier
            // runs left PDFs in the folder.
            var printed = Directory.GetFiles(PdfFolder).Length;

            _client.Invoke(Hub, "Print", "shop", _client.ConnectionId, json, labelType);

            Assert.True(SpinWait.SpinUntil(() => Directory.GetFiles(PdfFolder).Length > printed, 20000), "no PDF");
            // The newest file by write time is taken as this test's job.
            var pdf = Directory.GetFiles(PdfFolder).OrderBy(File.GetLastWriteTimeUtc).Last();
            var text = "";
            // The printer may still be writing the file.
            SpinWait.SpinUntil(() => (text = PdfText(pdf)).Length > 0, 10000);
            // fields is split on '|', and every piece must appear in the normalized text; for
            // example, T1's weight 60.5 with unit g is expected as "60.5g".
            Assert.All(fields.Split('|'), field => Assert.Contains(field, text));
        }

        private static string PdfText(string pdf)
        {
            // With "-" as the output, pdftotext writes the text to standard output. The path is
            // quoted so that spaces survive.
            using (var pdftotext = Process.Start(new ProcessStartInfo("pdftotext", $"\"{pdf}\" -") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                var text = pdftotext.StandardOutput.ReadToEnd();
                // Output is read to the end before waiting, so a full pipe cannot block the
                // process.
                pdftotext.WaitForExit();
                // Collapses every run of whitespace, line breaks included, into one space, so a
                // field such as "Red Bright red" still matches across lines.
                return Regex.Replace(text, @"\s+", " ");
            }
        }

        [Fact]
        public void UnknownLabelTypeIsTakenForAFormulaAndBadDataIsReported()
        {
            string notified = null;
            // Keeps the text of the last NotifyTrayUIMessage. It is registered with this as
            // recipient so that Dispose can remove it.
            Messenger.Default.Register<NotifyTrayUIMessage>(this, m => notified = m.NotifyText);

            // No wait follows, so the tray message must be sent before the hub replies.
            _client.Invoke(Hub, "Print", "shop", _client.ConnectionId, "[]", "poster");

            Assert.Equal("An error occurred while processing the formula data", notified);
        }

        public void Dispose()
        {
            // Removes this recipient's handlers so they do not catch messages sent after the test
            // ends.
            Messenger.Default.Unregister(this);
            _client.Dispose();
        }
    }
}
