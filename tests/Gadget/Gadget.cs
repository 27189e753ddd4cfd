using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BatteryGadget;
using Norletix.Tools.Data;

namespace Tests.Gadget
{
    /// <summary>Starts the gadget's MainForm the way Program.Main does, from a given setting.xml.</summary>
    internal static class Gadget
    {
        public static MainForm Start(Action<SaveData> settings = null)
        {
            File.Delete(Ui.SettingFile);
            if (settings != null)
            {
                var saveData = new SaveData();
                settings(saveData);
                SaveDataManager.Save(saveData);
            }
            var form = new MainForm();
            // Mono's NotifyIcon(IContainer) does not join the container, so the form's Dispose
            // leaves the icon in the tray. A program's process just ends; the tests' domain would
            // finalize the icon on another thread, which waits for the tray for ever.
            form.FormClosed += (sender, e) => ((NotifyIcon)Ui.Get(form, "notifyIcon")).Dispose();
            form.Show();
            // Under Mono the X server's first placement of the window may arrive late and undo a
            // size or place set before it.
            Ui.Pump(300);
            return form;
        }

        public static BatteryStatus[] VisibleRows(MainForm form) =>
            ((BatteryStatus[])Ui.Get(form, "status")).Where(row => row.Visible).ToArray();

        public static string RowText(BatteryStatus row) =>
            ((Control)Ui.Get(row, "label_name")).Text + " " + ((Control)Ui.Get(row, "label_vol")).Text;

        public static string[] RowTexts(MainForm form) => VisibleRows(form).Select(RowText).ToArray();

        /// <summary>The tooltip that the tray shows for the gadget's icon.</summary>
        public static string Tooltip(MainForm form)
        {
            object icon = Ui.Get(form, "notifyIcon");
            return ((ToolTip)Ui.Get(icon, "tooltip")).GetToolTip((Control)Ui.Get(icon, "window"));
        }

        public static string Message(MainForm form) => ((Label)Ui.Get(form, "label_message")).Text;
    }
}
