/*
 * Renders one device as a single row. SetStatus fills the name, battery text, bar width, icon and
 * colors, and stores the battery level, connection state and settings that the Paint handler reads
 * when it draws the meter line under the name. A battery value below zero counts as unknown and is
 * shown as "∞". WndProc reports every hit test as transparent, so the row lets mouse input pass
 * through.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BatteryGadget
{
    public partial class BatteryStatus : UserControl
    {

        private bool connected;
        private const int HTTRANSPARENT = -1;
        private const int WM_NCHITTEST = 0x84;

        /// <summary>
        /// Full width of the small battery bar; the constructor replaces it with the bar's width as
        /// set by InitializeComponent.
        /// </summary>
        private int MAX_WIDTH = 20;
        /// <summary>
        /// -1 means no level is known; Paint still uses this value when it works out the meter
        /// length.
        /// </summary>
        int battery = -1;
        private SettingData setting = new SettingData();


        public BatteryStatus()
        {
            InitializeComponent();
            // Matches the starting battery value of -1 rather than the designer's "100%".
            label_vol.Text = "∞";

            MAX_WIDTH = pictureBox_bar.Width;
        }

        public void SetStatus(string name, int battery, bool connected, Bitmap icon, SettingData setting)
        {
            label_name.Text = name;
            this.battery = battery;
            this.setting = setting;
            this.connected = connected;

            if (setting.DARK_MODE)
            {

                BackColor = SystemColors.ControlDark;
                label_vol.ForeColor = label_connect.ForeColor = label_name.ForeColor = SystemColors.ControlLightLight;

                pictureBox_icon.BackColor = pictureBox_dark.BackColor =
                    connected ? Color.FromArgb(220, 220, 220) : Color.FromArgb(180, 180, 180);

            }
            else
            {

                BackColor = SystemColors.ControlLight;
                label_vol.ForeColor = label_connect.ForeColor = label_name.ForeColor = Color.FromArgb(48, 48, 48);

                pictureBox_icon.BackColor = pictureBox_dark.BackColor =
                    connected ? SystemColors.ControlDark : Color.FromArgb(200, 200, 200);
            }

            if (battery >= 0)
            {
                label_vol.Text = battery.ToString() + "%";
                // Maps 0–100 onto 1..MAX_WIDTH with integer division, then clamps the result to at
                // least 1 and at most 20. With MAX_WIDTH 16 and battery 50 this gives 1 +
                // 15*50/100 = 8; battery 200 gives 31, which is clamped to 20.
                pictureBox_bar.Width = Math.Max(1, Math.Min(1 + (MAX_WIDTH - 1) * battery / 100, 20));
            }
            else
            {
                label_vol.Text = "∞";
                pictureBox_bar.Width = MAX_WIDTH;
            }

            if (icon == null)
            {
                pictureBox_icon.Image = BatteryGadget.Properties.Resources.bluetooth32;
            }
            else
            {
                pictureBox_icon.Image = icon;
            }

            if (connected)
            {
                label_connect.Visible = false;
            }
            else
            {
                label_connect.Visible = true;
            }
        }

        private void BleDeviceBatteryStatus_Paint(object sender, PaintEventArgs e)
        {
            Pen pen = null;
            //モニタ下
            if (setting.VISIBLE_COLOR_METER && connected)
            {
                pen = new Pen(Color.FromArgb(255, 220, 220, 220), 2);
            }
            else
            {
                pen = new Pen(Color.FromArgb(255, 200, 200, 200), 2);
            }
            // Background track at y=18, running from x=38 to 40 pixels short of the right edge. It
            // is drawn lighter when the colored meter will be drawn over it.
            e.Graphics.DrawLine(pen, 38, 18, this.Width - 40, 18);
            pen.Dispose();

            if (setting.VISIBLE_COLOR_METER && connected)
            {
                var brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Point(38, 0), new Point(this.Width - 39, 0), Color.Orange, Color.Lime);
                pen = new Pen(brush, 2);
                // Track length plus one. For the designer width of 268 this is 191, so battery 50
                // draws to x = 38+95. With battery -1, 191*-1/100 truncates to -1 and Max lifts it
                // to a 1-pixel stub.
                int width = 1 + this.Width - 40 - 38;
                width = Math.Max(1, width * battery / 100);
                e.Graphics.DrawLine(pen, 38, 18, 38 + width, 18);
                pen.Dispose();
                brush.Dispose();
            }
        }

        /// <summary>
        /// マウスイベントを透過する
        /// </summary>
        /// <remarks>デフォルトの実装をオーバーライドし、WM_NCHITTEST に HTTRANSPARENT を返す</remarks>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_NCHITTEST)
            {
                // すべての Window Message を受け取らないと成らないので、マウスイベント透過については base.WndProc を呼ぶ前に処理してしまう。
                m.Result = (IntPtr)HTTRANSPARENT;
                // Returning here keeps base.WndProc from replacing the HTTRANSPARENT result.
                return;
            }

            base.WndProc(ref m);
        }
    }
}
