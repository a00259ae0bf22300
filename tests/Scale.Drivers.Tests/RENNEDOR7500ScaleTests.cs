/*
 * Driver tests that run RENNEDOR7500Scale against the simulated scale. Sim_load puts a weight on
 * the pan, Sim_press_key presses a key, and Sim_target and Sim_tare read back what the driver set.
 * Weights and keys reach the driver asynchronously, so tests wait on events or poll Connected with
 * five-second limits. The static constructor puts the stub folder first on PATH before any test
 * runs. The last test builds RENNEDORConnector through its non-public constructor to check how
 * errors are reported.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using AN.MM.Scale.Shared.Model;
using RENNEDOR.V7500.Driver;
using Scale.Drivers.Tests.Helpers;
using Xunit;

namespace Scale.Drivers.Tests
{
    /// <summary>
    /// Runs against the simulated scale inside stubs/scal_cli (libscal_cli.so); Sim_* is the operator's side.
    /// </summary>
    public class RENNEDOR7500ScaleTests
    {
        /// <summary>
        /// These entry points share state with the scale the driver opens, so a load set here
        /// appears in the driver's readings.
        /// </summary>
        [DllImport("libscal_cli.so")] private static extern void Sim_load(double grams);
        [DllImport("libscal_cli.so")] private static extern void Sim_press_key(int code);
        [DllImport("libscal_cli.so")] private static extern double Sim_target();
        [DllImport("libscal_cli.so")] private static extern double Sim_tare();

        /// <summary>
        /// Key code passed to Sim_press_key; the driver must report it as ScaleButton.Confirm.
        /// </summary>
        private const int MemKey = 119;

        /// <summary>
        /// Runs once before any test, so every driver in this class finds the programs in the stub
        /// folder ahead of the system's on PATH.
        /// </summary>
        static RENNEDOR7500ScaleTests()
        {
            // The driver runs taskkill before opening the scale: the stand-in in stubs/scal_cli.
            Environment.SetEnvironmentVariable("PATH",
                SimulatedDevice.StubPath("scal_cli") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        [Fact]
        public void Connect_ReadsSerialNumberAndFirmware_ThenDisconnects()
        {
            Sim_load(0);
            // COM3 connects in these tests, whereas /dev/ttyS0 in the last test makes Connect
            // throw with ErrorCode -4.
            var scale = new RENNEDOR7500Scale("COM3");

            // Connect fills Info from the scale before returning true.
            Assert.True(scale.Connect());
            Assert.Equal("0037412345", scale.Info.SerialNumber);
            Assert.Equal("01-70-05", scale.Info.FirmwareVersion);

            scale.Disconnect();
            Assert.False(scale.Connected);
        }

        [Fact]
        public void Connect_EndsARunningSrvComFirst()
        {
            string folder = Path.Combine(Path.GetTempPath(), "srvcom-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // A copy of /bin/sleep named srvcom gives a running process with that name that would
            // otherwise live for 30 seconds.
            File.Copy("/bin/sleep", Path.Combine(folder, "srvcom"));
            try
            {
                using (var srvcom = Process.Start(Path.Combine(folder, "srvcom"), "30"))
                using (var scale = new RENNEDOR7500Scale("COM3"))
                {
                    Assert.True(scale.Connect());
                    // Exiting within five seconds, well short of the 30-second sleep, shows that
                    // Connect ended the process.
                    Assert.True(srvcom.WaitForExit(5000));
                }
            }
            finally
            {
                // Runs even when an assertion throws, removing the copied program together with
                // its folder.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TareAndSetWeight_SetTareAndTargetOnTheScale_ThatReadsAgainstTheTarget()
        {
            Sim_load(30);
            using (var scale = new RENNEDOR7500Scale("COM3"))
            using (var weighed = new ManualResetEventSlim())
            {
                // Tare is called without Connect, so the driver opens the connection itself, and
                // the simulator records the 30 g on the pan as tare.
                scale.Tare();
                Assert.Equal(30, Sim_tare());

                Sim_load(42.5);
                scale.SetWeight(5);
                // 42.5 g loaded minus the 30 g tare is 12.5 g net, and adding the 5 g asked for
                // gives a target of 17.5 g.
                Assert.Equal(17.5, Sim_target());

                // 2.5 g of the 5 g poured: the scale shows what remains.
                scale.WeightReceived += (s, e) => { if (e.Weight == -2.5) weighed.Set(); };
                // 45 g minus the tare is 15 g net, which is 2.5 g short of 17.5 g and is reported
                // as -2.5.
                Sim_load(45);
                Assert.True(weighed.Wait(5000));
            }
        }

        [Fact]
        public void PolledWeights_AreReported_AndMemKeyBecomesConfirm()
        {
            Sim_load(0);
            using (var scale = new RENNEDOR7500Scale("COM3"))
            using (var weighed = new ManualResetEventSlim())
            using (var confirmed = new ManualResetEventSlim())
            {
                scale.WeightReceived += (s, e) => { if (e.Weight == 12.5) weighed.Set(); };
                scale.ButtonPressed += (s, e) => { if (e.PressedButton == ScaleButton.Confirm) confirmed.Set(); };
                // The handlers are attached before Connect so that readings and key presses
                // arriving right after connecting are caught.
                Assert.True(scale.Connect());

                Sim_load(12.5);
                // No call asks for a weight; the 12.5 g arrives through the driver's own polling.
                Assert.True(weighed.Wait(5000));
                Sim_press_key(MemKey);
                Assert.True(confirmed.Wait(5000));
            }
        }

        [Fact]
        public void ScaleErrorWhileConnected_DropsTheConnection_SoTheNextCommandReconnects()
        {
            Sim_load(0);
            using (var scale = new RENNEDOR7500Scale("COM3"))
            {
                Assert.True(scale.Connect());
                // A negative load makes the simulator answer with an error, and the driver drops
                // the connection by itself, which the spin wait watches for.
                Sim_load(-5);
                Assert.True(SpinWait.SpinUntil(() => !scale.Connected, 5000));

                Sim_load(10);
                // Tare reconnects without an explicit Connect, and the 10 g tare shows that the
                // command reached the scale.
                scale.Tare();
                Assert.Equal(10, Sim_tare());
            }
        }

        [Fact]
        public void ScaleErrorReply_RaisesRENNEDORException()
        {
            Sim_load(-5);
            // The constructor is non-public, so the connector is built by reflection with the port
            // name as its only argument.
            using (var connector = (RENNEDORConnector)Activator.CreateInstance(typeof(RENNEDORConnector),
                       BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { "COM3" }, null))
            {
                // With -5 g loaded, the error reply to Tare surfaces as a RENNEDORException whose
                // message is Weight underflow.
                Assert.Equal("Weight underflow", Assert.Throws<RENNEDORException>(() => connector.Tare()).Message);
            }

            using (var connector = (RENNEDORConnector)Activator.CreateInstance(typeof(RENNEDORConnector),
                       BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { "/dev/ttyS0" }, null))
            {
                // On a port the simulator does not answer, Connect fails with ErrorCode -4.
                Assert.Equal(-4, Assert.Throws<RENNEDORException>(() => connector.Connect()).ErrorCode);
            }
        }
    }
}
