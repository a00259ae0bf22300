/*
 * Exercises the tray's setup screens and menus by calling the engine, driver, store and helper
 * methods those screens call, against the one running program that the ProgramFixture class
 * fixture provides. All tests share that program, its static IoC container and Settings.Default.
 * So each test restores what it changes in a finally block: the COM-port settings, the discovery
 * service registration, instrument names, network adapter settings, the cache and messenger
 * registrations. Labels are compared through T, so the checks hold in the locale the fixture
 * loaded. Checks on instruments found in the background poll for up to 15 seconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.Caching;
using AN.InstrumentManager.UI.DeviceDiscovery;
using AN.InstrumentManager.UI.DeviceDiscovery.Models;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.InstrumentEngine.Drivers;
using AN.InstrumentManager.UI.Messages;
using AN.InstrumentManager.UI.Properties;
using AN.InstrumentManager.UI.Stores;
using AN.InstrumentManager.UI.Stores.Extensions;
using ColorResearch.Drivers.AutomatchicVision;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Scale.Drivers.Tests.Helpers;
using Xunit;

namespace AN.InstrumentManager.UI.Tests
{
    /// <summary>
    /// The tray window's setup screens and menus, through the engine, drivers, store and helpers they
    /// call, in the running program (the window itself is WPF and can't run here).
    /// </summary>
    public class ScreenTests : IClassFixture<ProgramFixture>
    {
        private readonly ProgramFixture _program;

        public ScreenTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>
        /// Looks a key up the way the tray does, so labels are compared in the loaded locale.
        /// </summary>
        private static string T(string key) => TranslationManager.Translate(key);

        /// <summary>
        /// Asks the engine on each call instead of caching the driver, because changing the
        /// COM-port config replaces the drivers. It returns null when no driver of that type
        /// exists, as the asserts after each switch expect.
        /// </summary>
        private IInstrumentDriver Driver(InstrumentType type) => _program.Engine.GetDriver(type);

        [Fact]
        public void ComPortSetup_SavesBrandAndPort_RebuildsTheScaleDriver_DisconnectedGivesTheStub()
        {
            // Records the engine UI events in the order they fire while the scale driver is
            // rebuilt.
            var events = new List<string>();
            Action cleared = () => events.Add("cleared"), updated = () => events.Add("updated");
            // Subscribed before the change so that the rebuild's events are caught. They are
            // unsubscribed in finally because the engine UI outlives this test.
            _program.EngineUi.OnInstrumentsCleared += cleared;
            _program.EngineUi.OnInstrumentsUpdated += updated;
            try
            {
                // The screen is offered on the Options menu and on the scale's category.
                Assert.Contains(_program.EngineUi.GetOptionMenuItems(), m => m.Label == T(TranslationKeys.MenuOptionsComPort));
                // The simulated balance supplies a real port name and is disposed before the final
                // asserts, which expect the stub scale again.
                using (var balance = new SimulatedBalance())
                {
                    // What ComPortSetup's Confirm calls: the stub scale driver hands it to the engine.
                    ((ISerialMixInstrumentDriver)Driver(InstrumentType.Stub)).SetComPortConfig(false, "Mettler", balance.PortName);

                    // The call stores the brand, the disconnected flag (false here) and the port
                    // in Settings before the engine rebuilds the scale driver.
                    Assert.Equal(("Mettler", false, balance.PortName), (Settings.Default.ScaleBrand, Settings.Default.UseDisconnectedScale, Settings.Default.RENNEDOR_ComPort));
                    Assert.Null(Driver(InstrumentType.Stub));
                    var mettler = Driver(InstrumentType.MettlerBBA);
                    // Copies the list with ToArray and skips null entries before checking
                    // IsConnected, and gives up after 15 seconds.
                    Assert.True(SpinWait.SpinUntil(() => mettler.Instruments.ToArray().Any(i => i != null && i.IsConnected), 15000));
                    // Distinct keeps the first occurrence of each entry. A sequence such as
                    // cleared, updated, updated becomes cleared, updated, so this checks that a
                    // clear came first and that only these two kinds fired.
                    Assert.Equal(new[] { "cleared", "updated" }, events.Distinct());
                    var category = _program.EngineUi.GetInstrumentCategories().Single(c => c.Label == mettler.DisplayName);
                    // A connected serial scale's category offers exactly one action, the COM-port
                    // screen.
                    Assert.Equal(T(TranslationKeys.MenuOptionsComPort), category.MenuActions.Single().Label);

                    // The "unconnected" entry (empty port) brings back the stub scale.
                    ((ISerialMixInstrumentDriver)mettler).SetComPortConfig(true, "Mettler", string.Empty);
                }

                // The disconnected flag is back on once the empty port is saved, and the engine
                // again holds only the stub driver.
                Assert.True(Settings.Default.UseDisconnectedScale);
                Assert.Null(Driver(InstrumentType.MettlerBBA));
                Assert.NotNull(Driver(InstrumentType.Stub));
            }
            finally
            {
                _program.EngineUi.OnInstrumentsCleared -= cleared;
                _program.EngineUi.OnInstrumentsUpdated -= updated;
                // Restores the disconnected default through the engine even if an assert failed,
                // so later tests find the stub scale.
                _program.Engine.SetComPortConfig(true, "Sartorius", string.Empty);
            }
        }

        [Fact]
        public async Task VisionSetup_AddEditRemoveByIp_KeptInTheStoreFile_ListedByTheDriver()
        {
            var driver = (RENNEDORVisionDriver)Driver(InstrumentType.RENNEDORVisionScale);
            var store = SimpleIoc.Default.GetInstance<IStoreManager>();
            // A second scale process with its own address, which the edited entry points to. It is
            // killed in finally.
            var scale = ProgramFixture.StartVisionScale(out var address);
            try
            {
                // Add device (the category's action and the Options entry open the same screen).
                Assert.Contains(_program.EngineUi.GetOptionMenuItems(), m => m.Label == T(TranslationKeys.MenuOptionsRENNEDORSetup));
                await driver.AddManualDevice("Bench", "127.0.0.1:9");
                var added = store.GetStore().InstrumentStore.GetRennedorVisionInstruments().Single(x => x.Name == "Bench");
                // Manually added entries are stored with the given address and IsDiscovered false.
                Assert.Equal(("127.0.0.1:9", false), (added.TcpAddress, added.IsDiscovered));
                var id = added.Id.Value;

                // Edit: new name and the address of a second simulated scale, which the driver then reaches.
                await driver.EditManualDevice(id, "Bench 2", address);
                // The driver identifies a manual entry by the string form of its store Guid.
                var instrument = driver.Instruments.Cast<InstrumentEngine.Instruments.RENNEDORVisionInstrument>().Single(i => i.Id == id.ToString());
                // IsConnected true shows that the driver reached the second scale at the new
                // address.
                Assert.Equal(("Bench 2", address, true), (instrument.Name, instrument.TcpAddress, instrument.IsConnected));
                var actions = _program.EngineUi.GetInstrumentCategories().Single(c => c.Label == driver.DisplayName)
                    .Instruments.Single(i => i.Id == id.ToString()).MenuActions.Select(a => a.Label);
                // A manual entry offers exactly Edit and then Remove, in that order.
                Assert.Equal(new[] { T(TranslationKeys.Edit), T(TranslationKeys.Remove) }, actions);
                // A manual connection is renamed through Edit only.
                await Assert.ThrowsAsync<NotSupportedException>(() => driver.RenameInstrument(id.ToString(), "X"));

                // The connected scale stays chosen when another one fails to answer, and the driver
                // moves off a chosen scale only when it is not connected.
                await driver.AddManualDevice("Dead", "127.0.0.1:9");
                // Refreshing the list while the new entry gets no answer keeps the same instrument
                // object active.
                driver.GetInstruments();
                Assert.Same(instrument, driver.ActiveInstrument);
                var deadId = driver.Instruments.Single(i => i.Name == "Dead").Id;
                // Choosing the entry that gets no answer and refreshing again must end on a
                // connected instrument.
                driver.SetActiveInstrument(deadId);
                driver.GetInstruments();
                Assert.True(driver.ActiveInstrument.IsConnected);
                // The extra entry is deleted so that it does not show up in the restart check or
                // in later tests.
                await driver.DeleteManualDevice(Guid.Parse(deadId));

                // After a restart the driver builds it again from the store file.
                using (var restarted = new RENNEDORVisionDriver(_program.Logger))
                {
                    Assert.Contains(restarted.Instruments, i => i.Id == id.ToString() && i.Name == "Bench 2" && ((InstrumentEngine.Instruments.RENNEDORVisionInstrument)i).TcpAddress == address);
                }

                await driver.DeleteManualDevice(id);
                Assert.DoesNotContain(driver.Instruments, i => i.Id == id.ToString());
                // Removal clears both the driver's list and the store, checked by Id and by the
                // edited name.
                Assert.DoesNotContain(store.GetStore().InstrumentStore.GetRennedorVisionInstruments(), x => x.Id == id || x.Name == "Bench 2");
            }
            finally
            {
                scale.Kill();
                scale.WaitForExit(2000);
                scale.Dispose();
            }
        }

        /// <summary>A discovery service that reports one device, for a Vision scale found on the network.</summary>
        private sealed class OneDeviceDiscovery : IDiscoveryService
        {
            /// <summary>
            /// Set in the object initializer. The events ignore subscribers, so the driver only
            /// ever sees this device as already found.
            /// </summary>
            public DeviceAbstraction Device;

            public IEnumerable<DeviceAbstraction> GetPreviousFoundDevices() => new[] { Device };

            public event Action<DeviceAbstraction> NewDeviceDiscovered { add { } remove { } }

            public event Action<DeviceAbstraction> DeviceLost { add { } remove { } }

            public void Dispose()
            {
            }
        }

        [Fact]
        public async Task VisionSetup_DiscoveredScaleIsListed_RenamedInTheStore_KeepsItsNameWhenFoundAgain()
        {
            var discovery = new OneDeviceDiscovery
            {
                Device = new DeviceAbstraction { UrlBase = new Uri("http://127.0.0.2/"), DeviceManufacturer = "Sartorius", DeviceModelName = "RENNEDOR.Vision", DeviceSerialNumber = "VS-3003" },
            };
            // The registration is removed first so that Register installs this factory in place of
            // the program's.
            SimpleIoc.Default.Unregister<IDiscoveryService>();
            SimpleIoc.Default.Register<IDiscoveryService>(() => discovery);
            try
            {
                // Built after the swap, so this driver's discovery comes from OneDeviceDiscovery.
                using (var driver = new RENNEDORVisionDriver(_program.Logger))
                {
                    // Discovered scales are known by their serial number (the Id) until they answer.
                    var found = driver.Instruments.Cast<InstrumentEngine.Instruments.RENNEDORVisionInstrument>().Single(i => i.Id == "VS-3003");
                    Assert.Equal(("RENNEDOR.Vision-VS-3003", "127.0.0.2", true), (found.Name, found.TcpAddress, found.IsDiscovered));

                    Assert.True(await driver.RenameInstrument("VS-3003", "Booth"));
                    // Renaming returns false for a serial the driver does not list.
                    Assert.False(await driver.RenameInstrument("VS-0000", "Nobody"));
                    var named = SimpleIoc.Default.GetInstance<IStoreManager>().GetStore().InstrumentStore.GetRennedorVisionInstruments().Single(x => x.SerialNumber == "VS-3003");
                    // The rename is kept in the store against the serial, still marked as
                    // discovered.
                    Assert.Equal(("Booth", true), (named.Name, named.IsDiscovered));
                }

                // Found again after a restart, it keeps the name kept in the store.
                using (var restarted = new RENNEDORVisionDriver(_program.Logger))
                {
                    Assert.Equal("Booth", restarted.Instruments.Single(i => i.Id == "VS-3003").Name);
                    // The driver looks the name up before it stores a discovered scale, so it is stored once.
                    Assert.Single(SimpleIoc.Default.GetInstance<IStoreManager>().GetStore().InstrumentStore.NamedScales, x => x.SerialNumber == "VS-3003");
                }
            }
            finally
            {
                // Restores the program's own discovery service so that later tests use it.
                SimpleIoc.Default.Unregister<IDiscoveryService>();
                SimpleIoc.Default.Register<IDiscoveryService>(() => DiscoveryService.Instance);
            }
        }

        /// <summary>
        /// Waits up to 15 seconds for the SDK to report AMV-1001 and returns the driver with that
        /// instrument. Single fails if the serial is listed twice.
        /// </summary>
        private AutomatchicVisionDriver Amv(out IInstrument instrument)
        {
            var amv = (AutomatchicVisionDriver)Driver(InstrumentType.AutomatchicVision);
            Assert.True(SpinWait.SpinUntil(() => amv.Instruments.ToArray().Any(i => i?.SerialNumber == "AMV-1001"), 15000));
            instrument = amv.Instruments.Single(i => i.SerialNumber == "AMV-1001");
            return amv;
        }

        [Fact]
        public async Task Rename_SavesTheNameThroughInstrumentNameHelper_TheTrayListsIt()
        {
            var amv = Amv(out var instrument);
            try
            {
                Assert.True(await amv.RenameInstrument(instrument.Id, "Left booth"));
                // An unknown instrument Id makes the rename return false.
                Assert.False(await amv.RenameInstrument("no-such-id", "Nobody"));

                // The name is stored under the serial and the instrument type, which is where the
                // tray reads it.
                Assert.Equal("Left booth", InstrumentNameHelper.GetInstrumentName("AMV-1001", InstrumentType.AutomatchicVision));
                var listed = _program.EngineUi.GetInstrumentCategories().Single(c => c.Label == amv.DisplayName).Instruments.Single(i => i.Id == instrument.Id);
                // EndsWith is used because the tray label puts other text before the name.
                Assert.EndsWith("Left booth", listed.Label);
                Assert.Contains(T(TranslationKeys.Rename), listed.MenuActions.Select(a => a.Label));
            }
            finally
            {
                // Clears the name even after a failed assert, so other tests see the default
                // label.
                InstrumentNameHelper.ClearInstrumentName("AMV-1001", InstrumentType.AutomatchicVision);
            }
        }

        [Fact]
        public void AmvSetup_WifiOverUsb_AwakeTime_NetworkAdapterSetting()
        {
            var amv = Amv(out var instrument);
            var listed = _program.EngineUi.GetInstrumentCategories().Single(c => c.Label == amv.DisplayName).Instruments.Single(i => i.Id == instrument.Id);
            // The AMV instrument offers exactly these three actions, in this order.
            Assert.Equal(new[] { T(TranslationKeys.Rename), T(TranslationKeys.SetWifiNetwork), T(TranslationKeys.SetAwakeTime) }, listed.MenuActions.Select(a => a.Label));
            Assert.Contains(_program.EngineUi.GetOptionMenuItems(), m => m.Label == T(TranslationKeys.MenuOptionsNetwork));

            // WifiSetupView's Apply.
            amv.SetActiveInstrument(instrument.Id);
            Assert.True(amv.SetupWifi(EnumCountries.Germany, true));
            // The simulated instrument records the country it received, which confirms the setting
            // reached it.
            Assert.Equal(EnumCountries.Germany, _program.Amv.WifiCountry);

            // AMVAwakeTimeConfig: minutes shown, seconds sent.
            Assert.True(amv.SetSwitchOffTime(15 * 60));
            Assert.Equal(15, amv.GetSwitchOffTime() / 60);

            // NetworkAdapterSetup lists the adapters the SDK finds; the AMV driver started afterwards
            // takes the saved one and still finds the instrument over USB.
            var adapter = NetworkAdapterHelper.GetNetworkAdapters().First();
            // The old values are saved so that finally can restore them for the shared program.
            var (oldId, oldUsbOnly) = (Settings.Default.AMV_DefaultNetworkAdaptorId, Settings.Default.AMV_OnlyUSBConnection);
            Settings.Default.AMV_DefaultNetworkAdaptorId = adapter.Id;
            Settings.Default.AMV_OnlyUSBConnection = false;
            try
            {
                // A new driver reads these settings when it is constructed. With USB-only off it
                // must still find AMV-1001 within 15 seconds.
                using (var networked = new AutomatchicVisionDriver(_program.Logger))
                {
                    Assert.True(SpinWait.SpinUntil(() => networked.Instruments.ToArray().Any(i => i?.SerialNumber == "AMV-1001"), 15000));
                }
            }
            finally
            {
                Settings.Default.AMV_DefaultNetworkAdaptorId = oldId;
                Settings.Default.AMV_OnlyUSBConnection = oldUsbOnly;
            }
        }

        [Fact]
        public void WorklistTree_ComesFromTheCache_SavedAndReadBack()
        {
            // Three records. Only the measured one has a coarseness of 3; -1 on the others keeps
            // the number out of their labels.
            var worklist = new Worklist
            {
                InstrumentID = "AMV-1001",
                WorklistRecords = new List<WorklistRecord>
                {
                    new WorklistRecord { Name = "Job10", Carmake = "Audi", Coarseness = 3, Measured = true },
                    new WorklistRecord { Name = "Job9", Carmake = "Fiat", Coarseness = -1 },
                    new WorklistRecord { Name = "Job20241231001", Carmake = "Kia", Coarseness = -1 },
                },
            };
            IMCache.Cache.AddWorklist(worklist, InstrumentType.AutomatchicVision, CacheKeys.WorklistInstrument);
            try
            {
                // The cache file is kept up to date; the next start reads it back.
                var saved = File.ReadAllText(DirectoryHelper.GetCacheFile());
                // After ClearCache the storage tree is empty, which shows the tree is built from
                // the cache alone.
                IMCache.Cache.ClearCache();
                Assert.Empty(_program.EngineUi.GetStorageItems());
                // The saved text is written back before Deserialize, so the read-back does not
                // depend on what ClearCache left in the file.
                File.WriteAllText(DirectoryHelper.GetCacheFile(), saved);
                IMCache.Cache.Deserialize();

                var tree = _program.EngineUi.GetStorageItems().Single();
                // The tree label ends with the instrument ID and the record count, 3.
                Assert.EndsWith("(AMV-1001) - 3", tree.Label);
                // Job9 is listed before Job10, so the digits are ordered as numbers rather than as
                // text. Only the measured record has its coarseness in the label and ShowImage
                // set.
                Assert.Equal(new[] { ("Job9 (Fiat)", false), ("Job10 (Audi, 3)", true), ("Job20241231001 (Kia)", false) }, tree.Items.Select(i => (i.Label, i.ShowImage)));
                // The tray icon takes its "_New" variant while an instrument worklist is cached.
                Assert.True(IMCache.Cache.HasWorklist(CacheKeys.WorklistInstrument));
            }
            finally
            {
                IMCache.Cache.ClearCache();
            }
        }

        [Fact]
        public void TrayIconAndBalloons_FollowTheMessagesMessageHelperSends()
        {
            // One list for all three message types keeps the order in which they were sent.
            var received = new List<object>();
            var recipient = new object();
            Messenger.Default.Register<NotifyTrayUIMessage>(recipient, received.Add);
            Messenger.Default.Register<SetTrayUIIconMessage>(recipient, received.Add);
            Messenger.Default.Register<UpdateMessage>(recipient, received.Add);
            try
            {
                MessageHelper.NotifyTrayUI("Sync", "done", EventLogEntryType.Information);
                MessageHelper.SetTrayUIIconSync();
                MessageHelper.ResetTrayUIIcon();
                MessageHelper.StartUpdate("2.0");

                // The notification was sent first, so it is at index 0. Its text joins the title,
                // a colon, a new line and the message.
                var notify = (NotifyTrayUIMessage)received[0];
                Assert.Equal(($"Sync:{Environment.NewLine}done", EventLogEntryType.Information), (notify.NotifyText, notify.NotifyLevel));
                // Setting the sync icon and then resetting it gives InSyncState true, then false.
                Assert.Equal(new[] { true, false }, received.OfType<SetTrayUIIconMessage>().Select(m => m.InSyncState));
                Assert.Equal("2.0", received.OfType<UpdateMessage>().Single().Version);
                // Green (not red) once an instrument is connected.
                Assert.True(SpinWait.SpinUntil(() => _program.EngineUi.HasConnectedInstruments(), 15000));
            }
            finally
            {
                // Removes every registration for this recipient, so later messages do not reach
                // the list.
                Messenger.Default.Unregister(recipient);
            }
        }
    }
}
