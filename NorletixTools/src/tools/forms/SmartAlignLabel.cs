/*
 * Draws its text centred when it fits on one line and left-aligned once it wraps, vertically
 * centred either way, with ellipsis trimming and only whole lines shown.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Norletix.Tools.tools.forms
{
    /// <summary>
    /// Static label
    /// </summary>
    public class SmartAlignLabel : Control
    {
        public SmartAlignLabel()
        {
            // Double buffering keeps repaints from flickering.
            DoubleBuffered = true;
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            var g = e.Graphics;
            var box = ClientRectangle;

            var str_fmt_center = new StringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter,
                FormatFlags = StringFormatFlags.LineLimit
            };
            var str_fmt_others = new StringFormat
            {
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter,
                FormatFlags = StringFormatFlags.LineLimit
            };

            var renderedSize = g.MeasureString(Text, Font, box.Size, str_fmt_center);
            // Wrap test: with a 12-pixel font the limit is 18, so one line (about 12) stays
            // centred while two lines (about 24) switch to near alignment.
            var str_fmt = (renderedSize.Height > Font.Height * 1.5) ? str_fmt_others : str_fmt_center;

            using (var brush = new SolidBrush(ForeColor))
                g.DrawString(Text, Font, brush, box, str_fmt);
            str_fmt_center.Dispose();
            str_fmt_others.Dispose();
        }
    }
}
