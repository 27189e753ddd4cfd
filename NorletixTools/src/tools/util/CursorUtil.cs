/*
 * Hides the pointer over a control by giving it a 1×1 cursor made from a bitmap passed through
 * MakeTransparent, built once per instance; ShowCursor puts back the default arrow.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Norletix.Tools.tools.util
{
    public class CursorUtil
    {
        private Cursor cursor;
        public CursorUtil()
        {
            initCursor();
        }
        private void initCursor()
        {
            var bitmap = new Bitmap(1, 1);
            var graphics = Graphics.FromImage(bitmap);
            graphics.FillRectangle(Brushes.Black, graphics.VisibleClipBounds);
            graphics.Dispose();

            bitmap.MakeTransparent();
            var icon = Icon.FromHandle(bitmap.GetHicon());
            // The cursor is kept in a field, so every HideCursor call reuses one handle.
            cursor = new Cursor(icon.Handle);
            // The icon handle is the cursor's and stays; the bitmap is needed no more.
            bitmap.Dispose();

        }

        public void HideCursor(Control c)
        {
            c.Cursor = cursor;
        }
        public void ShowCursor(Control c)
        {
            c.Cursor = Cursors.Default;
        }
    }

}
