/*
 * Exercises MainForm's window handling: where it opens from saved settings, what its position menu
 * items do, and when it writes the settings file. It also checks how a left-button drag moves it
 * and how WndProc answers WM_NCHITTEST near the edges. Auto-size, ADJUST_UP, dark mode and the
 * poll intervals are checked as they respond to UpdateStatusView. Most tests seed settings through
 * the callback given to Gadget.Start, then read SaveDataManager.Load to see what was written.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using BatteryGadget;
using Microsoft.Win32;
using Norletix.Tools.Data;
using Xunit;

namespace Tests.Gadget
{
    public class WindowTests
    {
        [Fact]
        public void MenuItemsPlaceTheWindowAndSessionEndAndExitSave()
        {
            // Static fields outlive any one form, so they are cleared before the start whose
            // seeded position 起動時の位置に later restores.
            foreach (string field in new[] { "initialTop", "initialLeft", "initialSize" })
            {
                typeof(MainForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
            Ui.Run(() =>
            {
                MainForm form = Gadget.Start(settings =>
                {
                    settings.SetInt("MainForm_posx", 200);
                    settings.SetInt("MainForm_posy", 150);
                    settings.SetBoolean("TOP_MOST", true);
                });
                // The seeded posx/posy and TOP_MOST take effect at start.
                Assert.Equal(new Point(200, 150), form.Location);
                Assert.True(form.TopMost);

                form.Location = new Point(300, 320);
                Ui.Call(form, "表示位置を初期化ToolStripMenuItem_Click", null, EventArgs.Empty);
                // Resetting moves the window to (20, 20) and saves that at once.
                Assert.Equal(new Point(20, 20), form.Location);
                Assert.Equal(20, SaveDataManager.Load().GetInt("MainForm_posx"));

                Ui.Call(form, "起動時の位置にToolStripMenuItem_Click", null, EventArgs.Empty);
                // Returns to the place the form started at, not to the last saved one.
                Assert.Equal(new Point(200, 150), form.Location);

                File.Delete(Ui.SettingFile);
                // A logoff session end writes the settings file; the file was deleted just before,
                // so its presence proves the write.
                Ui.Call(form, "SystemEvents_SessionEnding", null, new SessionEndingEventArgs(SessionEndReasons.Logoff));
                Assert.True(File.Exists(Ui.SettingFile));

                File.Delete(Ui.SettingFile);
                Ui.Call(form, "終了ToolStripMenuItem_Click", null, EventArgs.Empty);
                // Exit disposes the form and saves its current place, which is x = 200 after the
                // restore.
                Assert.True(form.IsDisposed);
                Assert.Equal(200, SaveDataManager.Load().GetInt("MainForm_posx"));
            });
        }

        [Fact]
        public void OnlyARealDragMovesAndSaves()
        {
            Ui.Run(() =>
            {
                MainForm form = Gadget.Start();
                File.Delete(Ui.SettingFile);
                var press = new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0);

                form.MainForm_MouseDown(form, press);
                // A press and release with no movement writes nothing.
                form.MainForm_MouseUp(form, press);
                Assert.False(File.Exists(Ui.SettingFile));

                Point before = form.Location;
                form.MainForm_MouseDown(form, press);
                // The pointer moves from (10, 10) to (30, 25), a delta of (20, 15), and the window
                // follows it.
                form.MainForm_MouseMove(form, new MouseEventArgs(MouseButtons.Left, 0, 30, 25, 0));
                form.MainForm_MouseUp(form, press);
                Assert.Equal(new Point(before.X + 20, before.Y + 15), form.Location);
                Assert.Equal(before.X + 20, SaveDataManager.Load().GetInt("MainForm_posx"));
                form.Close();
            });
        }

        /// <summary>
        /// Sends a message straight to the protected WndProc and returns its Result. lParam packs
        /// the screen point with y in the high 16 bits and x in the low 16; (300, 200) gives 200 ×
        /// 65536 + 300 = 13107500. WndProc takes the Message by ref, so Invoke writes the updated
        /// struct back into args.
        /// </summary>
        private static int Send(MainForm form, int message, Point client)
        {
            Point screen = form.PointToScreen(client);
            var args = new object[] { Message.Create(form.Handle, message, IntPtr.Zero, (IntPtr)((screen.Y << 16) | (screen.X & 0xffff))) };
            form.GetType().GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
            return (int)((Message)args[0]).Result;
        }

        [Fact]
        public void EdgesHitTestAsResizeBordersAndTheDwmFramePaints()
        {
            Ui.Run(() =>
            {
                MainForm form = Gadget.Start(settings =>
                {
                    settings.SetBoolean("AUTO_SIZE", false);
                    settings.SetBoolean("WINDOW_DWM", true);
                    settings.SetInt("MainForm_width", 200);
                    settings.SetInt("MainForm_height", 200);
                });
                const int WM_NCHITTEST = 0x84;
                // The expected values are Win32 hit-test codes: 13 top-left, 10 left, 16
                // bottom-left, 14 top-right, 11 right, 17 bottom-right, 12 top and 15 bottom.
                Assert.Equal(13, Send(form, WM_NCHITTEST, new Point(2, 2)));
                Assert.Equal(10, Send(form, WM_NCHITTEST, new Point(2, 100)));
                Assert.Equal(16, Send(form, WM_NCHITTEST, new Point(2, 198)));
                Assert.Equal(14, Send(form, WM_NCHITTEST, new Point(180, 20)));
                Assert.Equal(11, Send(form, WM_NCHITTEST, new Point(180, 100)));
                Assert.Equal(17, Send(form, WM_NCHITTEST, new Point(180, 180)));
                Assert.Equal(12, Send(form, WM_NCHITTEST, new Point(100, 2)));
                Assert.Equal(15, Send(form, WM_NCHITTEST, new Point(100, 198)));
                // The centre gets a code below the border range.
                Assert.InRange(Send(form, WM_NCHITTEST, new Point(100, 100)), 0, 9);

                // 0x85 is WM_NCPAINT; with WINDOW_DWM set, painting the frame only has to run
                // without throwing.
                Send(form, 0x85, Point.Empty);
                form.Close();
            });
        }

        [Fact]
        public void AutoSizeFitsTheRowsAdjustUpKeepsTheBottomAndNothingShownPollsFaster()
        {
            Ui.Run(() =>
            {
                MainForm form = Gadget.Start(settings =>
                {
                    settings.SetBoolean("ADJUST_UP", true);
                    settings.SetBoolean("DARK_MODE", true);
                });
                Ui.PumpUntil(() => Gadget.Message(form) == "no device");
                int bottom = form.Bottom;
                var devices = new[]
                {
                    new BluetoothBatteryInfo { name = "A", connected = true, level = 50 },
                    new BluetoothBatteryInfo { name = "B", connected = true, level = 20 },
                };
                Ui.Call(form, "UpdateStatusView", devices, "no device");
                // Two rows set the height by the same formula as the stand-alone test. ADJUST_UP
                // keeps the bottom edge fixed, so the window grows upward.
                Assert.Equal(6 + (Gadget.VisibleRows(form)[0].Height + 6) * 2 + 2, form.Height);
                Assert.Equal(bottom, form.Bottom);
                // DARK_MODE gives the ControlDarkDark background.
                Assert.Equal(SystemColors.ControlDarkDark, form.BackColor);
                // While rows show, timer_ble polls every 120000 ms; with none it drops to 30000
                // and timer_main to 5000.
                Assert.Equal(120000, ((Timer)Ui.Get(form, "timer_ble")).Interval);

                Ui.Call(form, "UpdateStatusView", new BluetoothBatteryInfo[0], "no device");
                // With no rows the message becomes the tooltip.
                Assert.Equal("no device", Gadget.Tooltip(form));
                Assert.Equal(30000, ((Timer)Ui.Get(form, "timer_ble")).Interval);
                Assert.Equal(5000, ((Timer)Ui.Get(form, "timer_main")).Interval);

                ((SettingData)Ui.Get(form, "settingData")).AUTO_SIZE = false;
                int height = form.Height;
                Ui.Call(form, "UpdateStatusView", new[] { devices[0] }, "no device");
                Assert.Equal(height, form.Height);
                form.Close();
            });
        }
    }
}
