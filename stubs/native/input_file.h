/* Shared by the pad and keyboard stand-ins: which pads are connected and which keys are held
 * comes from the text file named by INPUT_DEVICES_FILE, read again at each call. No file: no pad
 * and no key. One entry a line, numbers in decimal or 0x hex, missing pad values stay idle:
 *   pad ID BUTTONS POV X Y Z R U V      (POV 65535 = centred, axes 0..65535, centre 32767)
 *   key VIRTUAL_KEY_CODE                (the key is held down)
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* Calls found(values, count) for each line that starts with word; stops when it returns 1. */
static int scan_input_file(const char *word, int (*found)(const long *values, int count, void *context),
                           void *context)
{
    const char *path = getenv("INPUT_DEVICES_FILE");
    FILE *file = path ? fopen(path, "r") : NULL;
    char line[256];
    int hit = 0;
    if (!file)
        return 0;
    while (!hit && fgets(line, sizeof line, file)) {
        char *token = strtok(line, " \t\r\n");
        long values[16];
        int count = 0;
        if (!token || strcmp(token, word) != 0)
            continue;
        while (count < 16 && (token = strtok(NULL, " \t\r\n")) != NULL)
            values[count++] = strtol(token, NULL, 0);
        hit = found(values, count, context);
    }
    fclose(file);
    return hit;
}
