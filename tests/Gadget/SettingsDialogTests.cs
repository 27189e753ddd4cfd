/*
 * Checks what the settings dialog leaves behind after each button: the gadget rows, the startup
 * entry and the saved settings. Each test starts a MainForm on the shared six-device list, changes
 * controls inside the callback given to Settings, then asserts on the form. The three dialog
 * passes in the first test build on one another, so they must stay in this order.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BatteryGadget;
using Norletix.Tools.Data;
using Xunit;

namespace Tests.Gadget
{
    public class SettingsDialogTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a fresh instance for every test, so each test gets the StandAloneModeTests
        /// device list and releases it in Dispose.
        /// </summary>
        private readonly EnvironmentFile devices = new EnvironmentFile("BLE_DEVICES_FILE", StandAloneModeTests.Devices);

        public void Dispose() => devices.Dispose();

        /// <summary>Chooses 設定 in the menu; once the dialog shows, act sets it and presses a button.</summary>
        private static void Settings(MainForm form, Action<SettingForm> act) =>
            Ui.Answer(() => Ui.Call(form, "設定ToolStripMenuItem_Click", null, EventArgs.Empty), act);

        /// <summary>
        /// Fetches a dialog member by name and casts it; a member of another type throws
        /// InvalidCastException at the cast.
        /// </summary>
        private static T Control<T>(SettingForm dialog, string name) => (T)Ui.Get(dialog, name);

        [Fact]
        public void OkAppliesAReorderAndAHiddenDeviceAndCancelKeepsTheSettings()
        {
            Ui.Run(() =>
            {
                MainForm form = Gadget.Start();
                // Two rows means the default filters apply: of the named devices only Keyboard and
                // Mouse show before any setting changes.
                Ui.PumpUntil(() => Gadget.VisibleRows(form).Length == 2);

                Settings(form, dialog =>
                {
                    var list = Control<ListView>(dialog, "deviceList");
                    // The list offers the five named devices in file order; the entry with an
                    // empty name is left out.
                    Assert.Equal(new[] { "Keyboard", "Mouse", "Headphones", "Pen", "Belt" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
                    // Mouse is dragged onto the upper half of Keyboard's row, and Pen is checked.
                    ListViewItem mouse = list.Items[1];
                    // DragEventArgs carries screen coordinates, so the point 8 pixels in and 1
                    // pixel below the top of row 0 is converted from list space.
                    Point drop = list.PointToScreen(new Point(8, list.Items[0].Bounds.Top + 1));
                    Ui.Call(dialog, "DeviceList_DragDrop", list, new DragEventArgs(new DataObject(mouse), 0, drop.X, drop.Y, DragDropEffects.Move, DragDropEffects.Move));
                    // After the swap the order is Mouse, Keyboard, Headphones, Pen, Belt, so index
                    // 3 is still Pen.
                    list.Items[3].Checked = true;
                    Control<CheckBox>(dialog, "checkBox_noconnected").Checked = true;
                    Control<CheckBox>(dialog, "checkBox_zerobattery").Checked = true;
                    Control<CheckBox>(dialog, "checkBox_startup").Checked = true;
                    Control<Button>(dialog, "button_ok").PerformClick();
                });
                // Rows follow the new order and Pen is gone because it was checked. The
                // disconnected Headphones and the level-less Belt now show with ∞.
                Assert.Equal(new[] { "Mouse 35%", "Keyboard 80%", "Headphones ∞", "Belt ∞" }, Gadget.RowTexts(form));
                Assert.True(Regedit.ExistStartup());
                SaveData saved = SaveDataManager.Load();
                // Only Pen is stored as hidden, while the order list records all five devices.
                Assert.Single(saved.GetStringList("HIDDEN_DEVICE_KEYS"));
                Assert.Equal(5, saved.GetStringList("DEVICE_ORDER").Length);
                Assert.True(saved.GetBoolean("VISIBLE_NOCONNECT"));

                // With the file gone, the VISIBLE_NOCONNECT check after Cancel reads only what is
                // written from here on, so the unchecked box must not reach it.
                File.Delete(Ui.SettingFile);
                Settings(form, dialog =>
                {
                    Control<CheckBox>(dialog, "checkBox_noconnected").Checked = false;
                    // Index 0 is Mouse after the reorder; checking it would hide that row if
                    // Cancel kept the change.
                    Control<ListView>(dialog, "deviceList").Items[0].Checked = true;
                    Control<Button>(dialog, "button_cancel").PerformClick();
                });
                Assert.Equal(new[] { "Mouse 35%", "Keyboard 80%", "Headphones ∞", "Belt ∞" }, Gadget.RowTexts(form));
                Assert.True(SaveDataManager.Load().GetBoolean("VISIBLE_NOCONNECT"));

                Settings(form, dialog =>
                {
                    // The dialog reflects the startup entry made by the first pass.
                    Assert.True(Control<CheckBox>(dialog, "checkBox_startup").Checked);
                    Control<CheckBox>(dialog, "checkBox_startup").Checked = false;
                    Control<Button>(dialog, "button_ok").PerformClick();
                });
                Assert.False(Regedit.ExistStartup());
                form.Close();
            });
        }

        [Fact]
        public void SwitchingModeSwapsTheDataSourceAndChecksDevicesAgain()
        {
            Regedit.SetReg();
            Ui.Run(() =>
            {
                MainForm form = Gadget.Start();
                Ui.PumpUntil(() => Gadget.VisibleRows(form).Length == 2);
                // Kept so the timer can be compared across both mode switches.
                var timerMain = (Timer)Ui.Get(form, "timer_main");

                Settings(form, dialog =>
                {
                    Control<CheckBox>(dialog, "checkBox_ble").Checked = true;
                    Control<Button>(dialog, "button_ok").PerformClick();
                });
                // Right after BLE mode is switched on, the rows clear, the checking message
                // returns, timer_main runs and the file-based manager holds no watcher.
                Assert.Equal("Bluetooth Battery Gadget\r\nDevice Checking...", Gadget.Message(form));
                Assert.Empty(Gadget.VisibleRows(form));
                Assert.True(timerMain.Enabled);
                Assert.Null(Ui.Get(Ui.Get(form, "bleDeviceManager"), "deviceWatcher"));

                Settings(form, dialog =>
                {
                    Control<CheckBox>(dialog, "checkBox_ble").Checked = false;
                    Control<Button>(dialog, "button_ok").PerformClick();
                });
                // Switching back stops timer_main, and the two rows return from the device list.
                Assert.False(timerMain.Enabled);
                Ui.PumpUntil(() => Gadget.VisibleRows(form).Length == 2);
                form.Close();
            });
        }
    }
}
