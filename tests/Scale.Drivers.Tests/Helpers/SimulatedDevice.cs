using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace Scale.Drivers.Tests.Helpers
{
    /// <summary>
    /// Starts a simulated device from stubs/ (copied to the test output folder) and ends it on Dispose.
    /// </summary>
    internal sealed class SimulatedDevice : IDisposable
    {
        private readonly Process _process;

        /// <summary>The test assembly's folder (the test host's base directory may be another one).</summary>
        public static string OutputPath(string relative) =>
            Path.Combine(Path.GetDirectoryName(typeof(SimulatedDevice).Assembly.Location), relative);

        public static string StubPath(string relative) => OutputPath(Path.Combine("stubs", relative));

        public SimulatedDevice(string fileName, string arguments)
        {
            _process = Process.Start(new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
        }

        /// <summary>Next line the device prints, or a TimeoutException.</summary>
        public string ReadLine(int timeoutMs = 5000)
        {
            Task<string> line = _process.StandardOutput.ReadLineAsync();
            if (!line.Wait(timeoutMs))
            {
                throw new TimeoutException("simulated device did not answer");
            }

            return line.Result ?? throw new InvalidOperationException("simulated device ended");
        }

        /// <summary>Sends an operator command and returns the device's answer.</summary>
        public string Send(string command)
        {
            _process.StandardInput.WriteLine(command);
            _process.StandardInput.Flush();
            return ReadLine();
        }

        public void Dispose()
        {
            if (!_process.HasExited)
            {
                _process.Kill();
                _process.WaitForExit(2000);
            }

            _process.Dispose();
        }
    }
}
