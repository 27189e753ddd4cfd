/*
 * Shows the battery levels of Bluetooth devices in a small draggable window of up to 15 stacked
 * BatteryStatus rows, and repeats them in the tray icon's tooltip. STAND_ALONE_MODE picks the data
 * source: either the monitor client polled by timer_main, or BLE devices found by BleDeviceManager
 * and read by timer_ble. After each BLE read, timer_ble stores bleInfo and then runs the main tick
 * itself. Both paths end in UpdateStatusView, which fills the rows, resizes the window, sets both
 * timer intervals and keeps the array in oldInfo for the settings dialog. Settings and window
 * geometry are loaded at the start of MainForm_Load, and WndProc turns the window edges into
 * resize zones and can ask DWM to render the frame.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Norletix.Tools.Data;

namespace BatteryGadget
{
    public partial class MainForm : Form
    {
        // PInvoke宣言
        [DllImport("dwmapi.dll", EntryPoint = "DwmExtendFrameIntoClientArea")]
        private static extern int DwmExtendFrameIntoClientArea(
            IntPtr hwnd, ref MARGINS margins
        );
        /// <summary>
        /// Called from WndProc with NCRenderingPolicy; attrSize is the byte size of the int passed
        /// by reference, 4.
        /// </summary>
        [DllImport("dwmapi.dll", EntryPoint = "DwmSetWindowAttribute")]
        private static extern int DwmSetWindowAttribute(
            IntPtr hwnd, DWMWINDOWATTRIBUTE attr, ref int attrValue, int attrSize);

        /// <summary>
        /// Queried on each WM_NCPAINT so the other DWM calls are made only while desktop
        /// composition is on.
        /// </summary>
        [DllImport("dwmapi.dll", EntryPoint = "DwmIsCompositionEnabled")]
        private static extern int DwmIsCompositionEnabled(out bool enabled);

        // DWMが開く余白のサイズを格納する構造体
        private struct MARGINS
        {
            public int leftWidth; // 左側の余白
            public int rightWidth; // 右側の余白
            public int topHeight; // 上側の余白
            public int bottomHeight; // 下側の余白
        }
        // DWMに対しウィンドウに対する設定を指定する首領gを指し示す列挙値
        // 参考
        // - https://msdn.microsoft.com/ja-jp/library/windows/desktop/aa969533.aspx
        // - https://msdn.microsoft.com/ja-jp/library/windows/desktop/aa770180.aspx
        private enum DWMWINDOWATTRIBUTE : uint
        {
            /// <summary>
            /// The members after this one take consecutive values, so NCRenderingPolicy, the only
            /// one used here, is 2.
            /// </summary>
            NCRenderingEnabled = 1, // 非クライアント領域を描画するか
            NCRenderingPolicy, // 非クライアント領域の描画方針
            TransitionsForceDisabled, // トランジションエフェクトを使用しない
            AllowNCPaint, // 非クライアント領域への描画を許可するか
            CaptionButtonBounds, // キャプションのサイズ
            NonClientRtlLayout, // 非クライアント領域におけるx軸方向の並び
            ForceIconicRepresentation, // サムネイルのアイコンによる代替を行うか
            Flip3DPolicy, // 3Dエフェクト使用時の挙動のヒント
            ExtendedFrameBounds, // 拡張されたフレームのサイズ
            HasIconicBitmap, // アイコンによる代替の描画ヒント
            DisallowPeek, // Aero Peek機能の無効化
            ExcludedFromPeek, // Filp3Dエフェクト時にウィンドウを除外するヒント
            Cloak, // ウィンドウの表示状態の設定
            Cloaked, // 上記の属性の取得
            FreezeRepresentation // アイコンによる代替の非再描画
        }

        // Bluetoothバッテリー
        private BluetoothBatteryMonitorClient client = new BluetoothBatteryMonitorClient();

        // UI
        private BatteryStatus[] status = new BatteryStatus[MAX_DEVICE_NUM];
        /// <summary>
        /// Icon bitmaps cached by LoadIcon, keyed by the icon path followed by "True" or "False"
        /// for the dark variant. Each path can therefore hold one normal and one inverted bitmap,
        /// and entries stay for the life of the form.
        /// </summary>
        private Dictionary<string, Bitmap> iconDictionary = new Dictionary<string, Bitmap>();


        // 表示数
        private const int MAX_DEVICE_NUM = 15;

        // 設定
        private SettingData settingData = new SettingData();

        // 保存データ保持用
        private SaveData saveData;
        /// <summary>
        /// These are static and set only while still null in SettingLoad, so they keep the first
        /// restored position and size for the whole process. The startup-position menu item returns
        /// to them.
        /// </summary>
        private static int? initialTop = null;
        private static int? initialLeft = null;
        private static Size? initialSize = null;

        // Bluetoothバッテリー情報の更新間隔
        private const int UPDATE_INTERVAL_SEC = 10;
        /// <summary>
        /// In milliseconds this gives 120000 between BLE reads; UpdateStatusView uses a quarter of
        /// it, 30000, while no device is shown.
        /// </summary>
        private const int UPDATE_INTERVAL_SEC_BLE = 120;


        /// <summary>
        /// The last array passed to UpdateStatusView. It is reused to redraw after a settings
        /// change and handed to the settings dialog.
        /// </summary>
        private BluetoothBatteryInfo[] oldInfo;


        // 余白
        private const int MARGIN = 6;


        // スタンドアロンモード
        private BleDeviceManager bleDeviceManager;

        /// <summary>
        /// Stays null until the first BLE read completes, and timer_main_Tick waits for it in
        /// stand-alone mode. When the monitor's array also exists, these entries are appended after
        /// it.
        /// </summary>
        private BluetoothBatteryInfo[] bleInfo;

        /// <summary>
        /// Press position in the coordinates of whichever control received the MouseDown; drag
        /// moves are measured against it.
        /// </summary>
        private Point mousePoint;
        private bool mouseMoved = false;


        // Windows API Win32
        private const int HIT_MARGIN = 8;
        /// <summary>
        /// Window messages handled in WndProc: hit testing for the resize zones and non-client
        /// painting for the DWM frame.
        /// </summary>
        private const int WM_NCPAINT = 0x85;
        private const int WM_SYSCOMMAND = 0x112;
        private const int WM_SETCURSOR = 0x20;
        private const int WM_NCHITTEST = 0x84;
        private const int WM_NCLBUTTONDOWN = 0xA1;
        private const int WM_MOUSEFIRST = 0x200;
        private const int SC_MINIMIZE = 0xF020;
        private const int SC_MAXIMIZE = 0xF030;
        private const int SC_CLOSE = 0xF060;
        private const int SC_RESTORE = 0xF120;
        private const int HTCAPTION = 2;
        private const int HTLEFT = 10; 		//左ボーダー
        private const int HTRIGHT = 11; 	//右ボーダー
        private const int HTTOP = 12; 		//上ボーダー
        private const int HTTOPLEFT = 13; 	//左上ボーダー
        private const int HTTOPRIGHT = 14; 	//右上ボーダー
        private const int HTBOTTOM = 15; 	//下ボーダー
        private const int HTBOTTOMLEFT = 16;//左下ボーダー
        private const int HTBOTTOMRIGHT = 17;//右下ボーダー
        private const int HTBORDER = 18; 	//可変ではないウィンドウ枠(境界線)
        private const int ODS_SELECTED = 0x0001;
        private const int ODS_DISABLED = 0x0004;
        private const int ODS_FOCUS = 0x0010;
        private const int ODS_DEFAULT = 0x0020;


        /// <summary>
        /// Hooks ApplicationExit so the tray icon is disposed, and so removed from the notification
        /// area, when the application exits.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();

            Application.ApplicationExit += new EventHandler((sender, e) =>
            {
                if (this.notifyIcon != null)
                {
                    notifyIcon.Dispose();
                }
            });
        }


        /// <summary>
        /// Settings must be loaded first, because the restored mode, TopMost flag and window
        /// geometry decide what the rest of this method starts.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            SettingLoad();

            int y = MARGIN;
            // Creates all 15 rows up front, hidden and stacked with MARGIN between them. If a row
            // were 40 pixels high, the tops would be 6, 52, 98 and so on.
            for (int i = 0; i < MAX_DEVICE_NUM; i++)
            {
                status[i] = new BatteryStatus();
                status[i].Visible = false;
                status[i].Top = y;

                this.Controls.Add(status[i]);

                y += status[i].Height + MARGIN;

                // The rows cover most of the window, so their mouse events go to the form's drag
                // handlers and the window can be dragged by any row.
                status[i].MouseDown += new MouseEventHandler(this.MainForm_MouseDown);
                status[i].MouseMove += new MouseEventHandler(this.MainForm_MouseMove);
                status[i].MouseUp += new MouseEventHandler(this.MainForm_MouseUp);
            }


            // Sets the row widths and centres the message label now that the rows exist.
            SizeUpdate();

            label_message.MouseDown += new MouseEventHandler(this.MainForm_MouseDown);
            label_message.MouseMove += new MouseEventHandler(this.MainForm_MouseMove);
            label_message.MouseUp += new MouseEventHandler(this.MainForm_MouseUp);



            Microsoft.Win32.SystemEvents.SessionEnding += new SessionEndingEventHandler(SystemEvents_SessionEnding);

            // In stand-alone mode nothing is shown until the BLE watcher finishes enumerating. In
            // monitor mode the monitor is read at once, so the first view does not wait a full
            // timer interval; then polling and the registry check start.
            if (settingData.STAND_ALONE_MODE)
            {
                InitBleDeviceManager();
            }
            else
            {
                timer_main_Tick(null, null);
                timer_main.Start();
                RegCheck();
            }

            TopMost = settingData.TOP_MOST;

        }

        /// <summary>
        /// If the registry entry is missing, this writes it and returns false. It also tells the
        /// user to start BattMonUI when no process of that name is running, or to restart it
        /// otherwise. Returns true when the entry already existed.
        /// </summary>
        private bool RegCheck()
        {

            if (!Regedit.ExistReg())
            {
                Regedit.SetReg();

                if (Process.GetProcessesByName("BattMonUI").Length == 0)
                {

                    MessageBox.Show("Bluetooth Battery Monitorを起動してください。", "初期設定完了", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                }
                else
                {
                    MessageBox.Show("Bluetooth Battery Monitorを再起動してください。", "初期設定完了", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                }

                return false;
            }
            return true;
        }



        /// <summary>
        /// Writes the window geometry and every setting into saveData and persists it. saveData is
        /// assigned only in SettingLoad, so a call made before the form has loaded writes nothing.
        /// </summary>
        private void SettingSave()
        {
            if (saveData != null)
            {
                saveData.SetWindowPosition("MainForm", this);
                saveData.SetWindowSize("MainForm", this);
                saveData.SetBoolean("VISIBLE_NOCONNECT", settingData.VISIBLE_NOCONNECT);
                saveData.SetBoolean("VISIBLE_ZERO", settingData.VISIBLE_ZERO);
                saveData.SetBoolean("VISIBLE_UNIQUE", settingData.VISIBLE_UNIQUE);
                saveData.SetBoolean("TOP_MOST", settingData.TOP_MOST);
                saveData.SetBoolean("AUTO_SIZE", settingData.AUTO_SIZE);
                saveData.SetBoolean("ADJUST_UP", settingData.ADJUST_UP);
                saveData.SetBoolean("VISIBLE_COLOR_METER", settingData.VISIBLE_COLOR_METER);
                saveData.SetBoolean("STAND_ALONE_MODE", settingData.STAND_ALONE_MODE);
                saveData.SetBoolean("DARK_MODE", settingData.DARK_MODE);
                saveData.SetBoolean("WINDOW_DWM", settingData.WINDOW_DWM);
                saveData.SetStringList("HIDE_LIST", settingData.HIDE_LIST);

                saveData.SetStringList("HIDDEN_DEVICE_KEYS", settingData.HIDDEN_DEVICE_KEYS);

                saveData.SetStringList("DEVICE_ORDER", settingData.DEVICE_ORDER);

                SaveDataManager.Save(saveData);
            }
        }

        /// <summary>
        /// The window is restored before the flags are read, so the first restored position and
        /// size become the startup values. AUTO_SIZE, VISIBLE_COLOR_METER and STAND_ALONE_MODE
        /// default to true here; the other flags use GetBoolean's own default.
        /// </summary>
        private void SettingLoad()
        {
            saveData = SaveDataManager.Load();

            saveData.RestoreWindowPosition("MainForm", this);
            saveData.RestoreWindowSize("MainForm", this);

            // The ?? operator keeps values that are already set, so only the first load in a
            // process records them.
            initialTop = initialTop ?? this.Top;
            initialLeft = initialLeft ?? this.Left;
            initialSize = initialSize ?? this.ClientSize;

            settingData.VISIBLE_NOCONNECT = saveData.GetBoolean("VISIBLE_NOCONNECT");
            settingData.VISIBLE_ZERO = saveData.GetBoolean("VISIBLE_ZERO");

            settingData.AUTO_SIZE = saveData.GetBoolean("AUTO_SIZE", true);

            settingData.ADJUST_UP = saveData.GetBoolean("ADJUST_UP");

            settingData.VISIBLE_COLOR_METER = saveData.GetBoolean("VISIBLE_COLOR_METER", true);

            settingData.STAND_ALONE_MODE = saveData.GetBoolean("STAND_ALONE_MODE", true);

            settingData.DARK_MODE = saveData.GetBoolean("DARK_MODE");

            settingData.WINDOW_DWM = saveData.GetBoolean("WINDOW_DWM");

            settingData.VISIBLE_UNIQUE = saveData.GetBoolean("VISIBLE_UNIQUE");

            settingData.TOP_MOST = saveData.GetBoolean("TOP_MOST");

            settingData.HIDE_LIST = saveData.GetStringList("HIDE_LIST");

            settingData.HIDDEN_DEVICE_KEYS = saveData.GetStringList("HIDDEN_DEVICE_KEYS");

            settingData.DEVICE_ORDER = saveData.GetStringList("DEVICE_ORDER");
        }

        /// <summary>
        /// Opens the settings dialog modally with the current settings and the last device array.
        /// On OK, TopMost is applied at once. A changed STAND_ALONE_MODE swaps the data source and
        /// clears both arrays; an unchanged mode only redraws with the new settings. Settings are
        /// saved whichever button was chosen, then the dialog is disposed.
        /// </summary>
        private void 設定ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SettingForm settingForm = new SettingForm(settingData, oldInfo);
            settingForm.StartPosition = FormStartPosition.CenterParent;
            AddOwnedForm(settingForm);
            if (settingForm.ShowDialog().Equals(DialogResult.OK))
            {
                SettingData newSettingData = settingForm.GetSettingResult();

                TopMost = newSettingData.TOP_MOST;

                if (settingData.STAND_ALONE_MODE != newSettingData.STAND_ALONE_MODE)
                {
                    // Switching to stand-alone starts a fresh BLE watcher and stops monitor
                    // polling. Switching back stops BLE reads, restarts polling and warns if the
                    // monitor process is not running. That warning appears only when the registry
                    // check did not already show its own message.
                    if (newSettingData.STAND_ALONE_MODE)
                    {
                        InitBleDeviceManager();
                        timer_main.Stop();
                    }
                    else
                    {
                        StopBleDeviceManager();
                        timer_main.Start();

                        if (RegCheck() && Process.GetProcessesByName("BattMonUI").Length == 0)
                        {
                            MessageBox.Show("Bluetooth Battery Monitorを起動してください。", "注意", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                        }
                    }

                    // Emptying both arrays drops the entries from the previous source, and the
                    // redraw below passes the Device Checking text as its message.
                    oldInfo = new BluetoothBatteryInfo[0];
                    bleInfo = new BluetoothBatteryInfo[0];

                    SizeUpdate();
                    settingData = newSettingData;

                    if (oldInfo != null)
                    {
                        UpdateStatusView(oldInfo, "Bluetooth Battery Gadget\r\nDevice Checking...");
                    }
                }
                else
                {
                    settingData = newSettingData;
                    if (oldInfo != null)
                    {
                        UpdateStatusView(oldInfo);
                    }
                }
            }

            SettingSave();

            settingForm.Dispose();
        }


        /// <summary>
        /// Persists the settings on every close, including one from the exit menu item.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            SettingSave();
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
        }


        /// <summary>
        /// Saves only on logoff and system shutdown; other reasons for the session ending are
        /// ignored.
        /// </summary>
        private void SystemEvents_SessionEnding(object sender, Microsoft.Win32.SessionEndingEventArgs e)
        {
            if (e.Reason == SessionEndReasons.Logoff ||
                    e.Reason == SessionEndReasons.SystemShutdown)
            {
                SettingSave();
            }
        }

        /// <summary>
        /// Close raises FormClosing, which saves the settings.
        /// </summary>
        private void 終了ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }


        /// <summary>
        /// In stand-alone mode the tick is skipped until the first BLE read has filled bleInfo, so
        /// the startup message stays up. Monitor mode awaits the client, while stand-alone mode
        /// starts from an empty array and ends up with just the BLE entries. timer_ble_Tick also
        /// calls this directly after each BLE read.
        /// </summary>
        private async void timer_main_Tick(object sender, EventArgs e)
        {

            if (settingData.STAND_ALONE_MODE && bleInfo == null)
            {
                return;
            }
            // 接続デバイス
            BluetoothBatteryInfo[] info = new BluetoothBatteryInfo[0];

            if (!settingData.STAND_ALONE_MODE)
            {
                info = await client.GetBluetoothBatteryInfoArray();
            }


            // Monitor entries come first and BLE entries follow.
            if (info != null && bleInfo != null)
            {

                info = info.Concat(bleInfo).ToArray();

            }
            UpdateStatusView(info);

            GC.Collect();// 念のため
        }

        /// <summary>
        /// Fills the rows from the entries settingData.GetVisibleDevices yields, at most 15, and
        /// hides the remaining rows. It then sets the height, colours, tooltip and timer intervals
        /// from how many rows are shown. message serves as the tooltip and as the centred label
        /// when nothing is shown.
        /// </summary>
        private void UpdateStatusView(BluetoothBatteryInfo[] info, string message = "no device")
        {
            string notifyIconText = "";

            int index = 0;
            foreach (DeviceDisplayEntry entry in settingData.GetVisibleDevices(info).Take(MAX_DEVICE_NUM))
            {
                BluetoothBatteryInfo device = entry.Info;

                BatteryStatus s = status[index++];
                Bitmap icon = LoadIcon(device.icon, settingData.DARK_MODE);

                s.SetStatus(device.name, device.level, device.connected, icon, settingData);

                // A tooltip line such as "85% : Mouse" plus CRLF is 13 characters. A line that
                // would push the text past 127 characters is dropped, which keeps within the limit
                // SetNotifyIconText enforces; a shorter line later on can still fit.
                string last = notifyIconText;

                notifyIconText += string.Format("{0}% : {1}\r\n", device.level, device.name);
                if (notifyIconText.Length > 127)
                {
                    notifyIconText = last;
                }

                s.Visible = true;
            }

            for (int i = index; i < status.Length; i++)
            {
                status[i].Visible = false;
            }

            // The height follows the number of rows shown: with rows 40 pixels high and 3 devices
            // it is 6 + 46 * 3 + 2 = 146. With ADJUST_UP, the bottom edge measured before resizing
            // is kept, so the window grows or shrinks upward.
            if (settingData.AUTO_SIZE)
            {
                int bottom = this.Top + this.Height;
                int height = MARGIN + (status[0].Height + MARGIN) * index + 2;
                if (this.Height != height)
                {
                    this.Height = height;
                    SizeUpdate();
                }
                if (settingData.ADJUST_UP)
                {
                    this.Top = bottom - this.Height;
                }
            }

            if (settingData.DARK_MODE)
            {
                this.BackColor = SystemColors.ControlDarkDark;
                label_message.ForeColor = SystemColors.ControlLightLight;
            }
            else
            {
                this.BackColor = SystemColors.Control;
                label_message.ForeColor = Color.FromArgb(48, 48, 48);
            }

            if (notifyIconText.Length == 0)
            {
                notifyIconText = message;
            }

            SetNotifyIconText(notifyIcon, notifyIconText);

            // With no rows shown, polling speeds up to every 5000 ms for the monitor and every
            // 30000 ms for BLE, instead of 10000 and 120000. The message label is then centred and
            // shown.
            if (index == 0)
            {
                timer_main.Interval = UPDATE_INTERVAL_SEC * 1000 / 2;
                timer_ble.Interval = UPDATE_INTERVAL_SEC_BLE * 1000 / 4;
                label_message.Text = message;
                label_message.Visible = true;
                SizeUpdate();
            }
            else
            {
                timer_main.Interval = UPDATE_INTERVAL_SEC * 1000;
                timer_ble.Interval = UPDATE_INTERVAL_SEC_BLE * 1000;
                label_message.Visible = false;
            }

            // Stored after drawing, so the settings dialog and later redraws see the same array.
            this.oldInfo = info;

            this.Refresh();
        }


        /// <summary>
        /// Sets the tray tooltip through NotifyIcon's non-public members instead of its Text
        /// property, so the only length check is the one here: text of 128 characters or more
        /// throws.
        /// </summary>
        public static void SetNotifyIconText(NotifyIcon ni, string text)
        {
            if (text.Length >= 128)
            {
                throw new ArgumentOutOfRangeException("Text limited to 127 characters");
            }
            Type t = typeof(NotifyIcon);
            const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
            t.GetField("text", hidden).SetValue(ni, text);
            // The shell copy is refreshed only when the icon is already added. Otherwise the
            // stored text is used once the icon is added. A framework without the field (Mono)
            // shows the new text through its UpdateSystray.
            FieldInfo added = t.GetField("added", hidden);
            if (added == null)
                t.GetMethod("UpdateSystray", hidden).Invoke(ni, null);
            else if ((bool)added.GetValue(ni))
                t.GetMethod("UpdateIcon", hidden).Invoke(ni, new object[] { true });
        }


        /// <summary>
        /// iconPath is expected in the form "file,index", for example "lib.dll,3", and each path
        /// and colour pair is loaded only once. Any failure, such as a missing comma or a
        /// non-numeric index, is swallowed and null is returned. The bitmaps returned are shared
        /// cache entries.
        /// </summary>
        private Bitmap LoadIcon(string iconPath, bool nega = false)
        {
            Bitmap image = null;
            if (iconPath != null)
            {
                try
                {
                    if (!iconDictionary.ContainsKey(iconPath + nega.ToString()))
                    {
                        string[] file_index = iconPath.Split(',');

                        Icon icon = IconLoader.GetIconFromEXEDLL(file_index[0], int.Parse(file_index[1]), true);

                        if (nega)
                        {
                            iconDictionary[iconPath + nega.ToString()] = ChangeToNegativeImage(icon.ToBitmap());
                        }
                        else
                        {
                            iconDictionary[iconPath + nega.ToString()] = icon.ToBitmap();
                        }
                        icon.Dispose();
                    }

                    image = iconDictionary[iconPath + nega.ToString()];
                }
                catch (Exception)
                {
                }
            }

            return image;
        }

        /// <summary>
        /// Inverts the blue, green and red bytes of every pixel in place, leaves a fourth byte
        /// untouched, and returns the same bitmap. Each channel becomes 360 minus its value, capped
        /// at 255: 0 and 100 both give 255, 200 gives 160, and 255 gives 105. Formats other than 24
        /// or 32 bits per pixel, and bottom-up bitmaps, throw inside the try and come back
        /// unchanged.
        /// </summary>
        public static Bitmap ChangeToNegativeImage(Bitmap img)
        {

            const int maxColor = 360;


            try
            {
                System.Drawing.Imaging.PixelFormat pixelFormat = img.PixelFormat;
                int pixelSize = Image.GetPixelFormatSize(pixelFormat) / 8;
                if ((pixelSize < 3) || (4 < pixelSize))
                {
                    throw new ArgumentException("1ピクセルあたり24または32ビットの形式のイメージのみ有効です。", "img");
                }
                System.Drawing.Imaging.BitmapData bmpData =
                    img.LockBits(
                        new Rectangle(0, 0, img.Width, img.Height),
                        System.Drawing.Imaging.ImageLockMode.ReadWrite, pixelFormat);
                if (bmpData.Stride < 0)
                {
                    img.UnlockBits(bmpData);
                    throw new ArgumentException("ボトムアップ形式のイメージには対応していません。", "img");
                }
                IntPtr ptr = bmpData.Scan0;
                // Copies whole rows including padding, since Stride can exceed Width * pixelSize;
                // index therefore steps by Stride per row.
                byte[] pixels = new byte[bmpData.Stride * img.Height];
                System.Runtime.InteropServices.Marshal.Copy(ptr, pixels, 0, pixels.Length);
                for (int y = 0; (y < bmpData.Height); y++)
                {
                    for (int x = 0; (x < bmpData.Width); x++)
                    {
                        int index = (y * bmpData.Stride) + (x * pixelSize);
                        pixels[index + 0] = (byte)Math.Min(255, maxColor - pixels[index + 0]);
                        pixels[index + 1] = (byte)Math.Min(255, maxColor - pixels[index + 1]);
                        pixels[index + 2] = (byte)Math.Min(255, maxColor - pixels[index + 2]);
                    }
                }
                System.Runtime.InteropServices.Marshal.Copy(pixels, 0, ptr, pixels.Length);
                img.UnlockBits(bmpData);
            }
            catch (Exception)
            {
            }
            return img;
        }


        /// <summary>
        /// The designer's size settings can raise this before Load has created the rows. SizeUpdate
        /// copes with that because it stops at the first empty slot.
        /// </summary>
        private void MainForm_SizeChanged(object sender, EventArgs e)
        {
            if (status == null)
            {
                return;
            }
            SizeUpdate();
        }

        /// <summary>
        /// Centres the message label and stretches each created row to the window width less the
        /// margins: a window 240 pixels wide gives rows 240 - 12 - 2 = 226 wide, starting at x = 6.
        /// Rows are created in order, so stopping at the first null skips only rows not yet made.
        /// </summary>
        private void SizeUpdate()
        {
            label_message.Top = this.Height / 2 - label_message.Height / 2;
            label_message.Left = this.Width / 2 - label_message.Width / 2;
            for (int i = 0; i < MAX_DEVICE_NUM && status[i] != null; i++)
            {
                status[i].Left = MARGIN;
                status[i].Width = this.Width - MARGIN * 2 - 2;
            }
            this.Refresh();
        }

        /// <summary>
        /// Moves the window to (20, 20) on the screen without changing its size, then saves.
        /// </summary>
        private void 表示位置を初期化ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Top = 20;
            this.Left = 20;

            SettingSave();
        }

        /// <summary>
        /// Returns to the position and client size first restored in this process. The fallbacks
        /// apply only if SettingLoad never ran.
        /// </summary>
        private void 起動時の位置にToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Top = initialTop ?? 20;
            this.Left = initialLeft ?? 20;
            this.ClientSize = initialSize ?? new Size(300, 200);

            SettingSave();
        }



        /// <summary>
        /// Stops BLE reads and any previous watcher before starting a new one, so only one
        /// manager's callbacks drive the display.
        /// </summary>
        private void InitBleDeviceManager()
        {
            timer_ble.Stop();

            if (bleDeviceManager != null)
            {
                bleDeviceManager.StopBleDeviceWatcher();
                bleDeviceManager = null;
            }

            bleDeviceManager = new BleDeviceManager(this);
            bleDeviceManager.BleDevicesOnEnumerationComplete = BleDevicesOnEnumerationComplete;
            bleDeviceManager.BleDevicesOnStop = BleDevicesOnStop;
            bleDeviceManager.StartBleDeviceWatcher();
        }

        private void StopBleDeviceManager()
        {
            bleDeviceManager.StopBleDeviceWatcher();
            timer_ble.Enabled = false;
        }

        /// <summary>
        /// Called by the manager when its watcher stops. While a manager is still assigned, a new
        /// one is created and started after 100 ms, so scanning resumes.
        /// </summary>
        private async void BleDevicesOnStop()
        {
            if (bleDeviceManager != null)
            {
                Console.WriteLine(DateTime.Now.ToString() + " : BleDeviceManager restart.");

                await Task.Delay(100);
                bleDeviceManager = new BleDeviceManager(this);
                bleDeviceManager.BleDevicesOnEnumerationComplete = BleDevicesOnEnumerationComplete;
                bleDeviceManager.BleDevicesOnStop = BleDevicesOnStop;
                bleDeviceManager.StartBleDeviceWatcher();
            }
        }

        // BLEデバイスの収集処理が終了したら実行
        private void BleDevicesOnEnumerationComplete(BluetoothLEDeviceDisplay[] display)
        {
            // Reads the batteries right after enumeration, then schedules reads every 120000 ms.
            timer_ble_Tick(null, null);
            timer_ble.Interval = UPDATE_INTERVAL_SEC_BLE * 1000;
            timer_ble.Start();
        }


        // BLEデバイスからバッテリー情報収集
        private async void timer_ble_Tick(object sender, EventArgs e)
        {
            // Reads each device's battery in turn, awaiting one before starting the next, then
            // publishes the whole array at once. It then runs the main tick so bleInfo is merged
            // and shown.
            BluetoothLEDeviceDisplay[] display = bleDeviceManager.GetBluetoothLEDeviceDisplays();
            BluetoothBatteryInfo[] info = new BluetoothBatteryInfo[display.Length];

            for (int i = 0; i < display.Length; i++)
            {
                info[i] = new BluetoothBatteryInfo();

                info[i].DeviceId = display[i].Id;

                info[i].level = await display[i].GetBatteryVolume();
                info[i].name = display[i].Name;
                info[i].connected = display[i].IsConnected;
                info[i].icon = display[i].Icon;
            }
            bleInfo = info;
            timer_main_Tick(null, null);

        }




        /// <summary>
        /// A left click brings the window to the front; right-click opens the ContextMenuStrip set
        /// in the designer.
        /// </summary>
        private void notifyIcon_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.Activate();
            }
        }


        // ウィンドウ移動などの動作
        public void MainForm_MouseDown(object sender, MouseEventArgs e)
        {
            // マウスボタンが押されたときは、その位置を記憶する
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                // mouseMoved is reset so that a plain click does not trigger a save on release.
                mousePoint = new Point(e.X, e.Y);
                mouseMoved = false;
            }
        }

        // ウィンドウ移動などの動作
        public void MainForm_MouseMove(object sender, MouseEventArgs e)
        {
            // マウスが左ボタンが押されながらウィンドウの上を移動した時
            // 移動先のマウス位置を求め、ウィンドウを移動させる
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                // The offset moves the window and the control under the cursor with it, so the
                // next event's coordinates are again close to mousePoint. For example, a press at
                // (10, 10) followed by a move at (15, 12) shifts the window 5 right and 2 down.
                this.Left += e.X - mousePoint.X;
                this.Top += e.Y - mousePoint.Y;
                mouseMoved = true;
            }
        }

        /// <summary>
        /// Saves the new position only after a drag; mouseMoved is cleared on the next press.
        /// </summary>
        public void MainForm_MouseUp(object sender, MouseEventArgs e)
        {
            if (mouseMoved)
            {
                SettingSave();
            }
        }



        // WndProcをoverride
        protected override void WndProc(ref Message m)
        {
            // Inside the client area widened by one pixel, edge bands become resize zones; any
            // other point falls through to base handling. Returning before base.WndProc makes the
            // Result set here the answer.
            if (m.Msg == WM_NCHITTEST) // マウスのヒットテストに関するイベント
            {
                // 画面上の座標をウィンド上の座標に変換
                // Each coordinate is a signed 16-bit word, negative on a monitor left of or above
                // the primary one.
                Point pos =
                    this.PointToClient(new Point((short)(long)m.LParam, (short)((long)m.LParam >> 16)));
                if (ClientRectangle.Right + 1 >= pos.X)
                {
                    if (ClientRectangle.Left - 1 <= pos.X)
                    {
                        if (ClientRectangle.Top - 1 <= pos.Y)
                        {
                            if (ClientRectangle.Bottom + 1 >= pos.Y)
                            {
                                // マウスがウィンドウ境界上にあるかを調べる
                                if (ClientRectangle.Left + HIT_MARGIN > pos.X)
                                {
                                    // マウスがウィンドウの左側境界上にあるとき
                                    if (ClientRectangle.Top + HIT_MARGIN > pos.Y)
                                    {
                                        // マウスがウィンドウの左上角部上にあるとき
                                        m.Result = (IntPtr)(HTTOPLEFT);
                                        return;
                                    }
                                    if (ClientRectangle.Bottom - HIT_MARGIN < pos.Y)
                                    {
                                        // マウスがウィンドウの左下角部上にあるとき
                                        m.Result = (IntPtr)(HTBOTTOMLEFT);
                                        return;
                                    }
                                    // それ以外のとき
                                    m.Result = (IntPtr)(HTLEFT);
                                    return;
                                }
                                // The right band is three times as wide, 24 pixels: with a client
                                // area 238 wide, any x above 214 counts as the right edge. Its
                                // corners reach 24 pixels in from the top or bottom, while the
                                // left, top and bottom bands are 8 pixels. Because the left test
                                // runs first, it wins where both bands overlap.
                                if (ClientRectangle.Right - HIT_MARGIN * 3 < pos.X)
                                {
                                    // マウスがウィンドウの右側境界上にあるとき
                                    if (ClientRectangle.Top + HIT_MARGIN * 3 > pos.Y)
                                    {
                                        // マウスがウィンドウの右上角部上にあるとき
                                        m.Result = (IntPtr)(HTTOPRIGHT);
                                        return;
                                    }
                                    if (ClientRectangle.Bottom - HIT_MARGIN * 3 < pos.Y)
                                    {
                                        //マウスがウィンドウの右下角部上にあるとき
                                        m.Result = (IntPtr)(HTBOTTOMRIGHT);
                                        return;
                                    }
                                    // それ以外のとき
                                    m.Result = (IntPtr)(HTRIGHT);
                                    return;
                                }
                                if (ClientRectangle.Top + HIT_MARGIN > pos.Y)
                                {
                                    // マウスがウィンドウの上側境界上にあるとき
                                    m.Result = (IntPtr)(HTTOP);
                                    return;
                                }
                                if (ClientRectangle.Bottom - HIT_MARGIN < pos.Y)
                                {
                                    // マウスがウィンドウの下側境界上にあるとき
                                    m.Result = (IntPtr)(HTBOTTOM);
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            else if (m.Msg == WM_NCPAINT)
            {
                // Each non-client paint re-applies the rendering policy and zero frame margins,
                // but only when the DWM option is on, the OS major version is 6 or later and
                // composition is enabled. Base painting then proceeds.
                if (settingData.WINDOW_DWM && !this.DesignMode && 6 <= System.Environment.OSVersion.Version.Major)
                {
                    bool enabled = false;
                    DwmIsCompositionEnabled(out enabled);

                    if (enabled)
                    {
                        // Set Policy
                        int policy = 2; // The window is transparent
                        // Byte size of the int policy value passed by reference.
                        int size = 4;
                        DwmSetWindowAttribute(this.Handle, DWMWINDOWATTRIBUTE.NCRenderingPolicy, ref policy, size);

                        // Set Margin
                        MARGINS margins = new MARGINS();
                        margins.leftWidth = margins.rightWidth = margins.topHeight = margins.bottomHeight = 0;
                        DwmExtendFrameIntoClientArea(this.Handle, ref margins);
                    }
                }
            }
            base.WndProc(ref m);
        }

        private void 表示非表示切替ToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }
    }
}
