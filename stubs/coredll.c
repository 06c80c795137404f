/* Stand-in for the phone's kernel (coredll): keybd_event records each key it is given as a
   line "0x73 down" or "0x73 up" in keys.log in the phone folder (BTWATCH_PHONE, else ./phone). */
#include <stdio.h>
#include <stdlib.h>

void keybd_event(unsigned char vk, unsigned char scan, int flags, int extra)
{
    const char *dir = getenv("BTWATCH_PHONE");
    char path[4096];
    FILE *log;

    snprintf(path, sizeof path, "%s/keys.log", dir && *dir ? dir : "phone");
    log = fopen(path, "a");
    if (log == NULL) return;
    fprintf(log, "0x%02X %s\n", vk, (flags & 2) ? "up" : "down");
    fclose(log);
}
