/* Stand-in for Windows' winmm.dll (multimedia timer and joystick), for Mono on Linux: built as
 * libwinmm.so. Pads are devices that are not here: which are connected and what they press comes
 * from the file described in input_file.h. */
#include "input_file.h"

#define JOYERR_NOERROR 0
#define JOYERR_UNPLUGGED 167

typedef struct {
    unsigned int dwSize, dwFlags, dwXpos, dwYpos, dwZpos, dwRpos, dwUpos, dwVpos;
    unsigned int dwButtons, dwButtonNumber, dwPOV, dwReserved1, dwReserved2;
} JOYINFOEX;

unsigned int timeBeginPeriod(unsigned int period)
{
    (void)period;
    return 0;
}

/* The count the Windows joystick driver reports, whether or not a pad is connected. */
unsigned int joyGetNumDevs(void)
{
    return 16;
}

struct pad_request { unsigned int id; JOYINFOEX *info; };

static int fill_pad(const long *values, int count, void *context)
{
    struct pad_request *request = context;
    JOYINFOEX *info = request->info;
    unsigned int *axes[] = { &info->dwXpos, &info->dwYpos, &info->dwZpos,
                             &info->dwRpos, &info->dwUpos, &info->dwVpos };
    unsigned int buttons;
    int i;
    if (count < 1 || (unsigned int)values[0] != request->id)
        return 0;
    info->dwButtons = count > 1 ? (unsigned int)values[1] : 0;
    info->dwPOV = count > 2 ? (unsigned int)values[2] : 0xFFFF;
    for (i = 0; i < 6; i++)
        *axes[i] = count > 3 + i ? (unsigned int)values[3 + i] : 32767;
    info->dwButtonNumber = 0;
    for (buttons = info->dwButtons; buttons; buttons &= buttons - 1)
        info->dwButtonNumber++;
    info->dwReserved1 = info->dwReserved2 = 0;
    return 1;
}

unsigned int joyGetPosEx(unsigned int id, JOYINFOEX *info)
{
    struct pad_request request = { id, info };
    return scan_input_file("pad", fill_pad, &request) ? JOYERR_NOERROR : JOYERR_UNPLUGGED;
}
