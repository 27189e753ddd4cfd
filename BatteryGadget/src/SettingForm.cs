/*
 * Shows a settings dialog for a battery display and hands back a settings object. On load it
 * copies the flags of the given SettingData into check boxes. It also lists the devices in the
 * order that SettingData.OrderDevices returns, where a checked row means the device is hidden.
 * Rows can be reordered by dragging, and a thin panel marks the drop point. OK builds a fresh
 * SettingData from the check boxes, the current row order and the checked keys, and updates the
 * login-startup registry entry. The caller then reads the result through GetSettingResult.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BatteryGadget
{
	public class SettingForm : Form
	{
		/// <summary>
		/// Replaced by the caller's object in the constructor, and replaced again by a new instance
		/// only when OK is clicked, so Cancel returns the object that was passed in.
		/// </summary>
		private SettingData setting = new SettingData();
		private readonly ListView deviceList = new ListView();
		/// <summary>
		/// A two-pixel line drawn inside the list to show where a dragged row will land.
		/// </summary>
		private readonly Panel dropIndicator = new Panel();

		//===========================================================
		//  コンストラクタ
		//===========================================================
		public SettingForm(SettingData settingData, BluetoothBatteryInfo[] info)
		{
			// Must run first because InitializeDeviceList adds controls to groupBox1, which is
			// created here; setting must also be assigned before the list is built, since it calls
			// setting.OrderDevices.
			InitializeComponent();
			setting = settingData;
			InitializeDeviceList(info);
		}

		private void InitializeDeviceList(BluetoothBatteryInfo[] info)
		{
			Label label = new Label {
				Text = "ドラッグで順番を変更／チェックで非表示",
				Dock = DockStyle.Top,
				Height = 24,
				TextAlign = ContentAlignment.MiddleLeft
			};
			deviceList.Dock = DockStyle.Fill;
			deviceList.View = View.Details;
			deviceList.CheckBoxes = true;
			deviceList.FullRowSelect = true;
			deviceList.MultiSelect = false;
			deviceList.HideSelection = false;
			deviceList.ShowItemToolTips = true;
			deviceList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			deviceList.AllowDrop = true;
			deviceList.Columns.Add("デバイス", 190);
			deviceList.Columns.Add("状態", 87);
			deviceList.ItemDrag += DeviceList_ItemDrag;
			// DragEnter shares the DragOver handler, so the Move effect and the indicator appear
			// as soon as the pointer enters the list.
			deviceList.DragEnter += DeviceList_DragOver;
			deviceList.DragOver += DeviceList_DragOver;
			deviceList.DragDrop += DeviceList_DragDrop;
			deviceList.DragLeave += (sender, e) => dropIndicator.Visible = false;

			DeviceDisplayEntry[] entries = setting.OrderDevices(info);
			// Collects names that occur more than once, including a null name shared by several
			// devices, so only those rows get an occurrence suffix such as " (2)".
			HashSet<string> duplicateNames = new HashSet<string>(entries
				.GroupBy(device => device.Info.name)
				.Where(group => group.Count() > 1)
				.Select(group => group.Key));

			foreach (DeviceDisplayEntry entry in entries)
			{
				BluetoothBatteryInfo device = entry.Info;
				string name = device.name ?? "(名称なし)";
				if (duplicateNames.Contains(device.name))
				{
					name += " (" + entry.NameOccurrence + ")";
				}
				// A negative level means no percentage is known and only the connection word is
				// shown; for example, connected at 80 gives "接続 / 80%".
				string state = (device.connected ? "接続" : "未接続") +
					(device.level < 0 ? "" : " / " + device.level + "%");
				// Tag keeps the entry so that the OK handler can rebuild the order and the hidden
				// keys from the rows in their final order.
				ListViewItem item = new ListViewItem(name) {
					Tag = entry,
					Checked = setting.IsHidden(entry),
					ToolTipText = name + "\r\n" + state + "\r\n" +
						(device.DeviceId ?? "Monitor: 同名・同アイコンのデバイスは取得順で識別します。")
				};
				item.SubItems.Add(state);
				deviceList.Items.Add(item);
			}

			groupBox1.Controls.Add(deviceList);
			groupBox1.Controls.Add(label);
			dropIndicator.BackColor = SystemColors.Highlight;
			// Disabled so that the indicator does not take mouse input away from the list
			// underneath it.
			dropIndicator.Enabled = false;
			dropIndicator.Visible = false;
			deviceList.Controls.Add(dropIndicator);
		}

		private void DeviceList_ItemDrag(object sender, ItemDragEventArgs e)
		{
			if (e.Button != MouseButtons.Left) return;
			try
			{
				// DoDragDrop returns only when the drag ends, so the finally block hides the
				// indicator whether the drop succeeded or was cancelled.
				deviceList.DoDragDrop(e.Item, DragDropEffects.Move);
			}
			finally
			{
				dropIndicator.Visible = false;
			}
		}

		private ListViewItem GetDraggedItem(DragEventArgs e)
		{
			// Rejects anything that is not a ListViewItem from this same list, such as data
			// dragged in from another program.
			if (!(e.Data.GetData(typeof(ListViewItem)) is ListViewItem item) || item.ListView != deviceList)
			{
				return null;
			}
			return item;
		}

		private int GetDropIndex(Point point)
		{
			// Hit-tests at x = 8 so that any horizontal pointer position maps to a row. The lower
			// half of a row targets the slot after it: for a row at index 3 with top 40 and height
			// 17, y = 45 gives 3 and y = 50 gives 4.
			ListViewItem item = deviceList.GetItemAt(8, point.Y);
			if (item != null)
			{
				return item.Index + (point.Y >= item.Bounds.Top + (item.Bounds.Height / 2) ? 1 : 0);
			}
			// Off any row: above the top visible row (the header of a scrolled list too) gives
			// that row's index, 0 unless scrolled; anything else (blank space below) gives the
			// end of the list.
			return deviceList.Items.Count > 0 && point.Y < deviceList.TopItem.Bounds.Top
				? deviceList.TopItem.Index : deviceList.Items.Count;
		}

		private void DeviceList_DragOver(object sender, DragEventArgs e)
		{
			if (GetDraggedItem(e) == null)
			{
				e.Effect = DragDropEffects.None;
				dropIndicator.Visible = false;
				return;
			}

			e.Effect = DragDropEffects.Move;
			// Drag event coordinates are screen-based and must be converted before hit-testing.
			Point point = deviceList.PointToClient(new Point(e.X, e.Y));
			ListViewItem topItem = deviceList.TopItem;
			// Auto-scrolls by at most one row per DragOver event: up when within 36 px of the top,
			// which includes the header.
			if (topItem != null && point.Y < 36 && topItem.Index > 0)
			{
				deviceList.EnsureVisible(topItem.Index - 1);
			}
			else if (point.Y > deviceList.ClientSize.Height - 20)
			{
				ListViewItem lastVisible = null;
				// Scans upward one pixel at a time from the bottom edge to find the lowest visible
				// row, then reveals the row after it.
				for (int y = deviceList.ClientSize.Height - 1; y >= 0 && lastVisible == null; y -= 1)
				{
					lastVisible = deviceList.GetItemAt(8, y);
				}
				if (lastVisible != null && lastVisible.Index + 1 < deviceList.Items.Count)
				{
					deviceList.EnsureVisible(lastVisible.Index + 1);
				}
			}
			int targetIndex = GetDropIndex(point);
			// Items.Count is at least one here because the dragged item belongs to this list.
			// Index Count means after the last row, so the line goes at that row's bottom edge.
			int indicatorY = targetIndex < deviceList.Items.Count
				? deviceList.Items[targetIndex].Bounds.Top
				: deviceList.Items[deviceList.Items.Count - 1].Bounds.Bottom;
			dropIndicator.SetBounds(1, indicatorY, deviceList.ClientSize.Width - 2, 2);
			dropIndicator.BringToFront();
			dropIndicator.Visible = true;
		}

		private void DeviceList_DragDrop(object sender, DragEventArgs e)
		{
			dropIndicator.Visible = false;
			ListViewItem item = GetDraggedItem(e);
			if (item == null) return;
			int targetIndex = GetDropIndex(deviceList.PointToClient(new Point(e.X, e.Y)));
			// Removing the item first shifts later rows up by one. For example, moving row 1 to
			// slot 4 inserts it at 3, and slots 1 or 2 leave it where it is.
			if (targetIndex > item.Index) targetIndex -= 1;
			if (targetIndex == item.Index) return;
			// The check state is captured and reapplied after the reinsert, so a move keeps the
			// row's hidden flag.
			bool checkedState = item.Checked;
			// Batches the remove and insert into one repaint; the finally block keeps the list
			// from staying frozen if anything throws.
			deviceList.BeginUpdate();
			try
			{
				deviceList.Items.Remove(item);
				deviceList.Items.Insert(targetIndex, item);
				item.Checked = checkedState;
				item.Selected = true;
				item.Focused = true;
				item.EnsureVisible();
			}
			finally
			{
				deviceList.EndUpdate();
			}
		}

		//===========================================================
		//  現在の設定を取得
		//===========================================================
		public SettingData GetSettingResult()
		{
			// Returns the new instance after OK, otherwise the object given to the constructor.
			return setting;
		}

		//===========================================================
		//  フォームロード
		//===========================================================
		private void SettingForm_Load(object sender, EventArgs e)
		{
			// A position of 0,0 is taken as unset and the dialog is centred over Owner, so an
			// owner must be set for this branch.
			if (Top == 0 && Left == 0)
			{
				Left = Owner.Left + (Owner.Width / 2) - (Width / 2);
				Top  = Owner.Top  + (Owner.Height / 2) - (Height / 2);
			}

			checkBox_noconnected.Checked    = setting.VISIBLE_NOCONNECT;
			checkBox_zerobattery.Checked    = setting.VISIBLE_ZERO;
			checkBox_autosize.Checked       = setting.AUTO_SIZE;
			checkBox_adjustup.Checked       = setting.ADJUST_UP;
			checkBox_colorbar.Checked       = setting.VISIBLE_COLOR_METER;

			checkBox_darkmode.Checked       = setting.DARK_MODE;
			// This box is the inverse of STAND_ALONE_MODE; OK inverts it back.
			checkBox_ble.Checked            = !setting.STAND_ALONE_MODE;
			checkBox_dwm.Checked            = setting.WINDOW_DWM;
			checkBox_top.Checked            = setting.TOP_MOST;
			checkBox_unique.Checked         = setting.VISIBLE_UNIQUE;

			// Reads the startup state from the registry rather than from the settings object.
			checkBox_startup.Checked        = Regedit.ExistStartup();

			TopMost = setting.TOP_MOST;
		}

		//===========================================================
		//  OKボタン押下
		//===========================================================
		private void button_ok_Click(object sender, EventArgs e)
		{
			// The button's DialogResult closes the dialog after this handler runs. Any SettingData
			// member not assigned below keeps the default of a new instance.
			SettingData sd = new SettingData();
			sd.VISIBLE_NOCONNECT   = checkBox_noconnected.Checked;
			sd.VISIBLE_ZERO        = checkBox_zerobattery.Checked;
			sd.AUTO_SIZE           = checkBox_autosize.Checked;
			sd.ADJUST_UP           = checkBox_adjustup.Checked;
			sd.VISIBLE_COLOR_METER = checkBox_colorbar.Checked;

			sd.DARK_MODE           = checkBox_darkmode.Checked;
			sd.STAND_ALONE_MODE    = !checkBox_ble.Checked;
			sd.WINDOW_DWM          = checkBox_dwm.Checked;
			sd.TOP_MOST            = checkBox_top.Checked;
			sd.VISIBLE_UNIQUE      = checkBox_unique.Checked;
			// The existing lists are carried over before UpdateDevicePreferences is given the
			// entries in their current row order and the keys of the checked rows.
			sd.HIDE_LIST = setting.HIDE_LIST;
			sd.HIDDEN_DEVICE_KEYS = setting.HIDDEN_DEVICE_KEYS;
			sd.DEVICE_ORDER = setting.DEVICE_ORDER;
			sd.UpdateDevicePreferences(
				deviceList.Items.Cast<ListViewItem>().Select(item => (DeviceDisplayEntry)item.Tag).ToArray(),
				deviceList.CheckedItems.Cast<ListViewItem>()
					.Select(item => ((DeviceDisplayEntry)item.Tag).Key)
					.ToArray());

			setting = sd;

			// スタートアップ
			if (checkBox_startup.Checked)
			{
				Regedit.SetStartup();
			}
			else if (Regedit.ExistStartup())
			{
				Regedit.DeleteStartup();
			}
		}

		//===========================================================
		//  フォーカスが途切れたとき
		//===========================================================
		private void SettingForm_Deactivate(object sender, EventArgs e)
		{
		}

		//===========================================================
		//  ドラッグのための記録
		//===========================================================
		private Point mousePoint = new Point();
		/// <summary>
		/// Records the form-relative point of a left press; the move handler shifts the form by the
		/// offset from it.
		/// </summary>
		public void SettingForm_MouseDown(object sender, MouseEventArgs e)
		{
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
			{
				mousePoint = new Point(e.X, e.Y);
			}
		}

		//===========================================================
		//  ドラッグ中
		//===========================================================
		public void SettingForm_MouseMove(object sender, MouseEventArgs e)
		{
			// Moving by the pointer's offset from the pressed point keeps that point under the
			// cursor while the form is dragged.
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
			{
				this.Left += e.X - mousePoint.X;
				this.Top += e.Y - mousePoint.Y;
			}
		}

		//===========================================================
		//  DWM適用
		//===========================================================
		#region DWMapi
		private const int WM_NCPAINT = 0x85;
		private const int WM_SYSCOMMAND = 0x112;
		private const int WM_SETCURSOR = 0x0020;
		private const int WM_NCHITTEST = 0x84;
		private const int WM_NCLBUTTONDOWN = 0xA1;
		private const int WM_MOUSEFIRST = 0x200;

		private const int SC_MINIMIZE = 0xF020;
		private const int SC_MAXIMIZE = 0xF030;
		private const int SC_CLOSE = 0xF060;
		private const int SC_RESTORE = 0xF120;

		private const int HTCAPTION = 2;
		private const int HTLEFT = 10;
		private const int HTRIGHT = 11;
		private const int HTTOP = 12;
		private const int HTTOPLEFT = 13;
		private const int HTTOPRIGHT = 14;
		private const int HTBOTTOM = 15;
		private const int HTBOTTOMLEFT = 16;
		private const int HTBOTTOMRIGHT = 17;
		private const int HTBORDER = 18;

		// DWMWINDOWATTRIBUTEの値
		private enum DWMWINDOWATTRIBUTE : uint
		{
			NCRenderingEnabled = 1,
			/// <summary>
			/// Members count up from 1, so this value is 2.
			/// </summary>
			NCRenderingPolicy,
			TransitionsForceDisabled,
			AllowNCPaint,
			CaptionButtonBounds,
			NonClientRtlLayout,
			ForceIconicRepresentation,
			Flip3DPolicy,
			ExtendedFrameBounds,
			HasIconicBitmap,
			DisallowPeek,
			ExcludedFromPeek,
			Cloak,
			Cloaked,
			FreezeRepresentation
		}
		private const int ODS_SELECTED = 0x0001;    // 項目が選択されている
		private const int ODS_DISABLED = 0x0004;    // 項目は無効
		private const int ODS_FOCUS = 0x0010;       // 項目にフォーカスがある
		private const int ODS_DEFAULT = 0x0020;     // 項目はデフォルトの項目

		// DLLの宣言
		[DllImport("dwmapi.dll")]
		static extern int DwmExtendFrameIntoClientArea(IntPtr hwnd, ref MARGINS margins);

		[DllImport("dwmapi.dll")]
		static extern int DwmSetWindowAttribute(IntPtr hwnd, DWMWINDOWATTRIBUTE attr, ref int attrValue, int attrSize);

		[DllImport("dwmapi.dll")]
		static extern int DwmIsCompositionEnabled(out bool enabled);

		/// <summary>
		/// On every non-client paint, on Windows 6.0 or later with composition enabled, this sets
		/// the non-client rendering policy and extends the frame by zero margins. Return codes are
		/// ignored, and the message is always passed on to the base.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_NCPAINT && !this.DesignMode && Environment.OSVersion.Version.Major >= 6)
			{
				bool enabled = false;
				DwmIsCompositionEnabled(out enabled);
				if (enabled)
				{
					int preference = 2; // DWMNCRP_ENABLED
					int preferenceSize = 4; // sizeof(UINT)

					// デフォルトの描画ポリシーを適用
					DwmSetWindowAttribute(this.Handle, DWMWINDOWATTRIBUTE.NCRenderingPolicy, ref preference, preferenceSize);

					MARGINS margins = new MARGINS { leftWidth = 0, rightWidth = 0, topHeight = 0, bottomHeight = 0 };
					DwmExtendFrameIntoClientArea(this.Handle, ref margins);
				}
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// Four ints laid out in sequence to match the native margins structure passed by reference
		/// to DwmExtendFrameIntoClientArea.
		/// </summary>
		private struct MARGINS
		{
			public int leftWidth;
			public int rightWidth;
			public int topHeight;
			public int bottomHeight;
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Owns the tooltip component, which Dispose releases.
		/// </summary>
		private IContainer components = null;
		private CheckBox checkBox_noconnected;
		private CheckBox checkBox_zerobattery;
		private CheckBox checkBox_autosize;
		private CheckBox checkBox_colorbar;
		private CheckBox checkBox_ble;
		private Button button_ok;
		private Button button_cancel;
		private CheckBox checkBox_darkmode;
		private ToolTip toolTip;
		private CheckBox checkBox_startup;
		private CheckBox checkBox_dwm;
		private CheckBox checkBox_adjustup;
		private CheckBox checkBox_top;
		private CheckBox checkBox_unique;
		private GroupBox groupBox1;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The check boxes start checked here, but SettingForm_Load overwrites every one of them.
		/// OK and Cancel close the dialog through their DialogResult values.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.checkBox_noconnected = new CheckBox();
			this.checkBox_zerobattery = new CheckBox();
			this.checkBox_autosize = new CheckBox();
			this.checkBox_colorbar = new CheckBox();
			this.checkBox_ble = new CheckBox();
			this.button_ok = new Button();
			this.button_cancel = new Button();
			this.checkBox_darkmode = new CheckBox();
			this.toolTip = new ToolTip(this.components);
			this.checkBox_dwm = new CheckBox();
			this.checkBox_unique = new CheckBox();
			this.checkBox_startup = new CheckBox();
			this.checkBox_adjustup = new CheckBox();
			this.checkBox_top = new CheckBox();
			this.groupBox1 = new GroupBox();
			this.SuspendLayout();
			// 
			// checkBox_noconnected
			// 
			this.checkBox_noconnected.AutoSize = true;
			this.checkBox_noconnected.Checked = true;
			this.checkBox_noconnected.CheckState = CheckState.Checked;
			this.checkBox_noconnected.Location = new Point(12, 12);
			this.checkBox_noconnected.Name = "checkBox_noconnected";
			this.checkBox_noconnected.Size = new Size(150, 16);
			this.checkBox_noconnected.TabIndex = 0;
			this.checkBox_noconnected.Text = "未接続デバイスも表示する";
			this.checkBox_noconnected.UseVisualStyleBackColor = true;
			// 
			// checkBox_zerobattery
			// 
			this.checkBox_zerobattery.AutoSize = true;
			this.checkBox_zerobattery.Checked = true;
			this.checkBox_zerobattery.CheckState = CheckState.Checked;
			this.checkBox_zerobattery.Location = new Point(12, 56);
			this.checkBox_zerobattery.Name = "checkBox_zerobattery";
			this.checkBox_zerobattery.Size = new Size(215, 16);
			this.checkBox_zerobattery.TabIndex = 1;
			this.checkBox_zerobattery.Text = "バッテリー残量が 0 のデバイスも表示する";
			this.checkBox_zerobattery.UseVisualStyleBackColor = true;
			// 
			// checkBox_autosize
			// 
			this.checkBox_autosize.AutoSize = true;
			this.checkBox_autosize.Checked = true;
			this.checkBox_autosize.CheckState = CheckState.Checked;
			this.checkBox_autosize.Location = new Point(12, 100);
			this.checkBox_autosize.Name = "checkBox_autosize";
			this.checkBox_autosize.Size = new Size(173, 16);
			this.checkBox_autosize.TabIndex = 2;
			this.checkBox_autosize.Text = "ウィンドウの高さを自動調整する";
			this.checkBox_autosize.UseVisualStyleBackColor = true;
			// 
			// checkBox_colorbar
			// 
			this.checkBox_colorbar.AutoSize = true;
			this.checkBox_colorbar.Checked = true;
			this.checkBox_colorbar.CheckState = CheckState.Checked;
			this.checkBox_colorbar.Location = new Point(12, 78);
			this.checkBox_colorbar.Name = "checkBox_colorbar";
			this.checkBox_colorbar.Size = new Size(216, 16);
			this.checkBox_colorbar.TabIndex = 3;
			this.checkBox_colorbar.Text = "バッテリー残量のカラーメーターを表示する";
			this.checkBox_colorbar.UseVisualStyleBackColor = true;
			// 
			// checkBox_ble
			// 
			this.checkBox_ble.AutoSize = true;
			this.checkBox_ble.Checked = true;
			this.checkBox_ble.CheckState = CheckState.Checked;
			this.checkBox_ble.Location = new Point(12, 232);
			this.checkBox_ble.Name = "checkBox_ble";
			this.checkBox_ble.Size = new Size(208, 16);
			this.checkBox_ble.TabIndex = 4;
			this.checkBox_ble.Text = "Bluetooth Battery Monitorと連携する";
			this.toolTip.SetToolTip(this.checkBox_ble, "チェックするとBluetooth Battery Monitorからバッテリー残量の情報を取得します。");
			this.checkBox_ble.UseVisualStyleBackColor = true;
			// 
			// button_ok
			// 
			this.button_ok.DialogResult = DialogResult.OK;
			this.button_ok.Location = new Point(456, 277);
			this.button_ok.Name = "button_ok";
			this.button_ok.Size = new Size(61, 29);
			this.button_ok.TabIndex = 5;
			this.button_ok.Text = "Ok";
			this.button_ok.UseVisualStyleBackColor = true;
			this.button_ok.Click += new EventHandler(this.button_ok_Click);
			// 
			// button_cancel
			// 
			this.button_cancel.DialogResult = DialogResult.Cancel;
			this.button_cancel.Location = new Point(523, 277);
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.Size = new Size(61, 29);
			this.button_cancel.TabIndex = 6;
			this.button_cancel.Text = "Cancel";
			this.button_cancel.UseVisualStyleBackColor = true;
			// 
			// checkBox_darkmode
			// 
			this.checkBox_darkmode.AutoSize = true;
			this.checkBox_darkmode.Checked = true;
			this.checkBox_darkmode.CheckState = CheckState.Checked;
			this.checkBox_darkmode.Location = new Point(12, 188);
			this.checkBox_darkmode.Name = "checkBox_darkmode";
			this.checkBox_darkmode.Size = new Size(131, 16);
			this.checkBox_darkmode.TabIndex = 7;
			this.checkBox_darkmode.Text = "ダークモードを使用する";
			this.checkBox_darkmode.UseVisualStyleBackColor = true;
			// 
			// checkBox_dwm
			// 
			this.checkBox_dwm.AutoSize = true;
			this.checkBox_dwm.Checked = true;
			this.checkBox_dwm.CheckState = CheckState.Checked;
			this.checkBox_dwm.Location = new Point(12, 144);
			this.checkBox_dwm.Name = "checkBox_dwm";
			this.checkBox_dwm.Size = new Size(244, 16);
			this.checkBox_dwm.TabIndex = 9;
			this.checkBox_dwm.Text = "ウィンドウの影や丸みをつける (要アプリ再起動)";
			this.toolTip.SetToolTip(this.checkBox_dwm, "チェックするとOS標準のウィンドウスタイルが適用されます");
			this.checkBox_dwm.UseVisualStyleBackColor = true;
			// 
			// checkBox_unique
			// 
			this.checkBox_unique.AutoSize = true;
			this.checkBox_unique.Checked = true;
			this.checkBox_unique.CheckState = CheckState.Checked;
			this.checkBox_unique.Location = new Point(12, 34);
			this.checkBox_unique.Name = "checkBox_unique";
			this.checkBox_unique.Size = new Size(148, 16);
			this.checkBox_unique.TabIndex = 12;
			this.checkBox_unique.Text = "重複デバイスを表示しない";
			this.toolTip.SetToolTip(this.checkBox_unique, "チェックすると名前の重複するデバイスを表示しません。");
			this.checkBox_unique.UseVisualStyleBackColor = true;
			// 
			// checkBox_startup
			// 
			this.checkBox_startup.AutoSize = true;
			this.checkBox_startup.Checked = true;
			this.checkBox_startup.CheckState = CheckState.Checked;
			this.checkBox_startup.Location = new Point(12, 210);
			this.checkBox_startup.Name = "checkBox_startup";
			this.checkBox_startup.Size = new Size(158, 16);
			this.checkBox_startup.TabIndex = 8;
			this.checkBox_startup.Text = "ログイン時に自動で起動する";
			this.checkBox_startup.UseVisualStyleBackColor = true;
			// 
			// checkBox_adjustup
			// 
			this.checkBox_adjustup.AutoSize = true;
			this.checkBox_adjustup.Checked = true;
			this.checkBox_adjustup.CheckState = CheckState.Checked;
			this.checkBox_adjustup.Location = new Point(12, 122);
			this.checkBox_adjustup.Name = "checkBox_adjustup";
			this.checkBox_adjustup.Size = new Size(168, 16);
			this.checkBox_adjustup.TabIndex = 10;
			this.checkBox_adjustup.Text = "自動調整のとき上方向に調整";
			this.checkBox_adjustup.UseVisualStyleBackColor = true;
			// 
			// checkBox_top
			// 
			this.checkBox_top.AutoSize = true;
			this.checkBox_top.Checked = true;
			this.checkBox_top.CheckState = CheckState.Checked;
			this.checkBox_top.Location = new Point(12, 166);
			this.checkBox_top.Name = "checkBox_top";
			this.checkBox_top.Size = new Size(133, 16);
			this.checkBox_top.TabIndex = 11;
			this.checkBox_top.Text = "常に最前面に表示する";
			this.checkBox_top.UseVisualStyleBackColor = true;
			// 
			// groupBox1
			// 
			this.groupBox1.Location = new Point(273, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new Size(311, 259);
			this.groupBox1.TabIndex = 13;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "順番・非表示設定";
			// 
			// SettingForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(597, 318);
			this.ControlBox = false;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.checkBox_unique);
			this.Controls.Add(this.checkBox_top);
			this.Controls.Add(this.checkBox_adjustup);
			this.Controls.Add(this.checkBox_dwm);
			this.Controls.Add(this.checkBox_startup);
			this.Controls.Add(this.checkBox_darkmode);
			this.Controls.Add(this.button_cancel);
			this.Controls.Add(this.button_ok);
			this.Controls.Add(this.checkBox_ble);
			this.Controls.Add(this.checkBox_colorbar);
			this.Controls.Add(this.checkBox_autosize);
			this.Controls.Add(this.checkBox_zerobattery);
			this.Controls.Add(this.checkBox_noconnected);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.Name = "SettingForm";
			this.Deactivate += new EventHandler(this.SettingForm_Deactivate);
			this.Load += new EventHandler(this.SettingForm_Load);
			this.MouseDown += new MouseEventHandler(this.SettingForm_MouseDown);
			this.MouseMove += new MouseEventHandler(this.SettingForm_MouseMove);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
