/*
 * A base form that lives in the notification area instead of the taskbar and can be dragged by any
 * control hooked with SetFormMovable. On Load it restores its position and size stored under the
 * key MainForm, and after each drag it stores and saves them again. Double-clicking the tray icon
 * closes the form, and the icon is disposed when the application exits so it does not stay in the
 * tray.
 */
using Norletix.Tools.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Norletix.Tools.tools.gadget
{
    public class GadgetForm : System.Windows.Forms.Form
    {
        System.Windows.Forms.NotifyIcon notifyIcon = new NotifyIcon();
        /// <summary>
        /// Pointer position at the left-button press, relative to the control that got it; dragging
        /// keeps moving the form so this point stays under the pointer.
        /// </summary>
        Point mousePoint;
        /// <summary>
        /// Set by any drag step, so MouseUp saves only after a real move and not after a plain
        /// click.
        /// </summary>
        bool mouseMoved;
        SaveData saveData;

        public GadgetForm() : base()
        {

            ShowInTaskbar = false;
            SetupTaskTray();
            SetFormMovable(this);
            Load += (sender, e) =>
            {
                WindowPositionLoad();
            };

        }
        private void SetupTaskTray(System.Windows.Forms.ContextMenuStrip menu=null)
        {
            notifyIcon = new System.Windows.Forms.NotifyIcon(); //作成
            notifyIcon.Icon = System.Drawing.SystemIcons.WinLogo;
            notifyIcon.Visible = true;

            notifyIcon.Text = "Switcbot Cartain Gadget";//プロパティの内容表示
            notifyIcon.MouseDoubleClick += (sender, e) =>
            {
                this.Close();
            };

            System.Windows.Forms.Application.ApplicationExit += (sender, e) =>
            {
                if (notifyIcon != null) notifyIcon.Dispose();
            };

        }

        /// <summary>
        /// A null menu keeps the current one; the icon is set whatever is passed.
        /// </summary>
        public void SetNotifyIcon(Icon icon, ContextMenuStrip menu)
        {
            if (notifyIcon != null)
            {
                notifyIcon.Icon = icon;
            }
            if (menu != null)
            {
                notifyIcon.ContextMenuStrip = menu;
            }
        }

        private void GadgetForm_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                mousePoint = new Point(e.X, e.Y);
                mouseMoved = false;
            }
        }

        private void GadgetForm_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                // e.X is relative to a control that moves with the form, so grabbing at (10,10)
                // and then seeing (13,8) moves the form by +3, −2 and puts the grab point back
                // under the pointer.
                this.Left += e.X - mousePoint.X;
                this.Top += e.Y - mousePoint.Y;
                mouseMoved = true;
            }
        }
        private void GadgetForm_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (mouseMoved)
            {
                WindowPositionSave();
            }
        }
        private void GadgetForm_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Subclasses can hook child controls as well, so dragging those moves the form too.
        /// </summary>
        protected void SetFormMovable(Control c)
        {
            c.MouseDown += GadgetForm_MouseDown;
            c.MouseMove += GadgetForm_MouseMove;
            c.MouseUp += GadgetForm_MouseUp;
        }
        private void WindowPositionSave()
        {
            // saveData stays null until Load has run, so a drag before that saves nothing.
            if (saveData != null)
            {
                saveData.SetWindowPosition("MainForm", this);
                saveData.SetWindowSize("MainForm", this);
                SaveDataManager.Save(saveData);
            }

        }
        private void WindowPositionLoad()
        {
            saveData = SaveDataManager.Load();

            saveData.RestoreWindowPosition("MainForm", this);
            saveData.RestoreWindowSize("MainForm", this);
        }


    }
}
