/*
 * Loads one icon from an executable or DLL through shell32's ExtractIconEx, keeps a managed copy
 * of the wanted size and frees the native handles. Any failure returns null instead of throwing.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace BatteryGadget {
    public class IconLoader {
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern int ExtractIconEx([MarshalAs(UnmanagedType.LPTStr)] string file, int index, out IntPtr largeIconHandle, out IntPtr smallIconHandle, int icons);
        [DllImport("User32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        public static Icon GetIconFromEXEDLL(string path, int iconIndex, bool bigSize = true) {
            try {
                Icon[] icons = new Icon[2];
                IntPtr largeIconHandle = IntPtr.Zero;
                IntPtr smallIconHandle = IntPtr.Zero;
                IconLoader.ExtractIconEx(path, iconIndex, out largeIconHandle, out smallIconHandle, 1);
                // Clone gives a copy that owns its own data, so the native handles can be
                // destroyed right after; a zero handle from a failed extraction throws here and
                // ends in null.
                icons[0] = (Icon)System.Drawing.Icon.FromHandle(largeIconHandle).Clone();
                icons[1] = (Icon)System.Drawing.Icon.FromHandle(smallIconHandle).Clone();
                DestroyIcon(largeIconHandle);
                DestroyIcon(smallIconHandle);
                // Both sizes are extracted every time, and the unwanted one is disposed.
                if (bigSize) {
                    icons[1].Dispose();
                    return icons[0];
                }
                icons[0].Dispose();
                return icons[1];
            } catch (Exception) {
                // ignore any exception
            }
            return null;
        }
    }
}
