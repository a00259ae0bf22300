using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using AN.Drivers.Variable.Driver;
using AN.Drivers.Variable.Info;

namespace AN.Drivers.Variable.Tests
{
    /// <summary>
    /// The simulated AMX (stubs/amx/amx_sim.py) behind a pseudo-terminal made by socat. The driver opens
    /// port "COMn" by name; Mono opens that name relative to the working folder, where the pty link is.
    /// Port stands for what the WMI scan would report for the instrument.
    /// </summary>
    public sealed class SimulatedAmx : IDisposable
    {
        [DllImport("__Internal")]
        private static extern void mono_dllmap_insert(IntPtr assembly, string dll, string func, string tdll, string tfunc);

        /// <summary>
        /// Where the test assembly was built (CodeBase, not a shadow copy), with the pty stand-in and the simulator.
        /// </summary>
        private static readonly string Folder = Path.GetDirectoryName(new Uri(typeof(SimulatedAmx).Assembly.CodeBase).LocalPath);

        private static int _nextPort = 100 + Process.GetCurrentProcess().Id % 30000;

        static SimulatedAmx()
        {
            // Mono 6.8's SerialPort cannot open a pseudo-terminal: see stubs/monopty/monopty.c.
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", "set_signal",
                Path.Combine(Folder, "libmonopty.so"), "set_signal");
        }

        private readonly Process _socat;
        private readonly string _link;

        public string StateFolder { get; } = Path.Combine(Path.GetTempPath(), "amx-" + Guid.NewGuid().ToString("N"));

        public ushort PortNumber { get; } = (ushort)Interlocked.Increment(ref _nextPort);

        internal SerialPortInfo Port => new SerialPortInfo
        {
            DeviceId = @"USB\VID_1FC9&PID_0094\AMX0012345",
            Name = $"USB Serial Device (COM{PortNumber})",
            Manufacturer = "Microsoft",
            Status = "OK"
        };

        /// <summary>
        /// The instrument clock starts in 1999.
        /// </summary>
        public SimulatedAmx() : this("--clock 946000000")
        {
        }

        internal SimulatedAmx(string options)
        {
            Directory.CreateDirectory(StateFolder);
            _link = Path.Combine(Environment.CurrentDirectory, "COM" + PortNumber);
            File.Delete(_link);
            var script = Path.Combine(Folder, "stubs", "amx", "amx_sim.py");
            _socat = Process.Start(new ProcessStartInfo("socat",
                $"PTY,link={_link},raw,echo=0 \"EXEC:python3 {script} {StateFolder} {options}\"") { UseShellExecute = false });
            var watch = Stopwatch.StartNew();
            while (!File.Exists(_link))
            {
                if (watch.ElapsedMilliseconds > 5000)
                    throw new TimeoutException("simulated AMX did not start");
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// A driver connected to the instrument the way the program finds it: by port number.
        /// </summary>
        public DriverAMX Connect()
        {
            PortScanner.Instance.AddOrUpdateSerialPort(Port);
            var driver = new DriverAMX();
            driver.Connect(driver.GetInstrument(PortNumber));
            return driver;
        }

        public void Dispose()
        {
            if (!_socat.HasExited)
            {
                _socat.Kill();
                _socat.WaitForExit(2000);
            }
            _socat.Dispose();
            File.Delete(_link);
            Directory.Delete(StateFolder, true);
        }
    }
}
