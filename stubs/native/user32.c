/* Stand-in for Windows' user32.dll GetKeyState, for Mono on Linux: built as libuser32.so. The
 * keyboard state comes from the file described in input_file.h. */
#include "input_file.h"

static int is_key(const long *values, int count, void *context)
{
    return count > 0 && values[0] == *(int *)context;
}

/* The high bit is set while the key is held down. */
short GetKeyState(int virtual_key)
{
    return scan_input_file("key", is_key, &virtual_key) ? (short)0x8000 : 0;
}
