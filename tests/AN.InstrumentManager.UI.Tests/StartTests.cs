using System.Diagnostics;
using System.Linq;
using System.Threading;
using AN.InstrumentManager.Common.Enums;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AN.InstrumentManager.UI.Tests
{
    /// <summary>
    /// The program's start without the window: the services, both servers and the instrument
    /// engine, as MainView starts and stops them, with every device a stand-in on this machine.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void ServersAndEngineStartListInstrumentsAndStop()
        {
            InstrumentEngine.IInstrumentEngine engine;
            using (var program = new ProgramFixture())
            {
                engine = program.Engine;
                var version = JObject.Parse(program.Get("api/version"));
                Assert.Equal(FileVersionInfo.GetVersionInfo(typeof(Dependencies).Assembly.Location).FileVersion, (string)version["InstrumentManagerVersion"]);

                // The AMV SDK finds its instrument and the Vision scale answers its status in the background.
                Assert.True(SpinWait.SpinUntil(() => engine.GetDrivers().Count(d => d.Instruments.ToArray().Any(i => i != null && i.IsConnected)) == 4, 15000));

                // The tray lists one category per driver that has instruments.
                var listed = program.EngineUi.GetInstrumentCategories().Where(c => c.Instruments.Any()).Select(c => c.Label).ToList();
                Assert.Equal(4, listed.Count);
                Assert.Contains("Sartorius RENNEDOR Vision", listed);
                Assert.Contains("Fractal (USB)", listed);
                Assert.Equal(
                    new[] { InstrumentType.Stub, InstrumentType.RENNEDORVisionScale, InstrumentType.Fractal, InstrumentType.AutomatchicVision }.OrderBy(t => t),
                    engine.GetDrivers().Where(d => d.Instruments.Any(i => i.IsConnected)).Select(d => d.InstrumentType).OrderBy(t => t));
                var serials = engine.GetDrivers().SelectMany(d => d.Instruments).Select(i => i.SerialNumber).ToList();
                Assert.Contains("AMV-1001", serials);
                Assert.Contains("FR-1001", serials);
                Assert.Contains("VS-1001", serials);
            }

            // Stopping (Deinitialize's calls, in the fixture's Dispose) leaves the engine without drivers.
            Assert.Empty(engine.GetDrivers());
        }
    }
}
