using System.Windows.Forms;

namespace Norletix.Tools.tools.forms
{
    /// <summary>
    /// Skips erasing to BackColor before the image paints, which avoids flicker. Areas the image
    /// does not cover keep whatever was there.
    /// </summary>
    public class PictureBoxEx : PictureBox
    {
        // PictureBoxの背景の描画を拒否
  //  PictureBox draw to back image.
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }
    }
}
