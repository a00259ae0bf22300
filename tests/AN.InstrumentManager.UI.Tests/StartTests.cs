using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using AN.IM.Shared.Logger;
using AN.InstrumentManager.Common.Infos;
using AN.InstrumentManager.UI.Helpers;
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
            SimulatedInstrument.Add("AMV-0001");
            DeviceManager.Attach("FR-0001");

            Dependencies.InitializeDependencies();
            var logger = SimpleIoc.Default.GetInstance<ILogger>();
            SimpleIoc.Default.GetInstance<IStoreManager>().Dispatch(new AddRennedorConnectionAction("Vision", visionAddress));
            var engineUi = SimpleIoc.Default.GetInstance<IInstrumentEngineUiService>();

            SignalRLegacyHelper.StartServer(logger);
            OwinFactory.StartServer();
            engineUi.Initialize();

            var version = JObject.Parse(GetWithRetry(new Uri(SignalRServerInfo.Url).Port, "api/version"));
            Assert.Equal(FileVersionInfo.GetVersionInfo(typeof(Dependencies).Assembly.Location).FileVersion, (string)version["InstrumentManagerVersion"]);

            var categories = engineUi.GetInstrumentCategories().ToList();
            Assert.Contains(categories, c => c.Label == "Stub scale" || c.Instruments.Any());
            var labels = categories.SelectMany(c => c.Instruments.Select(i => c.Label)).ToList();
            Assert.Contains("Sartorius RENNEDOR Vision", labels);
            Assert.Contains("Fractal (USB)", labels);
            Assert.Equal(4, categories.Count(c => c.Instruments.Any()));
            Assert.True(engineUi.HasConnectedInstruments());

            SignalRLegacyHelper.StopServer(logger);
            OwinFactory.StopServer();
            engineUi.Deinitialize();

            Assert.Empty(engineUi.GetInstrumentCategories());
        }

        private string StartVisionScale()
        {
            var script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stubs", "rennedor-vision", "vision_scale.py");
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
        }
    }
}
