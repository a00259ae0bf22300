using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using AN.IM.Shared.Logger;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.Infos;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.InstrumentEngine;
using AN.InstrumentManager.UI.InstrumentEngine.UI;
using AN.InstrumentManager.UI.Owin;
using AN.InstrumentManager.UI.Properties;
using AN.InstrumentManager.UI.Stores;
using AN.InstrumentManager.UI.Stores.Instrument.Actions;
using ColorResearch.Drivers.AutomatchicVision;
using GalaSoft.MvvmLight.Ioc;
using Newtonsoft.Json.Linq;
using SELROTEC.DDC.Fractal;
using Xunit;

namespace AN.InstrumentManager.UI.Tests
{
    /// <summary>
    /// The program's start without the window: the services, both servers and the instrument
    /// engine, as MainView starts and stops them, with every device a stand-in on this machine.
    /// </summary>
    public class StartTests : IDisposable
    {
        private readonly string _dataHome = Path.Combine(Path.GetTempPath(), "im-start-" + Guid.NewGuid().ToString("N"));
        private Process _visionScale;
        private SimulatedInstrument _amv;
        private ICanConnect _fractal;

        public StartTests()
        {
            // The program keeps its store under the local application data folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
        }

        [Fact]
        public void ServersAndEngineStartListInstrumentsAndStop()
        {
            var visionAddress = StartVisionScale();
            Settings.Default.UseDisconnectedScale = true;
            Settings.Default.AMX_UseInstrument = false;
            _amv = SimulatedInstrument.Add("AMV-0001");
            _fractal = DeviceManager.Attach("FR-0001");

            SimpleIoc.Default.Reset();
            Dependencies.InitializeDependencies();
            var logger = SimpleIoc.Default.GetInstance<ILogger>();
            SimpleIoc.Default.GetInstance<IStoreManager>().Dispatch(new AddRennedorConnectionAction("Vision", visionAddress));
            var engineUi = SimpleIoc.Default.GetInstance<IInstrumentEngineUiService>();

            SignalRLegacyHelper.StartServer(logger);
            OwinFactory.StartServer();
            engineUi.Initialize();
            var engine = SimpleIoc.Default.GetInstance<IInstrumentEngine>();
            // No translation service here: the embedded default texts are taken.
            TaskHelper.Run(() => TranslationManager.Instance.InitializeTranslation(Settings.Default.WebApiUrl, Settings.Default.CurrentLocale, true)).Wait();

            var version = JObject.Parse(GetWithRetry(new Uri(SignalRServerInfo.Url).Port, "api/version"));
            Assert.Equal(FileVersionInfo.GetVersionInfo(typeof(Dependencies).Assembly.Location).FileVersion, (string)version["InstrumentManagerVersion"]);

            // The AMV SDK finds its instrument and the Vision scale answers its status in the background.
            Assert.True(SpinWait.SpinUntil(() => engine.GetDrivers().Count(d => d.Instruments.Any(i => i.IsConnected)) == 4, 5000));

            // The tray lists one category per driver that has instruments.
            var listed = engineUi.GetInstrumentCategories().Where(c => c.Instruments.Any()).Select(c => c.Label).ToList();
            Assert.Equal(4, listed.Count);
            Assert.Contains("Sartorius RENNEDOR Vision", listed);
            Assert.Contains("Fractal (USB)", listed);
            Assert.Equal(
                new[] { InstrumentType.Stub, InstrumentType.RENNEDORVisionScale, InstrumentType.Fractal, InstrumentType.AutomatchicVision }.OrderBy(t => t),
                engine.GetDrivers().Where(d => d.Instruments.Any(i => i.IsConnected)).Select(d => d.InstrumentType).OrderBy(t => t));
            var serials = engine.GetDrivers().SelectMany(d => d.Instruments).Select(i => i.SerialNumber).ToList();
            Assert.Contains("AMV-0001", serials);
            Assert.Contains("FR-0001", serials);
            Assert.Contains("VS-0001", serials);

            SignalRLegacyHelper.StopServer(logger);
            OwinFactory.StopServer();
            engineUi.Deinitialize();

            Assert.Empty(engine.GetDrivers());
        }

        private string StartVisionScale()
        {
            var script = Path.Combine(Path.GetDirectoryName(typeof(ProgramFixture).Assembly.Location), "stubs", "rennedor-vision", "vision_scale.py");
            _visionScale = Process.Start(new ProcessStartInfo("python3", script + " --serial VS-0001")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            var port = _visionScale.StandardOutput.ReadLineAsync();
            Assert.True(port.Wait(5000), "simulated Vision scale did not start");
            return "127.0.0.1:" + port.Result;
        }

        private static string GetWithRetry(int port, string path)
        {
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) })
            {
                for (var attempt = 0; ; attempt++)
                {
                    try
                    {
                        return client.GetStringAsync($"http://127.0.0.1:{port}/{path}").Result;
                    }
                    catch (AggregateException) when (attempt < 50)
                    {
                        // The web host starts on a thread of its own.
                        Thread.Sleep(100);
                    }
                }
            }
        }

        public void Dispose()
        {
            if (_visionScale != null && !_visionScale.HasExited)
            {
                _visionScale.Kill();
                _visionScale.WaitForExit(2000);
            }

            _visionScale?.Dispose();

            if (_amv != null)
            {
                SimulatedInstrument.Remove(_amv);
            }

            if (_fractal != null)
            {
                DeviceManager.Detach(_fractal);
            }

            if (Directory.Exists(_dataHome))
            {
                Directory.Delete(_dataHome, true);
            }
        }
    }
}
