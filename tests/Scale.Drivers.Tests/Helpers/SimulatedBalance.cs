/*
 * Each instance makes its own temporary folder and starts socat, which links a pseudo-terminal at
 * PortName and runs the Python simulator with the control file path. The constructor blocks until
 * both files exist. Operate sends single commands to the simulator through the control file.
 * Dispose ends socat before deleting the folder. The static constructor installs the native
 * redirection once, before any instance is used.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Scale.Drivers.Tests.Helpers
{
    /// <summary>
    /// The simulated Mettler balance (stubs/mettler/mettler_sim.py) behind a pseudo-terminal made by socat;
    /// PortName is the serial port the driver opens, Operate loads the pan or presses a key.
    /// </summary>
    internal sealed class SimulatedBalance : IDisposable
    {
        /// <summary>
        /// "__Internal" resolves the function from the running Mono runtime itself.
        /// </summary>
        [DllImport("__Internal")]
        private static extern void mono_dllmap_insert(IntPtr assembly, string dll, string func, string tdll, string tfunc);

        /// <summary>
        /// Runs once before the first instance, so the redirection is already in place when a
        /// driver opens PortName.
        /// </summary>
        static SimulatedBalance()
        {
            // Mono 6.8's SerialPort cannot open a pseudo-terminal: see stubs/monopty/monopty.c.
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", "set_signal",
                SimulatedDevice.OutputPath("libmonopty.so"), "set_signal");
        }

        /// <summary>
        /// A 32-hex-digit GUID keeps each instance's port link and control file apart from those of
        /// other tests.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "mettler-" + Guid.NewGuid().ToString("N"));
        private readonly string _control;
        private readonly SimulatedDevice _socat;

        public string PortName { get; }

        public SimulatedBalance(string options = "")
        {
            Directory.CreateDirectory(_folder);
            PortName = Path.Combine(_folder, "tty");
            _control = Path.Combine(_folder, "control");
            _socat = new SimulatedDevice("socat", $"PTY,link={PortName},raw,echo=0 " +
                $"\"EXEC:python3 {SimulatedDevice.StubPath("mettler/mettler_sim.py")} {_control} {options}\"");

            var watch = Stopwatch.StartNew();
            // Polls every 20 ms until socat has made the link and the simulator has created the
            // control file, giving up after 5 s.
            while (!File.Exists(PortName) || !File.Exists(_control))
            {
                if (watch.ElapsedMilliseconds > 5000)
                {
                    throw new TimeoutException("simulated balance did not start");
                }

                Thread.Sleep(20);
            }
        }

        public void Operate(string line)
        {
            // FileMode.Open requires the control file to exist already; disposing the writer
            // flushes and closes it after each command.
            using (var writer = new StreamWriter(new FileStream(_control, FileMode.Open, FileAccess.Write)))
            {
                writer.Write(line + "\n");
            }
        }

        public void Dispose()
        {
            // The process is ended first, so the link and control file are no longer in use when
            // the folder is deleted recursively.
            _socat.Dispose();
            Directory.Delete(_folder, true);
        }
    }
}
