/*
 * Calls the program's Web API over HTTP at the fixture's BaseAddress. It covers the settings
 * routes, printing to a PDF printer, the mix job queue on the simulated Vision scale, and spectro
 * worklist sync for the AMV, Fractal and AMX instruments. Send builds one request per call and
 * buffers the response, while Read asserts success and parses the body, so error statuses are
 * checked with Send alone. Settings a test changes are undone in finally blocks. Drivers reload in
 * the background, so WaitForReload and Instrument poll the engine until the expected driver or
 * connected instrument appears.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using AN.Drivers.Variable.Driver;
using AN.Drivers.Variable.Enums;
using AN.Drivers.Variable.Tests;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.UI.Properties;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AN.InstrumentManager.UI.Tests
{
    /// <summary>
    /// The program's Web API routes called over HTTP on the web host, as the web client calls them.
    /// </summary>
    public class WebApiTests : IClassFixture<ProgramFixture>
    {
        /// <summary>
        /// Folder where the PDF printer is expected to write its files: under HOME, or under /root
        /// when HOME is unset. The print tests count the .pdf files here.
        /// </summary>
        private static readonly string PdfFolder = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "/root", "PDF");
        private readonly ProgramFixture _program;

        public WebApiTests(ProgramFixture program)
        {
            _program = program;
        }

        [Fact]
        public void SettingsPatchIsSavedShownAndReloadsTheDrivers()
        {
            // Keeps the original scale settings token so the finally block can PATCH it back
            // unchanged.
            var settings = Read(Send(HttpMethod.Get, "api/settings"));
            var scale = settings["SerialScaleSettings"];
            Assert.False((bool)settings["Instruments"]["UseStub"]);
            Assert.Equal("Vision", (string)settings["Store"]["InstrumentStore"]["NamedScales"][0]["Name"]);
            try
            {
                // A patch that changes nothing is not saved.
                Read(Send(new HttpMethod("PATCH"), "api/settings", JObject.Parse("{ Instruments: { UseStub: false } }")));
                // The brand is sent in lower case and read back unchanged. Turning UseDisconnected
                // off swaps the stub for the MettlerBBA driver.
                Read(Send(new HttpMethod("PATCH"), "api/settings", JObject.Parse("{ SerialScaleSettings: { UseDisconnected: false, Brand: 'mettler' } }")));

                settings = Read(Send(HttpMethod.Get, "api/settings"));
                Assert.Equal("mettler", (string)settings["SerialScaleSettings"]["Brand"]);
                Assert.False((bool)settings["SerialScaleSettings"]["UseDisconnected"]);
                // WaitForReload waits for the new driver and lets the reload finish before the
                // stub's absence is checked.
                WaitForReload(InstrumentType.MettlerBBA, true);
                Assert.Null(_program.Engine.GetDriver(InstrumentType.Stub));
            }
            finally
            {
                // Wrapping the saved token under SerialScaleSettings restores every field the test
                // changed in one patch.
                Read(Send(new HttpMethod("PATCH"), "api/settings", new JObject { ["SerialScaleSettings"] = scale }));
                WaitForReload(InstrumentType.Stub, true);
            }
        }

        [Fact]
        public void PrintedImageAndSvgPagesComeOutOfThePrinter()
        {
            UsePdfPrinter(() =>
            {
                // A4 less 10 mm margins, in hundredths of an inch.
                var size = Read(Send(HttpMethod.Get, "api/print/pagesize"));
                // Each 10 mm margin is about 39 hundredths of an inch, so two margins take 78 off
                // each side. That leaves 826 - 78 = 748 wide and 1169 - 78 = 1091 high.
                Assert.Equal((826 - 78, 1169 - 78), ((int)size["SizeX"], (int)size["SizeY"]));

                // Counts files already present, so the wait works whatever earlier tests printed.
                var printed = Directory.GetFiles(PdfFolder, "*.pdf").Length;
                var page = Png();
                Read(Send(HttpMethod.Post, "api/print/page/img", new JObject { ["Orientation"] = "Portrait", ["PagesBase64"] = new JArray(page, page) }));
                // The two images in one request must yield two new PDF files.
                WaitForPdfs(printed + 2);

                var svg = "<svg xmlns='http://www.w3.org/2000/svg' width='200' height='100'><rect x='10' y='10' width='100' height='50' fill='black'/></svg>";
                Read(Send(HttpMethod.Post, "api/print/page/svg", new JObject { ["Orientation"] = "Landscape", ["SvgDocs"] = new JArray(svg) }));
                // The single SVG page brings the total to three new files.
                WaitForPdfs(printed + 3);
            });
        }

        [Fact]
        public void UnknownPrinterOrPageFormatIsNotFound()
        {
            UsePdfPrinter(() =>
            {
                // An unknown format alone makes the page size route answer 404, even with a valid
                // printer.
                Settings.Default.DefaultPrintFormat = "No such format";
                Assert.Equal(HttpStatusCode.NotFound, Send(HttpMethod.Get, "api/print/pagesize").StatusCode);
                Settings.Default.DefaultPrinter = "No such printer";
                // An unknown printer makes the image route answer 404 with this exact message
                // body.
                var response = Send(HttpMethod.Post, "api/print/page/img", new JObject { ["PagesBase64"] = new JArray(Png()) });
                Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
                Assert.Equal("Printer setup not found", response.Content.ReadAsStringAsync().Result);
            });
        }

        [Fact]
        public void MissingOrMalformedPagesAreBadRequests()
        {
            UsePdfPrinter(() =>
            {
                // A missing pages array and an entry that isn't image data are both 400. So are a
                // missing SVG array and an unparsable SVG document.
                Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Post, "api/print/page/img", new JObject()).StatusCode);
                Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Post, "api/print/page/img", new JObject { ["PagesBase64"] = new JArray("no picture") }).StatusCode);
                Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Post, "api/print/page/svg", new JObject()).StatusCode);
                Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Post, "api/print/page/svg", new JObject { ["SvgDocs"] = new JArray("<svg") }).StatusCode);
            });
        }

        [Fact]
        public void MixJobsAreQueuedOnTheVisionScaleAndTheirResultsReadAndCleared()
        {
            // Route prefix: the Vision scale type's name string and the connected instrument's Id,
            // each escaped as a path segment.
            var queue = "api/mixJobsQueue/" + Uri.EscapeDataString(InstrumentType.RENNEDORVisionScale.GetNameString()) + "/" + VisionId() + "/";
            var mixLog = JObject.Parse(@"{ Id: 'M7', Description: 'Red', Layers: [
                { Number: 1, UnitOfMeasure: 3, DesiredAmount: 0.5, Components: [ { Description: 'T100', TonerDescription: 'Black', DesiredAmount: 0.3 }, { Description: 'T200', TonerDescription: 'White', DesiredAmount: 0.2 } ] },
                { Number: 2, UnitOfMeasure: 3, DesiredAmount: 0.4, Components: [ { Description: 'T300', TonerDescription: 'Clear', DesiredAmount: 0.4 } ] },
                { Number: 21, UnitOfMeasure: 3, DesiredAmount: 0.4, Components: [ { Description: 'T400', TonerDescription: 'Grey', DesiredAmount: 0.4 } ] } ] }");

            // A created job and all three of its layers start in the Queued state.
            var queued = Read(Send(HttpMethod.Post, queue + "createFromMixLog", mixLog));
            Assert.Equal("Queued", Enum.GetName(typeof(AN.MM.Mix.Process.MixState), (int)queued["State"]));
            Assert.All(queued["Layers"], l => Assert.Equal((int)AN.MM.Mix.Process.MixLayerState.Queued, (int)l["State"]));

            // The operator weighs the first layer; the second is taken off the queue, and only it (not layer 21).
            _program.VisionScale.StandardInput.WriteLine("weigh");
            // The simulated scale writes ok to its standard output once it has weighed, and the
            // answer is awaited for at most 5 s.
            var answer = _program.VisionScale.StandardOutput.ReadLineAsync();
            Assert.True(answer.Wait(5000));
            Assert.Equal("ok", answer.Result);
            // Deleting by mix reference and layer number removes the one queued layer 2 and leaves
            // layer 21, which the last delete still finds.
            Assert.Equal(1, (int)Read(Send(HttpMethod.Delete, queue + "byMixLogReference/M7/layer/2")));

            var results = Read(Send(HttpMethod.Get, queue + "results"))["Results"];
            // The single result is the weighed first layer. Its Id is the mix Id M7 followed by
            // the layer number 1, and its total matches that layer's desired 0.5 to three
            // decimals.
            Assert.Equal("M71", (string)results.Single()["Id"]);
            Assert.Equal(0.5, (double)results.Single()["Total"], 3);

            // Clearing results returns true and leaves an empty list. Layer 2 is already gone, so
            // a second delete finds 0.
            Assert.True((bool)Read(Send(HttpMethod.Delete, queue + "results")));
            Assert.Empty(Read(Send(HttpMethod.Get, queue + "results"))["Results"]);
            Assert.Equal(0, (int)Read(Send(HttpMethod.Delete, queue + "byMixLogReference/M7/layer/2")));
            Assert.Equal(1, (int)Read(Send(HttpMethod.Delete, queue + "byMixLogReference/M7/layer/21")));
        }

        [Fact]
        public void AmvAndFractalWorklistsAreSyncedAndTheirMeasurementsComeBack()
        {
            var amv = Instrument(InstrumentType.AutomatchicVision, "AMV-1001");
            // The first sync posts a Blue record and gets back no records, because nothing has
            // been measured yet.
            Assert.Empty(Sync(InstrumentType.AutomatchicVision, amv, "Blue")["Worklist"]["WorklistRecords"]);
            _program.Amv.Measure("Blue");
            // A sync with no names posts an empty worklist and returns the measured records along
            // with the instrument's serial number.
            var synced = Sync(InstrumentType.AutomatchicVision, amv);
            Assert.Equal("AMV-1001", (string)synced["SerialNumber"]);
            var measured = synced["Worklist"]["WorklistRecords"];
            Assert.Equal("Blue", (string)measured.Single()["Name"]);
            Assert.Equal("AMV-1001", (string)measured.Single()["Measurement"]["SerialNumber"]);

            var fractal = Instrument(InstrumentType.Fractal, "FR-1001");
            Sync(InstrumentType.Fractal, fractal, "Red");
            _program.Fractal.Measure("Red");
            measured = Sync(InstrumentType.Fractal, fractal)["Worklist"]["WorklistRecords"];
            Assert.Equal("Red", (string)measured.Single()["Name"]);
            Assert.True((bool)measured.Single()["Measured"]);
        }

        [Fact]
        public void AmxWorklistIsSyncedAndItsMeasurementComesBack()
        {
            // The simulated AMX is disposed only after the finally block has switched AMX off
            // again.
            using (var amx = new SimulatedAmx())
            {
                // Turning UseAMX on through the API makes the engine load the AutomatchicX driver
                // in the background.
                Read(Send(new HttpMethod("PATCH"), "api/settings", JObject.Parse("{ Instruments: { UseAMX: true } }")));
                try
                {
                    WaitForReload(InstrumentType.AutomatchicX, true);
                    // The instrument is plugged in: the port the system's scan would list, and its arrival.
                    PortScanner.Instance.AddOrUpdateSerialPort(amx.Port);
                    // PortsChanged is a static event whose backing delegate is private. Reflection
                    // reads that delegate and invokes it directly with an insertion of the AMX
                    // port, the arrival a system scan would report.
                    var arrival = (EventHandler<PortsChangedEventArgs>)typeof(PortScanner).GetField(nameof(PortScanner.PortsChanged), BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                    arrival(null, new PortsChangedEventArgs(EventType.Insertion, new[] { amx.Port }));
                    // Waits until the driver reports the instrument with this serial as connected
                    // and returns its Id.
                    var id = Instrument(InstrumentType.AutomatchicX, "AMX0012345");

                    Assert.Empty(Sync(InstrumentType.AutomatchicX, id, "Door")["Worklist"]["WorklistRecords"]);
                    // A separate connection to the simulated device does the measuring. It
                    // calibrates white first, then measures the Door record taken from the
                    // worklist the sync sent.
                    using (var driver = amx.Connect())
                    {
                        Assert.True(driver.CalibrateWhiteFirst());
                        driver.PerformWorklistMeasurement(driver.GetWorklistWithoutMeasurements().Single(r => r.Name == "Door").Id);
                    }

                    var measured = Sync(InstrumentType.AutomatchicX, id)["Worklist"]["WorklistRecords"].Single();
                    Assert.Equal("Door", (string)measured["Name"]);
                    Assert.True((bool)measured["Measured"]);
                }
                finally
                {
                    // Runs even after a failure, so the AMX driver is unloaded for other tests.
                    Read(Send(new HttpMethod("PATCH"), "api/settings", JObject.Parse("{ Instruments: { UseAMX: false } }")));
                    WaitForReload(InstrumentType.AutomatchicX, false);
                }
            }
        }

        [Fact]
        public void UnknownInstrumentTypeOrIdIsAnError()
        {
            var worklist = new JObject { ["WorklistRecords"] = new JArray() };
            // An unknown type name and an unknown instrument Id both give 500.
            Assert.Equal(HttpStatusCode.InternalServerError, Send(HttpMethod.Post, "api/spectroMeasurements/Spectro/1/sync", worklist).StatusCode);
            Assert.Equal(HttpStatusCode.InternalServerError, Send(HttpMethod.Post, "api/spectroMeasurements/Fractal/none/sync", worklist).StatusCode);
            // A scale is no spectrophotometer, nor a spectrophotometer a mix queue.
            Assert.Equal(HttpStatusCode.InternalServerError, Send(HttpMethod.Post, "api/spectroMeasurements/" + Uri.EscapeDataString(InstrumentType.RENNEDORVisionScale.GetNameString()) + "/" + VisionId() + "/sync", worklist).StatusCode);
            Assert.Equal(HttpStatusCode.InternalServerError, Send(HttpMethod.Get, "api/mixJobsQueue/Fractal/" + Instrument(InstrumentType.Fractal, "FR-1001") + "/results").StatusCode);
        }

        /// <summary>
        /// The drivers are reloaded in the background after a settings change: waits until the
        /// driver of the type is there (or gone), then for the engine's lock the reload holds.
        /// </summary>
        private void WaitForReload(InstrumentType type, bool present)
        {
            Assert.True(SpinWait.SpinUntil(() => (_program.Engine.GetDriver(type) != null) == present, 10000));
            _program.Engine.InitializeDrivers();
        }

        private string VisionId() => Instrument(InstrumentType.RENNEDORVisionScale, "VS-1001");

        private string Instrument(InstrumentType type, string serialNumber)
        {
            string id = null;
            // The null-conditional chain keeps polling while the driver is not loaded or the
            // instrument not connected yet. The assignment inside the lambda carries the found Id
            // out.
            Assert.True(SpinWait.SpinUntil(() => (id = _program.Engine.GetDriver(type)?.Instruments.FirstOrDefault(i => i.SerialNumber == serialNumber && i.IsConnected)?.Id) != null, 10000));
            return id;
        }

        private JToken Sync(InstrumentType type, string id, params string[] names)
        {
            // Records get WorklistRecordID 1, 2 and so on in the order of the names, all with the
            // same make, color code and coarseness. With no names the records array is empty.
            var worklist = new JObject
            {
                ["WorklistName"] = "Shop",
                ["WorklistRecords"] = new JArray(names.Select((n, i) => new JObject { ["WorklistRecordID"] = i + 1, ["Name"] = n, ["Carmake"] = "VW", ["ColorCode"] = "F3", ["Coarseness"] = 1 })),
            };
            // Both the type name and the Id are escaped as path segments.
            return Read(Send(HttpMethod.Post, "api/spectroMeasurements/" + Uri.EscapeDataString(type.GetNameString()) + "/" + Uri.EscapeDataString(id) + "/sync", worklist));
        }

        private static void UsePdfPrinter(Action action)
        {
            var settings = Settings.Default;
            // All six print settings are saved in one tuple and restored in the finally block,
            // even if the action throws.
            var saved = (settings.DefaultPrinter, settings.DefaultPrintFormat, settings.DefaultPrintMarginTop, settings.DefaultPrintMarginLeft, settings.DefaultPrintMarginBottom, settings.DefaultPrintMarginRight);
            (settings.DefaultPrinter, settings.DefaultPrintFormat) = ("PDF", "A4");
            // A margin of 10 on every side is what the page size test subtracts.
            settings.DefaultPrintMarginTop = settings.DefaultPrintMarginLeft = settings.DefaultPrintMarginBottom = settings.DefaultPrintMarginRight = 10;
            // Creating the folder up front keeps the file counts from failing on a missing
            // directory.
            Directory.CreateDirectory(PdfFolder);
            try
            {
                action();
            }
            finally
            {
                (settings.DefaultPrinter, settings.DefaultPrintFormat, settings.DefaultPrintMarginTop, settings.DefaultPrintMarginLeft, settings.DefaultPrintMarginBottom, settings.DefaultPrintMarginRight) = saved;
            }
        }

        private static void WaitForPdfs(int count)
        {
            Assert.True(SpinWait.SpinUntil(() => Directory.GetFiles(PdfFolder, "*.pdf").Length >= count, 30000), "no PDF came out of the printer");
        }

        private static string Png()
        {
            // Builds a 60 × 30 white PNG with a black rectangle, returned as base64 the way
            // PagesBase64 takes it.
            using (var image = new Bitmap(60, 30))
            using (var stream = new MemoryStream())
            {
                using (var graphics = Graphics.FromImage(image))
                {
                    graphics.Clear(Color.White);
                    graphics.FillRectangle(Brushes.Black, 5, 5, 50, 20);
                }

                image.Save(stream, ImageFormat.Png);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        private HttpResponseMessage Send(HttpMethod method, string path, JToken body = null)
        {
            // A new client per call with a 60 s timeout. Non-success statuses are returned rather
            // than thrown, so callers can check them.
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) })
            {
                var request = new HttpRequestMessage(method, _program.BaseAddress + path);
                if (body != null)
                {
                    request.Content = new StringContent(body.ToString(), Encoding.UTF8, "application/json");
                }

                var response = client.SendAsync(request).Result;
                // Buffering the body lets callers read it after the client is disposed at the end
                // of the using block.
                response.Content.LoadIntoBufferAsync().Wait();
                return response;
            }
        }

        private static JToken Read(HttpResponseMessage response)
        {
            var text = response.Content.ReadAsStringAsync().Result;
            // The failure message carries the status and the body text.
            Assert.True(response.IsSuccessStatusCode, response.StatusCode + ": " + text);
            // An empty body parses as null instead of failing.
            return text.Length == 0 ? null : JToken.Parse(text);
        }
    }
}
