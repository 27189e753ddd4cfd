/*
 * Wraps a memory DC holding a 32-bit top-down DIB, made empty from a size or drawn from a Bitmap,
 * plus, optionally, a second DIB DC holding a mask of one key colour. drawImage and
 * drawScaledImage pull pixels into this buffer from another buffer or from a Graphics, while the
 * order methods push this buffer onto a Graphics, borrowing its HDC for the blit. The sprite and
 * alpha methods use the mask so key-coloured pixels leave the destination unchanged. Dispose or
 * the finalizer deletes both DCs together with their bitmaps.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace Norletix.Tools.Draw
{
    public class ImageBuffer
    {
        public int Width;
        public int Height;
        /// <summary>
        /// Source Bitmap kept by the Bitmap constructors and null for a buffer made from a size;
        /// Dispose leaves it alone.
        /// </summary>
        public Bitmap origin;

        /// <summary>
        /// Graphics bound to dc for GDI+ drawing into the buffer; each constructor assigns it last,
        /// replacing the temporary Graphics that the create helpers leave in this field after
        /// disposing it.
        /// </summary>
        private Graphics g;
        /// <summary>
        /// dc holds the image and mdc the mask, which stays zero when there is none. gdc is the HDC
        /// that orderDrawScaledImageX holds during its blit.
        /// </summary>
        private IntPtr dc = IntPtr.Zero;
        private IntPtr mdc = IntPtr.Zero;
        private IntPtr gdc = IntPtr.Zero;


        public ImageBuffer(int x, int y)
        {
            Width = x;
            Height = y;
            dc = createEmptyDIB(x, y);
            g = Graphics.FromHdc(dc);
        }
        public ImageBuffer(Bitmap img)
        {
            Width = img.Width;
            Height = img.Height;
            dc = createDIBfromBitmap(img);
            g = Graphics.FromHdc(dc);
            origin = img;
        }
        /// <summary>
        /// maskCreate builds the mask keyed on opaque magenta; false gives the same buffer as the
        /// single Bitmap constructor.
        /// </summary>
        public ImageBuffer(Bitmap img, bool maskCreate)
        {
            Width = img.Width;
            Height = img.Height;
            if (maskCreate)
            {
                mdc = createMask(img, Color.FromArgb(255, 255, 0, 255));    // TransparentColor
            }
            dc = createDIBfromBitmap(img);
            g = Graphics.FromHdc(dc);
            origin = img;
        }
        /// <summary>
        /// Always builds a mask, keyed on maskColor.
        /// </summary>
        public ImageBuffer(Bitmap img, Color maskColor)
        {
            Width = img.Width;
            Height = img.Height;
            mdc = createMask(img, maskColor);
            dc = createDIBfromBitmap(img);
            g = Graphics.FromHdc(dc);
            origin = img;
        }

        public Graphics getGraphics() { return g; }
        public int getWidth() { return Width; }
        public int getHeight() { return Height; }
        /// <summary>
        /// The handles stay owned by the buffer and are deleted in Dispose; GetMaskHdc returns zero
        /// when there is no mask.
        /// </summary>
        public IntPtr GetHdc() { return dc; }
        public IntPtr GetMaskHdc() { return mdc; }

        /// <summary>
        /// Copies the buffer into a new Width by Height GDI+ Bitmap through orderDrawImage; the
        /// caller owns and disposes the result.
        /// </summary>
        public Bitmap createBitmap()
        {
            Bitmap b = new Bitmap(Width, Height);
            Graphics g = Graphics.FromImage(b);
            orderDrawImage(g, 0, 0);
            g.Dispose();
            return b;
        }

        /// <summary>
        /// PNG is saved as is and JPEG at quality 90 through the matching encoder; for any other
        /// format nothing is written, though the temporary bitmap is still disposed.
        /// </summary>
        public void saveImage(string filepath, ImageFormat format)
        {
            Bitmap img = createBitmap();
            if (format == ImageFormat.Png)
            {
                img.Save(filepath, format);
            }
            else if (format == ImageFormat.Jpeg)
            {
                var encoderParams = new EncoderParameters(1);
                var encoderParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 90L);
                encoderParams.Param[0] = encoderParam;

                var encoder = GetEncoderInfo(ImageFormat.Jpeg);
                img.Save(filepath, encoder, encoderParams);
            }

            img.Dispose();
        }

        /// <summary>
        /// Finds the installed encoder whose FormatID equals the format's Guid, or null when none
        /// does.
        /// </summary>
        private ImageCodecInfo GetEncoderInfo(ImageFormat f)
        {
            //ImageCodecInfoの取得
            foreach (ImageCodecInfo ici in ImageCodecInfo.GetImageEncoders())
            {
                if (ici.FormatID == f.Guid)
                {
                    return ici;
                }
            }
            return null;
        }
        /// <summary>
        /// g draws into dc, so it is freed before the image and mask DCs are deleted with their
        /// bitmaps.
        /// </summary>
        public void Dispose()
        {
            if (g != null) g.Dispose();
            if (dc != IntPtr.Zero) deleteDC(dc);
            if (mdc != IntPtr.Zero) deleteDC(mdc);
            // Cleared, so a later Dispose or the finalizer deletes nothing twice.
            g = null;
            dc = mdc = IntPtr.Zero;
            // Nothing is left for the finalizer to free, so it is told to skip this object.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Deletes hdc, then the bitmap selected into it: a bitmap can only be deleted once no DC
        /// holds it.
        /// </summary>
        private static void deleteDC(IntPtr hdc)
        {
            IntPtr bitmap = GDI32.GetCurrentObject(hdc, GDI32.OBJ_BITMAP);
            GDI32.DeleteDC(hdc);
            GDI32.DeleteObject(bitmap);
        }

        /// <summary>
        /// Unscaled copy of all of img to (x, y) in this buffer, sized by img's Width and Height.
        /// </summary>
        public void drawImage(ImageBuffer img, int x, int y)
        {
            GDI32.BitBlt(dc, x, y, img.Width, img.Height, img.dc, 0, 0, GDI32.SRCCOPY);
        }
        /// <summary>
        /// Copies the sw by sh block at (sx, sy) of img to (x, y); with equal source and
        /// destination sizes StretchBlt does no scaling.
        /// </summary>
        public void drawImage(ImageBuffer img, int x, int y, int sx, int sy, int sw, int sh)
        {
            GDI32.StretchBlt(dc, x, y, sw, sh, img.dc, sx, sy, sw, sh, GDI32.SRCCOPY);
        }
        /// <summary>
        /// Scales the sw by sh block at (sx, sy) of img into w by h at (x, y) under the
        /// COLORONCOLOR mode set on dc when it was made, so 16×16 to 32×32 repeats each pixel twice
        /// in each direction.
        /// </summary>
        public void drawScaledImage(ImageBuffer img, int x, int y, int w, int h,
                            int sx, int sy, int sw, int sh)
        {
            GDI32.StretchBlt(dc, x, y, w, h, img.dc, sx, sy, sw, sh, GDI32.SRCCOPY);
        }
        /// <summary>
        /// The Graphics overloads read from g's HDC into this buffer, and the HDC is released right
        /// after the blit so g can draw again.
        /// </summary>
        public void drawImage(Graphics g, int x, int y)
        {
            IntPtr gdc = g.GetHdc();
            GDI32.BitBlt(dc, x, y, Width, Height, gdc, 0, 0, GDI32.SRCCOPY);
            g.ReleaseHdc();
        }
        public void drawImage(Graphics g, int x, int y, int sx, int sy, int sw, int sh)
        {
            IntPtr gdc = g.GetHdc();
            GDI32.StretchBlt(dc, x, y, sw, sh, gdc, sx, sy, sw, sh, GDI32.SRCCOPY);
            g.ReleaseHdc();
        }
        public void drawScaledImage(Graphics g, int x, int y, int w, int h,
                                    int sx, int sy, int sw, int sh)
        {
            IntPtr gdc = g.GetHdc();
            GDI32.StretchBlt(dc, x, y, w, h, gdc, sx, sy, sw, sh, GDI32.SRCCOPY);
            g.ReleaseHdc();
        }
        /// <summary>
        /// The order methods go the other way and blit this buffer onto g's HDC, setting the
        /// stretch mode on that HDC first because it is not this buffer's dc.
        /// </summary>
        public void orderDrawImage(Graphics g, int x, int y)
        {
            IntPtr gdc = g.GetHdc();
            GDI32.SetStretchBltMode(gdc, GDI32.COLORONCOLOR);
            GDI32.BitBlt(gdc, x, y, Width, Height, dc, 0, 0, GDI32.SRCCOPY);
            g.ReleaseHdc();
        }
        public void orderDrawImage(Graphics g, int x, int y, int sx, int sy, int sw, int sh)
        {
            IntPtr gdc = g.GetHdc();
            GDI32.SetStretchBltMode(gdc, GDI32.COLORONCOLOR);
            GDI32.StretchBlt(gdc, x, y, sw, sh, dc, sx, sy, sw, sh, GDI32.SRCCOPY);
            g.ReleaseHdc();
        }
        public void orderDrawScaledImage(Graphics g, int x, int y, int w, int h,
                                    int sx, int sy, int sw, int sh)
        {
            IntPtr gdc = g.GetHdc();
            GDI32.SetStretchBltMode(gdc, GDI32.COLORONCOLOR);
            GDI32.StretchBlt(gdc, x, y, w, h, dc, sx, sy, sw, sh, GDI32.SRCCOPY);
            g.ReleaseHdc();
        }
        /// <summary>
        /// The HDC of g is held in gdc for the blit and released after it, so g can draw again and
        /// the next call takes the HDC of the g it is given.
        /// </summary>
        public void orderDrawScaledImageX(Graphics g, int x, int y, int w, int h,
                                    int sx, int sy, int sw, int sh)
        {
            if(gdc == IntPtr.Zero) {
                gdc = g.GetHdc();
            }
            GDI32.SetStretchBltMode(gdc, GDI32.COLORONCOLOR);
            GDI32.StretchBlt(gdc, x, y, w, h, dc, sx, sy, sw, sh, GDI32.SRCCOPY);
            g.ReleaseHdc(gdc);
            gdc = IntPtr.Zero;
        }
        /// <summary>
        /// BLACKONWHITE ANDs the pixels dropped when shrinking, so black detail survives a
        /// reduction.
        /// </summary>
        public void orderDrawScaledImageB(Graphics g, int x, int y, int w, int h,
                                    int sx, int sy, int sw, int sh)
        {
            IntPtr gdc = g.GetHdc();
            GDI32.SetStretchBltMode(gdc, GDI32.BLACKONWHITE);
            GDI32.StretchBlt(gdc, x, y, w, h, dc, sx, sy, sw, sh, GDI32.SRCCOPY);
            g.ReleaseHdc();
        }
        /// <summary>
        /// HALFTONE averages source blocks into each destination pixel, smoothing reductions.
        /// </summary>
        public void orderDrawScaledImageH(Graphics g, int x, int y, int w, int h,
                                    int sx, int sy, int sw, int sh)
        {
            IntPtr gdc = g.GetHdc();
            GDI32.SetStretchBltMode(gdc, GDI32.HALFTONE);
            GDI32.StretchBlt(gdc, x, y, w, h, dc, sx, sy, sw, sh, GDI32.SRCCOPY);
            g.ReleaseHdc();
        }

        /// <summary>
        /// With a mask the image is XORed in, the mask is ANDed, and the image is XORed again:
        /// white key areas come back to the destination and other areas turn into the image,
        /// whatever colour the key pixels hold. Without a mask only an OR pass runs.
        /// </summary>
        public void drawScaledSpriteImage(ImageBuffer img, int x, int y, int w, int h,
                                    int sx, int sy, int sw, int sh)
        {
            if (img.mdc != IntPtr.Zero)
            {
                // Traced for one pixel with destination D and image S: D^S, then AND with white
                // keeps D^S while AND with black gives 0, then the final XOR with S gives D or S.
                GDI32.StretchBlt(dc, x, y, w, h, img.dc, sx, sy, sw, sh, GDI32.SRCINVERT);
                GDI32.StretchBlt(dc, x, y, w, h, img.mdc, sx, sy, sw, sh, GDI32.SRCAND);
            }
            // Without a mask the OR pass leaves the destination unchanged under black image pixels
            // and brightens it under lighter ones.
            GDI32.StretchBlt(dc, x, y, w, h, img.dc, sx, sy, sw, sh, img.mdc != IntPtr.Zero ? GDI32.SRCINVERT : GDI32.SRCPAINT);
        }
        /// <summary>
        /// Same passes as drawScaledSpriteImage, with g's HDC as the destination and this buffer as
        /// the sprite.
        /// </summary>
        public void orderDrawScaledSpriteImage(Graphics g, int x, int y, int w, int h,
                                    int sx, int sy, int sw, int sh)
        {
            IntPtr gdc = g.GetHdc();
            GDI32.SetStretchBltMode(gdc, GDI32.COLORONCOLOR);
            if (mdc != IntPtr.Zero)
            {
                GDI32.StretchBlt(gdc, x, y, w, h, dc, sx, sy, sw, sh, GDI32.SRCINVERT);
                GDI32.StretchBlt(gdc, x, y, w, h, mdc, sx, sy, sw, sh, GDI32.SRCAND);
            }
            GDI32.StretchBlt(gdc, x, y, w, h, dc, sx, sy, sw, sh, mdc != IntPtr.Zero ? GDI32.SRCINVERT : GDI32.SRCPAINT);
            g.ReleaseHdc();
        }

        /// <summary>
        /// Blends the sw by sh block at (sx, sy) of img into w by h at (x, y) with constant opacity
        /// alpha, 255 opaque and 0 leaving the destination; the byte cast keeps only the low 8
        /// bits, so 256 gives 0. buf is a scratch buffer that must hold w by h.
        /// </summary>
        public void alphaBlend(ImageBuffer img, int x, int y, int w, int h,
                            int sx, int sy, int sw, int sh, ImageBuffer buf, int alpha)
        {
            var blend = new GDI32.BLENDFUNCTION();
            // BlendOp 0 is source-over and AlphaFormat 0 ignores per-pixel alpha, so only
            // SourceConstantAlpha counts.
            blend.BlendOp = 0;
            blend.BlendFlags = 0;
            blend.SourceConstantAlpha = (byte)alpha;
            blend.AlphaFormat = 0;
            // The masked path copies the destination area into buf, draws the sprite over it there
            // and blends buf back 1:1, so key pixels blend the destination with itself and stay
            // unchanged.
            if (img.mdc != IntPtr.Zero && buf != null)
            {
                buf.drawImage(this, 0, 0, x, y, w, h);
                buf.drawScaledSpriteImage(img, 0, 0, w, h, sx, sy, sw, sh);
                GDI32.AlphaBlend(dc, x, y, w, h, buf.dc, 0, 0, w, h, blend);
            }
            else
            {
                // Without a mask or a scratch buffer the key colour is blended like any other
                // colour.
                GDI32.AlphaBlend(dc, x, y, w, h, img.dc, sx, sy, sw, sh, blend);
            }
        }
        /// <summary>
        /// Same as alphaBlend with g's HDC as the destination and this buffer as the source; the
        /// HDC is held across all passes and released once.
        /// </summary>
        public void orderAlphaBlend(Graphics g, int x, int y, int w, int h,
                    int sx, int sy, int sw, int sh, ImageBuffer buf, int alpha)
        {
            var blend = new GDI32.BLENDFUNCTION();
            blend.BlendOp = 0;
            blend.BlendFlags = 0;
            blend.SourceConstantAlpha = (byte)alpha;
            blend.AlphaFormat = 0;
            IntPtr gdc = g.GetHdc();
            if (mdc != IntPtr.Zero && buf != null)
            {
                // At equal sizes StretchBlt copies the Graphics area under the target rectangle
                // into buf.
                GDI32.StretchBlt(buf.dc, 0, 0, w, h, gdc, x, y, w, h, GDI32.SRCCOPY);
                buf.drawScaledSpriteImage(this, 0, 0, w, h, sx, sy, sw, sh);
                GDI32.AlphaBlend(gdc, x, y, w, h, buf.dc, 0, 0, w, h, blend);
            }
            else
            {
                GDI32.AlphaBlend(gdc, x, y, w, h, dc, sx, sy, sw, sh, blend);
            }
            g.ReleaseHdc();
        }
        /// <summary>
        /// Draws img onto a screen-compatible bitmap first cleared to maskColor, so pixels img
        /// leaves transparent also take the key colour and join the mask; returns the DC it drew
        /// into.
        /// </summary>
        private IntPtr createDDBfromBitmap(Bitmap img, Color maskColor)
        {
            // The screen DC is borrowed only so the new bitmap and DC match the display, and is
            // released before returning.
            IntPtr sdc = GDI32.GetDC(IntPtr.Zero);
            var bitmap = GDI32.CreateCompatibleBitmap(sdc, img.Width, img.Height);
            var ownDC = GDI32.CreateCompatibleDC(sdc);
            GDI32.SelectObject(ownDC, bitmap);
            g = Graphics.FromHdc(ownDC);
            GDI32.SetStretchBltMode(ownDC, GDI32.COLORONCOLOR);
            g.Clear(maskColor);
            g.DrawImage(img, 0, 0, img.Width, img.Height);
            g.Dispose();
            GDI32.DeleteObject(bitmap);
            GDI32.ReleaseDC(IntPtr.Zero, sdc);
            return ownDC;
        }

        /// <summary>
        /// Draws img at its own size into a new 32-bit DIB section and returns the memory DC it is
        /// selected into; createEmptyDIB does the same without drawing.
        /// </summary>
        private IntPtr createDIBfromBitmap(Bitmap img)
        {
            IntPtr sdc = GDI32.GetDC(IntPtr.Zero);
            var h = GDI32.createDIBImage(img.Width, img.Height);
            var ownDC = GDI32.CreateCompatibleDC(sdc);
            GDI32.SelectObject(ownDC, h);
            g = Graphics.FromHdc(ownDC);
            g.DrawImage(img, 0, 0, img.Width, img.Height);
            g.Dispose();
            // The mode stays on the DC and governs later scaled blits into this buffer.
            GDI32.SetStretchBltMode(ownDC, GDI32.COLORONCOLOR);
            GDI32.DeleteObject(h);
            GDI32.ReleaseDC(IntPtr.Zero, sdc);
            return ownDC;
        }

        private IntPtr createEmptyDIB(int x, int y)
        {
            IntPtr sdc = GDI32.GetDC(IntPtr.Zero);
            var h = GDI32.createDIBImage(x, y);
            var ownDC = GDI32.CreateCompatibleDC(sdc);
            GDI32.SelectObject(ownDC, h);
            GDI32.SetStretchBltMode(ownDC, GDI32.COLORONCOLOR);
            GDI32.DeleteObject(h);
            GDI32.ReleaseDC(IntPtr.Zero, sdc);
            return ownDC;
        }

        /// <summary>
        /// Builds the mask in three steps: a colour copy of img on the key colour, a monochrome
        /// copy of that, and a 32-bit copy of the monochrome one for the sprite blits.
        /// </summary>
        private IntPtr createMask(Bitmap img, Color maskColor)
        {
            IntPtr ddbDC = createDDBfromBitmap(img, maskColor);
            // A COLORREF holds blue in its high byte and red in its low byte.
            int backup = GDI32.SetBkColor(ddbDC, (maskColor.B << 16) | (maskColor.G << 8) | maskColor.R);
            var bitmap = GDI32.CreateBitmap(img.Width, img.Height, 1, 1, 0);
            IntPtr sdc = GDI32.GetDC(IntPtr.Zero);
            var ownDC = GDI32.CreateCompatibleDC(sdc);
            GDI32.ReleaseDC(IntPtr.Zero, sdc);
            GDI32.SelectObject(ownDC, bitmap);
            // Blitting colour into a monochrome bitmap turns pixels equal to the source DC's
            // background colour, set to the key above, into 1 and all others into 0.
            GDI32.BitBlt(ownDC, 0, 0, img.Width, img.Height, ddbDC, 0, 0, GDI32.SRCCOPY);
            GDI32.SetBkColor(ddbDC, backup);
            deleteDC(ddbDC);
            IntPtr dibDC = createEmptyDIB(img.Width, img.Height);
            GDI32.PatBlt(dibDC, 0, 0, img.Width, img.Height, GDI32.WHITENESS);
            // Copying monochrome into the colour DIB maps 0 bits to the DC's text colour and 1
            // bits to its background colour, black and white by default, so the mask is white at
            // key pixels and black elsewhere.
            GDI32.BitBlt(dibDC, 0, 0, img.Width, img.Height, ownDC, 0, 0, GDI32.SRCCOPY);
            // The DC is deleted first so the monochrome bitmap is no longer selected when it is
            // deleted.
            GDI32.DeleteDC(ownDC);
            GDI32.DeleteObject(bitmap);
            return dibDC;
        }

        /// <summary>
        /// Frees the DCs of a buffer that was never disposed.
        /// </summary>
        ~ImageBuffer()
        {
            Dispose();
        }

    }
}
