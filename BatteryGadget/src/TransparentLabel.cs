/*
 * Answers every non-client hit test with HTTRANSPARENT, so Windows hands mouse input to the window
 * beneath in the same thread; other messages get Label's own handling.
 */
using System;
using System.Windows.Forms;

namespace BatteryGadget
{
    /// <summary>
    /// マウスイベントを透過するラベル
    /// </summary>
    public class TransparentLabel : Label
    {
        private const int HTTRANSPARENT = -1;
        private const int WM_NCHITTEST = 0x84;

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_NCHITTEST)
            {
                m.Result = (IntPtr)HTTRANSPARENT;
                return;
            }

            base.WndProc(ref m);
        }
    }
}
