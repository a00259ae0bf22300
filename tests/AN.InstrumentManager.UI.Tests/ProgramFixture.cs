/*
 * Starts the whole program in-process for tests and shuts it down again. The constructor first
 * points user data at a fresh temporary folder, sets the scale settings, starts the Vision scale
 * process and attaches the AMV and Fractal devices. Only then does it reset the IoC container and
 * build the dependencies, so the services created there see those devices and settings. Next it
 * stores the Vision address, starts both servers and the engine UI, loads translations and blocks
 * until the web host answers. Dispose undoes these steps, then resets the container and deletes
 * the data folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using AN.IM.Shared.Logger;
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
using SELROTEC.DDC.Fractal;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AN.InstrumentManager.UI.Tests
{
    /// <summary>
    /// The program running without its window, as MainView starts it: the services, both servers and
    /// the engine, with the stub scale, an AMV and a Fractal from the SDK stand-ins and a simulated
    /// Vision scale. A test class that needs the running program takes it as its class fixture; the
    /// classes run one after another, so each starts and stops the program.
    /// </summary>
    public sealed class ProgramFixture : IDisposable
    {
        /// <summary>
        /// A new folder for each fixture, so each test class's program starts with no stored data;
        /// Dispose deletes it.
        /// </summary>
        private readonly string _dataHome = Path.Combine(Path.GetTempPath(), "im-program-" + Guid.NewGuid().ToString("N"));

        public ProgramFixture()
        {
            // Set before the container is built, so any data path the program resolves from this
            // variable points into _dataHome.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
            Settings.Default.UseDisconnectedScale = true;
            Settings.Default.AMX_UseInstrument = false;
            // The scale process must already be listening when its address is dispatched to the
            // store below.
            VisionScale = StartVisionScale(out var visionAddress);
            VisionAddress = visionAddress;
            Amv = SimulatedInstrument.Add("AMV-1001");
            Fractal = DeviceManager.Attach("FR-1001");

            // Test classes share the static container and run one after another, so registrations
            // left by the previous fixture are cleared before the dependencies are built again.
            SimpleIoc.Default.Reset();
            Dependencies.InitializeDependencies();
            Logger = SimpleIoc.Default.GetInstance<ILogger>();
            // Dispatched before EngineUi.Initialize starts the engine, so the Vision connection is
            // already in the store when the drivers are built.
            SimpleIoc.Default.GetInstance<IStoreManager>().Dispatch(new AddRennedorConnectionAction("Vision", VisionAddress));
            EngineUi = SimpleIoc.Default.GetInstance<IInstrumentEngineUiService>();
            SignalRLegacyHelper.StartServer(Logger);
            OwinFactory.StartServer();
            EngineUi.Initialize();
            Engine = SimpleIoc.Default.GetInstance<IInstrumentEngine>();
            // Blocks the constructor until translations are loaded, so the tests' translated label
            // lookups match what the tray shows.
            TaskHelper.Run(() => TranslationManager.Instance.InitializeTranslation(Settings.Default.WebApiUrl, Settings.Default.CurrentLocale, true)).Wait();
            // The first successful GET shows that the web host is up; Get retries while the host
            // is still starting.
            Get("api/version");
        }

        public ILogger Logger { get; }

        public IInstrumentEngine Engine { get; }

        public IInstrumentEngineUiService EngineUi { get; }

        public SimulatedInstrument Amv { get; }

        public SELROTEC.DDC.Fractal.Instruments.AM3Device Fractal { get; }

        public Process VisionScale { get; }

        public string VisionAddress { get; }

        /// <summary>The web host's base address on this machine (the port of SignalRServerInfo.Url).</summary>
        public string BaseAddress => $"http://127.0.0.1:{new Uri(SignalRServerInfo.Url).Port}/";

        /// <summary>The legacy SignalR server's base address (SignalRServerInfo.InternalUrl).</summary>
        public string InternalAddress => SignalRServerInfo.InternalUrl;

        /// <summary>GET on the web host, retried while the host starts on its own thread.</summary>
        public string Get(string path)
        {
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
            {
                // Attempts 0 to 49 that fail with an AggregateException sleep 100 ms and try
                // again. When attempt 50 fails, the filter is false and the exception propagates,
                // so a host that never starts fails the fixture after at least about five seconds.
                for (var attempt = 0; ; attempt++)
                {
                    try
                    {
                        // Calling .Result wraps a request failure or a timeout in an
                        // AggregateException, which is the only exception type the retry catches.
                        return client.GetStringAsync(BaseAddress + path).Result;
                    }
                    catch (AggregateException) when (attempt < 50)
                    {
                        Thread.Sleep(100);
                    }
                }
            }
        }

        internal static Process StartVisionScale(out string address)
        {
            var script = Path.Combine(Path.GetDirectoryName(typeof(ProgramFixture).Assembly.Location), "stubs", "rennedor-vision", "vision_scale.py");
            // Standard output is redirected so that the port line can be read below.
            var process = Process.Start(new ProcessStartInfo("python3", script + " --serial VS-1001")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            // The script's first output line is taken as its port. Wait(20000) limits the wait to
            // 20 seconds before giving up.
            var port = process.StandardOutput.ReadLineAsync();
            if (!port.Wait(20000))
            {
                throw new InvalidOperationException("simulated Vision scale did not start");
            }

            address = "127.0.0.1:" + port.Result;
            return process;
        }

        public void Dispose()
        {
            // The servers and the engine are stopped before the scale process and the devices they
            // talk to are removed.
            SignalRLegacyHelper.StopServer(Logger);
            OwinFactory.StopServer();
            EngineUi.Deinitialize();
            // The process is killed only while it still runs, and WaitForExit(2000) caps the wait
            // for it to end.
            if (!VisionScale.HasExited)
            {
                VisionScale.Kill();
                VisionScale.WaitForExit(2000);
            }

            VisionScale.Dispose();
            SimulatedInstrument.Remove(Amv);
            DeviceManager.Detach(Fractal);
            // Clears the container again so that the next fixture builds every service from
            // scratch.
            SimpleIoc.Default.Reset();
            if (Directory.Exists(_dataHome))
            {
                Directory.Delete(_dataHome, true);
            }
        }
    }
}
