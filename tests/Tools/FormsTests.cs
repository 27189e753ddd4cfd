/*
 * Tests the shared form helpers. GadgetForm must save its place after a real drag and reopen
 * there, and GeneralDialog must give OK or Cancel answers and hide its cancel button without text.
 * SmartAlignLabel's alignment and PictureBoxEx's unpainted background are judged from rendered
 * pixels. CursorUtil is checked toggling a control's cursor, and MaUtil is checked building
 * timestamp text.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Norletix.Tools.Data;
using Norletix.Tools.tools.data;
using Norletix.Tools.tools.forms;
using Norletix.Tools.tools.gadget;
using Norletix.Tools.tools.util;
using Xunit;

namespace Tests.Tools
{
    public class FormsTests
    {
        [Fact]
        public void GadgetFormSavesItsPlaceAfterADragAndRestoresItAtTheNextLoad()
        {
            Ui.Run(() =>
            {
                File.Delete(Ui.SettingFile);
                var gadget = new GadgetForm { StartPosition = FormStartPosition.Manual, Location = new Point(100, 100) };
                gadget.Show();
                Ui.Call(gadget, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                Ui.Call(gadget, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                // A click with no movement must not write the settings file.
                Assert.False(File.Exists(Ui.SettingFile));

                Ui.Call(gadget, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                // Dragging from (5, 5) to (45, 25) moves the form by (40, 20), from (100, 100) to
                // (140, 120).
                Ui.Call(gadget, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 45, 25, 0));
                Ui.Call(gadget, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 45, 25, 0));
                Assert.Equal(140, SaveDataManager.Load().GetInt("MainForm_posx"));
                gadget.Close();

                var next = new GadgetForm { StartPosition = FormStartPosition.Manual };
                next.Show();
                // A new GadgetForm picks up the saved place when it is shown.
                Assert.Equal(new Point(140, 120), next.Location);
                next.Close();
                // The program's ApplicationExit drops the tray icons; here no program ends (see Gadget.Start).
                ((NotifyIcon)Ui.Get(gadget, "notifyIcon")).Dispose();
                ((NotifyIcon)Ui.Get(next, "notifyIcon")).Dispose();
            });
        }

        /// <summary>
        /// Shows a GeneralDialog with はい as OK text and the given cancel text, hands press the
        /// dialog's two buttons, and returns what Show returned.
        /// </summary>
        private static DialogResult Answer(string cancelText, Action<Button, Button> press)
        {
            DialogResult result = DialogResult.None;
            Ui.Run(() => Ui.Answer<GeneralDialog>(() => result = GeneralDialog.Show("message", "title", "はい", cancelText),
                dialog => press((Button)Ui.Get(dialog, "button_ok"), (Button)Ui.Get(dialog, "button_cancel"))));
            return result;
        }

        [Fact]
        public void GeneralDialogAnswersOkOrCancelAndHidesCancelWithoutItsText()
        {
            // A null cancel text leaves the cancel button hidden.
            Assert.Equal(DialogResult.OK, Answer(null, (ok, cancel) =>
            {
                Assert.Equal("はい", ok.Text);
                Assert.False(cancel.Visible);
                ok.PerformClick();
            }));
            Assert.Equal(DialogResult.Cancel, Answer("いいえ", (ok, cancel) =>
            {
                Assert.True(cancel.Visible);
                cancel.PerformClick();
            }));
        }

        /// <summary>The leftmost column the control paints dark on white.</summary>
        private static int LeftmostInk(Control control, Action<Control, Graphics> paint)
        {
            // Paints the control onto white at its own size, then scans columns from the left. It
            // returns the first x with a pixel whose red is below 128, or -1 if there is none.
            using (var bitmap = new Bitmap(control.Width, control.Height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    paint(control, g);
                }
                for (int x = 0; x < bitmap.Width; x++)
                    for (int y = 0; y < bitmap.Height; y++)
                        if (bitmap.GetPixel(x, y).R < 128) return x;
                return -1;
            }
        }

        [Fact]
        public void SmartAlignLabelCentresOneLineAndLeftAlignsSeveral()
        {
            Ui.Run(() =>
            {
                Action<Control, Graphics> paint = (control, g) =>
                    Ui.Call(control, "OnPaint", new PaintEventArgs(g, control.ClientRectangle));
                var label = new SmartAlignLabel { Size = new Size(200, 60), ForeColor = Color.Black, Text = "OK" };
                // One line of "OK" in a 200-pixel label is centred, so its ink starts near the
                // middle.
                Assert.InRange(LeftmostInk(label, paint), 80, 110);

                label.Text = "OK\nOK";
                // Two lines switch to left alignment, with ink starting near x = 0.
                Assert.InRange(LeftmostInk(label, paint), 0, 10);

                // PictureBoxEx leaves its background unpainted.
                var picture = new PictureBoxEx { Size = new Size(20, 20), BackColor = Color.Black };
                // A black BackColor would show up as ink if painted, so -1 shows nothing was
                // drawn.
                Assert.Equal(-1, LeftmostInk(picture, (control, g) =>
                    Ui.Call(control, "OnPaintBackground", new PaintEventArgs(g, control.ClientRectangle))));
            });
        }

        [Fact]
        public void CursorUtilHidesAndShowsThePointerOverAControl()
        {
            Ui.Run(() =>
            {
                var control = new Panel();
                var cursors = new CursorUtil();
                cursors.HideCursor(control);
                // Hiding sets a cursor other than Default, and showing restores Default.
                Assert.NotEqual(Cursors.Default, control.Cursor);
                cursors.ShowCursor(control);
                Assert.Equal(Cursors.Default, control.Cursor);
            });
        }

        [Fact]
        public void TimestampStringDropsTrailingZeroMilliseconds()
        {
            // The first fourteen digits run from year to second. 500 ms adds a single 5 once its
            // zeros are dropped, and 0 ms adds nothing.
            Assert.Equal("202401020304055", MaUtil.GetTimestampString(new DateTime(2024, 1, 2, 3, 4, 5, 500)));
            Assert.Equal("20240102030405", MaUtil.GetTimestampString(new DateTime(2024, 1, 2, 3, 4, 5)));
        }
    }
}
