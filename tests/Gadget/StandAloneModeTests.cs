/*
 * Checks the stand-alone path, in which MainForm and BleDeviceManager take their devices from the
 * JSON list named by BLE_DEVICES_FILE. The tests cover how the list becomes rows and a tooltip,
 * and how file edits appear after a timer_ble tick. They also cover how a manager whose file
 * vanishes is replaced and recovers. The watcher handlers are fed duplicate, unnamed, removed and
 * stale events by hand. A display's battery reading is checked for each kind of entry.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using BatteryGadget;
using Windows.Devices.Enumeration;
using Xunit;

namespace Tests.Gadget
{
    public class StandAloneModeTests : IDisposable
    {
        /// <summary>
        /// Six entries, one for each filter case: two connected with levels, one not connected, one
        /// with an empty name, one at level 0 and one with no level. SettingsDialogTests reuses the
        /// list.
        /// </summary>
        internal const string Devices = @"[
  { ""id"": ""kb"", ""name"": ""Keyboard"", ""connected"": true, ""connectable"": true, ""level"": 80 },
  { ""id"": ""ms"", ""name"": ""Mouse"", ""connected"": true, ""connectable"": true, ""level"": 35 },
  { ""id"": ""hp"", ""name"": ""Headphones"", ""connected"": false, ""connectable"": true, ""level"": 60 },
  { ""id"": ""nn"", ""name"": """", ""connected"": true, ""connectable"": true, ""level"": 50 },
  { ""id"": ""pen"", ""name"": ""Pen"", ""connected"": true, ""connectable"": true, ""level"": 0 },
  { ""id"": ""belt"", ""name"": ""Belt"", ""connected"": true, ""connectable"": true }
]";

        /// <summary>
        /// Built per test instance and released by Dispose, so each test starts from the unedited
        /// list.
        /// </summary>
        private readonly EnvironmentFile devices = new EnvironmentFile("BLE_DEVICES_FILE", Devices);

        public void Dispose() => devices.Dispose();

        [Fact]
        public void DeviceFileBecomesRowsAndTooltipAndFollowsEdits()
        {
            Ui.Run(() =>
            {
                MainForm form = Gadget.Start();
                // The checking message shows straight after start, before the list has been read.
                Assert.Equal("Bluetooth Battery Gadget\r\nDevice Checking...", Gadget.Message(form));

                Ui.PumpUntil(() => Gadget.VisibleRows(form).Length > 0);
                // With default settings only Keyboard and Mouse become rows. The disconnected,
                // unnamed, zero-level and level-less entries stay out.
                Assert.Equal(new[] { "Keyboard 80%", "Mouse 35%" }, Gadget.RowTexts(form));
                // The tooltip gives each row as level, then name, with every line ending in CRLF.
                Assert.Equal("80% : Keyboard\r\n35% : Mouse\r\n", Gadget.Tooltip(form));

                // The unnamed device gets a name and the mouse goes away: both show at the next read.
                devices.Write(Devices.Replace(@"""name"": """"", @"""name"": ""Stylus""")
                    .Replace(@"{ ""id"": ""ms"", ""name"": ""Mouse"", ""connected"": true, ""connectable"": true, ""level"": 35 },", ""));
                Ui.Pump(3000);
                // The tick handler is called directly, so the edited file is read without waiting
                // out the timer's interval.
                Ui.Call(form, "timer_ble_Tick", null, EventArgs.Empty);
                // Stylus lands at index 1 because Mouse is removed and the formerly unnamed entry
                // now has a name and level 50.
                Ui.PumpUntil(() => Gadget.RowTexts(form)[1] == "Stylus 50%");
                Assert.Equal(new[] { "Keyboard 80%", "Stylus 50%" }, Gadget.RowTexts(form));
                // Height is a 6-pixel top, then each row plus a 6-pixel gap, then 2 pixels at the
                // bottom. With 20-pixel rows that is 6 + 26 × 2 + 2 = 60.
                Assert.Equal(6 + (Gadget.VisibleRows(form)[0].Height + 6) * 2 + 2, form.Height);

                form.Close();
                // Closing the form writes the settings file.
                Assert.True(File.Exists(Ui.SettingFile));
            });
        }

        [Fact]
        public void StoppedWatcherIsRestartedAndFindsTheDevicesAgain()
        {
            Ui.Run(() =>
            {
                MainForm form = Gadget.Start();
                Ui.PumpUntil(() => Gadget.VisibleRows(form).Length > 0);
                object manager = Ui.Get(form, "bleDeviceManager");

                // Once the file is moved away the form swaps in a new manager, and that manager
                // starts with no displays.
                File.Move(devices.Path, devices.Path + ".away");
                Ui.PumpUntil(() => Ui.Get(form, "bleDeviceManager") != manager);
                var restarted = (BleDeviceManager)Ui.Get(form, "bleDeviceManager");
                Assert.Empty(restarted.GetBluetoothLEDeviceDisplays());

                File.Move(devices.Path + ".away", devices.Path);
                // Five displays, not six, because the entry with an empty name never becomes one.
                Ui.PumpUntil(() => restarted.GetBluetoothLEDeviceDisplays().Length == 5);
                form.Close();
            });
        }

        /// <summary>
        /// Builds a DeviceInformation with only an id and a name, to feed the manager's handlers by
        /// hand.
        /// </summary>
        private static DeviceInformation Device(string id, string name) =>
            new DeviceInformation(new Windows.DeviceEntry { Id = id, Name = name });

        private static DeviceInformationUpdate Update(string id, string name) =>
            new DeviceInformationUpdate(new Windows.DeviceEntry { Id = id, Name = name });

        [Fact]
        public void ManagerKeepsEachIdOnceHoldsUnnamedDevicesAndIgnoresOldWatchers()
        {
            // Points the variable at a path with no file, so the handlers below see only the
            // hand-fed events.
            Environment.SetEnvironmentVariable("BLE_DEVICES_FILE", devices.Path + ".none");
            Ui.Run(() =>
            {
                var form = new System.Windows.Forms.Form();
                form.Show();
                bool restarted = false;
                var manager = new BleDeviceManager(form) { BleDevicesOnStop = () => restarted = true };
                manager.StartBleDeviceWatcher();
                // Events are sent with this watcher as sender, and the handlers compare it with
                // the manager's current one.
                object watcher = Ui.Get(manager, "deviceWatcher");
                Func<string[]> known = () => Array.ConvertAll(manager.GetBluetoothLEDeviceDisplays(), d => d.Name);

                Ui.Call(manager, "DeviceWatcher_Added", watcher, Device("a", "A"));
                // Adding id a twice still leaves one display.
                Ui.Call(manager, "DeviceWatcher_Added", watcher, Device("a", "A"));
                // An unnamed device is held back until an update gives it a name.
                Ui.Call(manager, "DeviceWatcher_Added", watcher, Device("b", ""));
                Assert.Equal(new[] { "A" }, known());

                // b shows once the update names it, after A.
                Ui.Call(manager, "DeviceWatcher_Updated", watcher, Update("b", "B"));
                Assert.Equal(new[] { "A", "B" }, known());
                Ui.Call(manager, "DeviceWatcher_Removed", watcher, Update("a", "A"));
                Ui.Call(manager, "DeviceWatcher_Added", watcher, Device("c", ""));
                // c is removed while still unnamed, so the later update that names it does not
                // bring it back.
                Ui.Call(manager, "DeviceWatcher_Removed", watcher, Update("c", ""));
                Ui.Call(manager, "DeviceWatcher_Updated", watcher, Update("c", "C"));
                Assert.Equal(new[] { "B" }, known());

                // This watcher is not the manager's own, so events coming from it are ignored.
                DeviceWatcher old = DeviceInformation.CreateWatcher("", new string[0], DeviceInformationKind.AssociationEndpoint);
                Ui.Call(manager, "DeviceWatcher_Added", old, Device("d", "D"));
                Assert.Equal(new[] { "B" }, known());

                // A watcher stopped on purpose is dropped and does not ask for a restart.
                manager.StopBleDeviceWatcher();
                Assert.Null(Ui.Get(manager, "deviceWatcher"));
                Ui.Pump(300);
                Assert.False(restarted);
                form.Close();
            });
        }

        [Fact]
        public void BatteryVolumeIsTheLevelOrMinusOneWithoutServiceOrConnection()
        {
            // GetBatteryVolume is waited on through Result, and each id picks its entry in the
            // list. kb gives 80, belt gives -1 because it has no level, and hp gives -1 because it
            // is not connected.
            Func<string, int> volume = id => new BluetoothLEDeviceDisplay(Device(id, id)).GetBatteryVolume().Result;

            Assert.Equal(80, volume("kb"));
            Assert.Equal(-1, volume("belt"));
            Assert.Equal(-1, volume("hp"));
        }
    }
}
