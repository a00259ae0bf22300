/*
 * Drives the client-side InstrumentManagerProxy against the hub of the running program that
 * ProgramFixture hosts, and xUnit shares that fixture across every test in the class. The proxy is
 * used through static members, so its state outlives a single test. Each test therefore registers
 * a client, exercises worklist sync, instrument choice, notifications or hub events, and
 * unregisters at the end. The constructor holds every test back until the engine's drivers report
 * connected instruments. Dispose drops the Messenger subscriptions a test made with this instance
 * as recipient.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Helpers;
using AN.InstrumentManager.Common.Proxies;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.Messages;
using GalaSoft.MvvmLight.Messaging;
using SELROTEC.DDC.Fractal;
using Xunit;

namespace AN.InstrumentManager.UI.Tests
{
    /// <summary>
    /// A client program's InstrumentManagerProxy (AN.InstrumentManager.Common) against the running program's InstrumentManagerHub.
    /// </summary>
    public class ProxyTests : IClassFixture<ProgramFixture>, IDisposable
    {
        private readonly ProgramFixture _program;

        public ProxyTests(ProgramFixture program)
        {
            _program = program;
            // Waits up to 15 s until exactly four drivers each have at least one connected
            // instrument. ToArray takes a snapshot because the lists fill in the background, and
            // null entries are skipped.
            Assert.True(SpinWait.SpinUntil(() => _program.Engine.GetDrivers().Count(d => d.Instruments.ToArray().Any(i => i != null && i.IsConnected)) == 4, 15000));
        }

        [Fact]
        public void RegisteredClientSyncsWorklistsChoosesTheInstrumentAndNotifies()
        {
            ClientRegistrationData registration = null;
            var registrations = 0;
            // The assertions right after read registration without waiting, so they rely on the
            // callback having run by the time Register returns.
            InstrumentManagerProxy.Register("shop", "en-US", data => { registration = data; Interlocked.Increment(ref registrations); }, _program.BaseAddress);
            Assert.Contains("Sartorius RENNEDOR Vision", registration.Drivers.Select(d => d.Name));

            var worklist = new Worklist { WorklistName = "Shop", WorklistRecords = new List<WorklistRecord> { new WorklistRecord { WorklistRecordID = 1, Name = "Green" } } };
            SyncWorklistData set = null;
            // SetWorklist answers with the serial number of the instrument that took the worklist,
            // and the simulated AMV holds the record at once.
            InstrumentManagerProxy.SetWorklist("AutomatchicVision", worklist, data => set = data);
            Assert.Equal("AMV-1001", set.SerialNumber);
            Assert.Equal("Green", _program.Amv.Worklist.Records.First().Name);

            _program.Amv.Measure("Green");
            SyncWorklistData got = null;
            InstrumentManagerProxy.GetWorklist("AutomatchicVision", data => got = data);
            Assert.True(got.Worklist.WorklistRecords.Single(r => r.Name == "Green").Measured);

            var chosen = new ConcurrentQueue<Tuple<string, Exception>>();
            // These callbacks are awaited by polling, so results go into a ConcurrentQueue. A
            // known serial comes back with a null exception and an unknown one with an exception
            // set.
            InstrumentManagerProxy.SetActiveInstrument("Fractal", "FR-1001", (serial, e) => chosen.Enqueue(Tuple.Create(serial, e)));
            InstrumentManagerProxy.SetActiveInstrument("Fractal", "FR-9999", (serial, e) => chosen.Enqueue(Tuple.Create(serial, e)));
            Assert.True(SpinWait.SpinUntil(() => chosen.Count == 2, 10000));
            Assert.Null(chosen.Single(c => c.Item1 == "FR-1001").Item2);
            Assert.NotNull(chosen.Single(c => c.Item1 == "FR-9999").Item2);

            NotifyTrayUIMessage notified = null;
            Messenger.Default.Register<NotifyTrayUIMessage>(this, m => notified = m);
            // Passing true is what yields the Error level asserted below.
            InstrumentManagerProxy.ShowNotification("Mix saved", true);
            Assert.Equal("Mix saved", notified.NotifyText);
            Assert.Equal(EventLogEntryType.Error, notified.NotifyLevel);
            // One registration, one callback.
            Assert.Equal(1, registrations);

            InstrumentManagerProxy.UnregisterClient();
        }

        [Fact]
        public void ConnectionChangesAndTheProgramsCloseReachTheClient()
        {
            InstrumentManagerProxy.Register("shop", "en-US", null, _program.InternalAddress);
            var changed = new ConcurrentQueue<string>();
            var closed = false;
            // The handlers are kept in locals so the finally block can remove them from the
            // proxy's static events.
            EventHandler<ProxyEventArgs<JsonInstrument>> onChanged = (s, e) => changed.Enqueue(e.Argument.SerialNumber);
            EventHandler onClosed = (s, e) => closed = true;
            InstrumentManagerProxy.ConnectionChanged += onChanged;
            InstrumentManagerProxy.InstrumentManagerClosed += onClosed;
            try
            {
                var fractal = DeviceManager.Attach("FR-1103");
                DeviceManager.Detach(fractal);
                // Attaching and detaching the device each raise ConnectionChanged, so the serial
                // shows up twice.
                Assert.True(SpinWait.SpinUntil(() => changed.Count(s => s == "FR-1103") == 2, 10000));

                SignalRLegacyHelper.StopServer(_program.Logger);
                Assert.True(closed);
            }
            finally
            {
                // Restarts the hub so later tests on the shared fixture can still connect.
                SignalRLegacyHelper.StartServer(_program.Logger);
                InstrumentManagerProxy.ConnectionChanged -= onChanged;
                InstrumentManagerProxy.InstrumentManagerClosed -= onClosed;
                InstrumentManagerProxy.UnregisterClient();
            }
        }

        [Fact]
        public void RegisterWithoutTheProgramFailsAsNotConnected()
        {
            // Assert.Throws matches the exact type, so Register must throw a plain Exception, not
            // a subclass.
            var error = Assert.Throws<Exception>(() => InstrumentManagerProxy.Register("shop", "en-US", null, "http://127.0.0.1:1/"));
            Assert.Equal(ResourceHelper.InstrumentManagerNotConnected, error.Message);
        }

        public void Dispose()
        {
            Messenger.Default.Unregister(this);
        }
    }
}
