/* Stand-in for Windows' dwmapi.dll (the desktop compositor), for Mono on Linux: built as
 * libdwmapi.so. It reports composition as enabled and accepts the calls that MainForm and
 * SettingForm make on WM_NCPAINT; there is no compositor here to apply them. */

int DwmIsCompositionEnabled(int *enabled)
{
    *enabled = 1;
    return 0;
}

int DwmSetWindowAttribute(void *hwnd, unsigned int attribute, const void *value, int size)
{
    (void)hwnd; (void)attribute; (void)value; (void)size;
    return 0;
}

int DwmExtendFrameIntoClientArea(void *hwnd, const void *margins)
{
    (void)hwnd; (void)margins;
    return 0;
}
