/*
 * Declares the GDI, user32 and msimg32 entry points, constants and marshalled structs that
 * ImageBuffer calls, plus one helper that makes a 32-bit top-down DIB section. The handles follow
 * GDI ownership: a DC from GetDC goes back through ReleaseDC, one from CreateCompatibleDC through
 * DeleteDC, and a bitmap through DeleteObject once no DC has it selected.
 */
using System;
using System.Runtime.InteropServices;

namespace Norletix.Tools.Draw
{
    class GDI32
    {


        public const int SRCCOPY = 13369376; /*dest = source */
        public const int SRCAND = 8913094; /*dest = source AND dest */
        public const int SRCINVERT = 6684742; /*dest = source XOR dest */
        public const int SRCPAINT = 15597702; /*dest = source OR dest */
        public const int NOTSRCCOPY = 3342344; /*dest = (NOT source) */
        /// <summary>
        /// WHITENESS fills the target with white and needs no source, so createMask can pass it to
        /// PatBlt.
        /// </summary>
        public const int WHITENESS = 16711778;
        public const int MERGEPAINT = 12255782;
        public const int BLACKNESS = 66;

        /// <summary>
        /// Stretch modes for SetStretchBltMode, deciding what StretchBlt does with pixels dropped
        /// when shrinking: BLACKONWHITE ANDs them, WHITEONBLACK ORs them, COLORONCOLOR discards
        /// them and HALFTONE averages blocks.
        /// </summary>
        public const int BLACKONWHITE = 1;
        public const int WHITEONBLACK = 2;
        public const int COLORONCOLOR = 3;
        public const int HALFTONE = 4;

        /// <summary>
        /// Background modes for SetBkMode.
        /// </summary>
        public const int TRANSPARENT = 1;
        public const int OPAQUE = 2;

        /// <summary>
        /// BI_RGB marks an uncompressed DIB; DIB_RGB_COLORS says the colour table holds literal RGB
        /// values rather than palette indices.
        /// </summary>
        public const int BI_RGB = 0;
        public const int DIB_RGB_COLORS = 0;
        public const int DIB_PAL_COLORS = 1;

        /// <summary>
        /// With a zero window handle GetDC returns the screen DC, which must be handed back with
        /// ReleaseDC.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hwnd);
        [DllImport("user32.dll")]
        public static extern IntPtr ReleaseDC(IntPtr hwnd, IntPtr hdc);

        [DllImport("gdi32.dll")]
        public static extern int BitBlt(IntPtr hDestDC, int x, int y, int nWidth, int nHeight, IntPtr hSrcDC, int xSrc, int ySrc, int dwRop);
        /// <summary>
        /// AlphaBlend takes its own source width and height, so it can scale while it blends.
        /// </summary>
        [DllImport("msimg32.dll")]
        public static extern int AlphaBlend(IntPtr hDestDC, int x, int y,
            int nWidth, int nHeight, IntPtr hSrcDC,
            int xSrc, int ySrc, int wSrc, int hSrc, BLENDFUNCTION bf);
        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobjBmp);
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int nWidth, int nHeight);

        [DllImport("gdi32.dll")]
        public static extern bool StretchBlt(
                IntPtr hdcDest, int nXOriginDest, int nYOriginDest,
                int nWidthDest, int nHeightDest,
                IntPtr hdcSrc, int nXOriginSrc, int nYOriginSrc,
                int nWidthSrc, int nHeightSrc,
                int dwRop);
        [DllImport("gdi32.dll")]
        public static extern int SetStretchBltMode(IntPtr hDC, int StrechMode);
        [DllImport("gdi32.dll")]
        public static extern IntPtr DeleteObject(IntPtr hObject);
        [DllImport("gdi32.dll")]
        public static extern int SetBkColor(IntPtr hdc, int color);
        [DllImport("gdi32.dll")]
        public static extern int GetBkColor(IntPtr hdc);
        [DllImport("gdi32.dll")]
        public static extern int SetBkMode(IntPtr hdc, int iBkMode);
        /// <summary>
        /// lpvBits is passed as zero by the callers here, so the bitmap starts with no supplied
        /// pixel data.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateBitmap(int nWidth, int nHeight, int cPlanes, int cBitsPerPel, int lpvBits);
        [DllImport("gdi32.dll")]
        public static extern int PatBlt(IntPtr hdc, int nXLeft, int nYLeft, int nWidth, int nHeight, int dwRop);
        [DllImport("gdi32.dll")]
        public static extern int DeleteDC(IntPtr hdc);
        /// <summary>
        /// Object type for GetCurrentObject: the bitmap selected into a DC.
        /// </summary>
        public const int OBJ_BITMAP = 7;
        /// <summary>
        /// Returns the object of the given type currently selected into hdc; ImageBuffer.deleteDC
        /// uses it to find a DC's bitmap before deleting the DC.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr GetCurrentObject(IntPtr hdc, int type);

        /// <summary>
        /// With Pack = 1 the header fields add up to 4+4+4+2+2+4×6 = 40 bytes, the biSize set in
        /// createDIBImage, and cols follows as two colour-table entries.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct BITMAPINFO
        {
            public uint biSize;
            public int biWidth;
            public int biHeight;
            public short biPlanes;
            public short biBitCount;
            public uint biCompression;
            public uint biSizeImage;
            public int biXPelsPerMeter;
            public int biYPelsPerMeter;
            public uint biClrUsed;
            public uint biClrImportant;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public uint[] cols;
        }
        /// <summary>
        /// Field order matches the native four-byte struct, which AlphaBlend receives by value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct BLENDFUNCTION
        {
            public byte BlendOp;
            public byte BlendFlags;
            public byte SourceConstantAlpha;
            public byte AlphaFormat;
        }
        /// <summary>
        /// Returns the new bitmap handle and writes the address of its pixel memory to bits.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateDIBSection(IntPtr hdc, ref BITMAPINFO bmi,
           uint Usage, out IntPtr bits, IntPtr hSection, uint dwOffset);




        /// <summary>
        /// Returns an x by y 32-bit DIB section handle; the caller selects it into a DC and deletes
        /// it, and the pixel pointer is not kept.
        /// </summary>
        public static IntPtr createDIBImage(int x, int y)
        {
            var bmi = new GDI32.BITMAPINFO();
            bmi.biSize = 40;    // sizeof(BITMAPINFOHEADER) = 40 bytes
            bmi.biBitCount = 32;   // 32-bit
            bmi.biPlanes = 1;
            bmi.biWidth = x;
            bmi.biHeight = -y;  // top-down
            IntPtr bits;
            // biCompression stays at its default of zero, which is BI_RGB.
            return GDI32.CreateDIBSection(IntPtr.Zero, ref bmi, DIB_RGB_COLORS, out bits, IntPtr.Zero, 0);
        }
    }
}
