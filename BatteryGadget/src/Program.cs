/*
 * Shows MainForm on a single-threaded apartment thread with visual styles on, until the form
 * closes.
 */
using System;
using System.Windows.Forms;

namespace BatteryGadget
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
