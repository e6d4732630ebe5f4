/* Stand-in for the device's ExitWindowsEx (aygshell), which HyperTouch reboots the handset with.
 * This machine is not restarted: the request is shown on the console and appended to the file
 * named by HOST_PROGRAM_LOG, like the other programs of the device that are not here. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

#define EWX_REBOOT 2
#define EWX_POWEROFF 8

int ExitWindowsEx(uint32_t flags, int reserved)
{
    const char *what = flags & EWX_REBOOT ? "reboot" : flags & EWX_POWEROFF ? "power off" : "log off";
    const char *log = getenv("HOST_PROGRAM_LOG");
    FILE *f;
    (void)reserved;
    printf("ExitWindowsEx: %s\n", what);
    fflush(stdout);
    if (log && *log && (f = fopen(log, "a"))) {
        fprintf(f, "ExitWindowsEx: %s\n", what);
        fclose(f);
    }
    return 1;
}
