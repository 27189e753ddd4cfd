/*
 * Tests the gadget's display rules without a window, except for the row test, which alone runs
 * inside Ui.Run. They cover the keys and name counts that DeviceDisplayEntry gives, how
 * SettingData filters, orders and rewrites its lists, how a BatteryStatus row draws a level, and
 * how MainForm inverts an image.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using BatteryGadget;
using Xunit;

namespace Tests.Gadget
{
    public class DisplayRulesTests
    {
        private static BluetoothBatteryInfo Device(string name, int level = 50, bool connected = true, string id = null, string icon = null) =>
            new BluetoothBatteryInfo { name = name, level = level, connected = connected, DeviceId = id, icon = icon };

        private static string[] Names(DeviceDisplayEntry[] entries) => entries.Select(e => e.Info.name).ToArray();

        [Fact]
        public void EntryKeysUseTheIdOrNameAndIconAndCountRepeats()
        {
            // Trace: the first Mouse has an id, so its key takes the ble form. The next two share
            // name and icon, so their keys differ only in the final count, 1 then 2.
            // NameOccurrence counts the name over all entries instead, giving 1, 2, 3. Pad has no
            // icon, so its icon part is empty.
            DeviceDisplayEntry[] entries = DeviceDisplayEntry.Create(new[]
            {
                Device("Mouse", id: "dev:1"), Device("Mouse", icon: "a.dll,1"), Device("Mouse", icon: "a.dll,1"), Device("Pad"),
            });
            Assert.Equal("ble:ZGV2OjE=:1", entries[0].Key);
            Assert.Equal("monitor:TW91c2U=:YS5kbGwsMQ==:1", entries[1].Key);
            Assert.Equal("monitor:TW91c2U=:YS5kbGwsMQ==:2", entries[2].Key);
            Assert.Equal("monitor:UGFk::1", entries[3].Key);
            Assert.Equal(new[] { 1, 2, 3, 1 }, entries.Select(e => e.NameOccurrence));
            Assert.Empty(DeviceDisplayEntry.Create(null));
        }

        [Fact]
        public void VisibleDevicesFollowConnectionLevelHiddenListsOrderAndUniqueNames()
        {
            BluetoothBatteryInfo[] devices =
            {
                Device("A"), Device("Off", connected: false), Device("Zero", 0), Device("None", -1),
                Device("Dup", 10), Device("Dup", 20), Device("ByName"), Device("ByKey"),
            };
            var setting = new SettingData { HIDE_LIST = new[] { "ByName" }, HIDDEN_DEVICE_KEYS = new[] { "monitor:QnlLZXk=::1" } };
            // With the defaults, Off (disconnected), Zero (level 0) and None (level -1) drop out.
            // ByName is hidden by name and ByKey by key, and both Dup entries stay.
            Assert.Equal(new[] { "A", "Dup", "Dup" }, Names(setting.GetVisibleDevices(devices)));

            setting.VISIBLE_NOCONNECT = setting.VISIBLE_ZERO = setting.VISIBLE_UNIQUE = true;
            setting.DEVICE_ORDER = new[] { "monitor:RHVw::2", "monitor:WmVybw==::1" };
            DeviceDisplayEntry[] visible = setting.GetVisibleDevices(devices);
            // With every flag on, one Dup remains, and the assertions expect the level 20 one. The
            // ordered keys come first, then the rest in list order.
            Assert.Equal(new[] { "Dup", "Zero", "A", "Off", "None" }, Names(visible));
            Assert.Equal(20, visible[0].Info.level);
        }

        [Fact]
        public void DevicePreferencesKeepAbsentDevicesInTheirSlots()
        {
            // The comment's example: DEVICE_ORDER [A,X,B] with the devices listed as [B,A,C].
            DeviceDisplayEntry[] listed = DeviceDisplayEntry.Create(new[] { Device("nameB"), Device("nameA"), Device("nameC") });
            var keys = listed.Select(e => e.Key).ToArray();
            var setting = new SettingData
            {
                DEVICE_ORDER = new[] { keys[1], "X", keys[0] },
                HIDDEN_DEVICE_KEYS = new[] { "X", keys[1] },
                HIDE_LIST = new[] { "Gone", "nameC" },
            };

            // Trace: B and A are listed, so they refill their old slots 0 and 2 in listed order.
            // The absent X keeps slot 1 and the new C is appended. The hidden keys keep X, drop A
            // and add C. HIDE_LIST keeps the absent Gone and drops nameC.
            setting.UpdateDevicePreferences(listed, new[] { keys[2] });
            Assert.Equal(new[] { keys[0], "X", keys[1], keys[2] }, setting.DEVICE_ORDER);
            Assert.Equal(new[] { "X", keys[2] }, setting.HIDDEN_DEVICE_KEYS);
            Assert.Equal(new[] { "Gone" }, setting.HIDE_LIST);
            Assert.True(setting.IsHidden(listed[2]));
            Assert.False(setting.IsHidden(listed[1]));
        }

        [Fact]
        public void StatusRowScalesTheBarShowsInfinityWithoutALevelAndDarkensInDarkMode()
        {
            Ui.Run(() =>
            {
                var row = new BatteryStatus();
                var bar = (Control)Ui.Get(row, "pictureBox_bar");
                var icon = (PictureBox)Ui.Get(row, "pictureBox_icon");
                int full = bar.Width;

                row.SetStatus("Pad", 50, true, null, new SettingData { DARK_MODE = true });
                // The bar keeps one pixel and scales the rest: a full width of 101 at 50% gives 1
                // + 100 * 50 / 100 = 51.
                Assert.Equal(1 + (full - 1) * 50 / 100, bar.Width);
                Assert.Equal("50%", ((Control)Ui.Get(row, "label_vol")).Text);
                Assert.Equal(SystemColors.ControlDark, row.BackColor);
                Assert.NotNull(icon.Image);

                var image = new Bitmap(4, 4);
                row.SetStatus("Pad", -1, false, image, new SettingData());
                // A level of -1 keeps the full bar and shows ∞; with dark mode off the row takes
                // ControlLight.
                Assert.Equal(full, bar.Width);
                Assert.Equal("∞", ((Control)Ui.Get(row, "label_vol")).Text);
                Assert.Equal(SystemColors.ControlLight, row.BackColor);
                Assert.Same(image, icon.Image);
                row.Dispose();
            });
        }

        [Fact]
        public void NegativeImageMapsEachChannelTo360LessItAndSkipsOtherFormats()
        {
            var image = new Bitmap(2, 1, PixelFormat.Format32bppArgb);
            image.SetPixel(0, 0, Color.FromArgb(128, 200, 50, 0));
            image.SetPixel(1, 0, Color.FromArgb(255, 255, 105, 100));
            Bitmap result = MainForm.ChangeToNegativeImage(image);
            // Each colour channel becomes 360 minus it, capped at 255, and alpha is kept: 200
            // gives 160, 50 gives 255 and 100 gives 255.
            Assert.Equal(Color.FromArgb(128, 160, 255, 255), result.GetPixel(0, 0));
            Assert.Equal(Color.FromArgb(255, 105, 255, 255), result.GetPixel(1, 0));

            var indexed = new Bitmap(1, 1, PixelFormat.Format8bppIndexed);
            Color before = indexed.GetPixel(0, 0);
            Assert.Equal(before, MainForm.ChangeToNegativeImage(indexed).GetPixel(0, 0));
        }
    }
}
