/* Stand-in for the device's coredll.dll: only what RingMyBell calls (other parts add theirs in
 * coredll-*.c files beside this one).
 * SystemParametersInfoW answers SPI_GETOEMINFO with the device's model, SCH-M710 (an Omnia2 on
 * SKT); nothing read at start changes it. SetOemInfo, which the device does not have, is for tests
 * alone: it sets another model (NULL puts back SCH-M710).
 * WaitForSingleObject waits on a wait handle that is a file descriptor which becomes readable
 * once the object is signalled and stays so (a manual-reset event), as aygshell's
 * SndGetWaitHandle hands out: an eventfd that is written when the sound ends. A wait goes on
 * through signals (Mono's runtime interrupts its threads' system calls). */
#include <errno.h>
#include <poll.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <time.h>

#define SPI_GETOEMINFO 0x0102
#define WAIT_OBJECT_0 0x00000000u
#define WAIT_TIMEOUT 0x00000102u
#define WAIT_FAILED 0xFFFFFFFFu
#define INFINITE 0xFFFFFFFFu

static char model[64] = "SCH-M710";

/* Tests only. */
void SetOemInfo(const char *oemInfo)
{
    snprintf(model, sizeof model, "%s", oemInfo == NULL ? "SCH-M710" : oemInfo);
}

/* pvParam is a UTF-16 buffer of uiParam characters; the model is ASCII. */
int SystemParametersInfoW(uint32_t uiAction, uint32_t uiParam, void *pvParam, uint32_t fWinIni)
{
    uint16_t *out = pvParam;
    size_t i, n;
    (void)fWinIni;
    if (uiAction != SPI_GETOEMINFO || out == NULL) return 0;
    n = strlen(model);
    if (n + 1 > uiParam) return 0;
    for (i = 0; i < n; i++) out[i] = (unsigned char)model[i];
    out[n] = 0;
    return 1;
}

uint32_t WaitForSingleObject(void *hHandle, uint32_t dwMilliseconds)
{
    struct pollfd p = { (int)(intptr_t)hHandle, POLLIN, 0 };
    struct timespec now, end;
    int r, left = dwMilliseconds == INFINITE ? -1 : (int)dwMilliseconds;
    if (hHandle == NULL) return WAIT_FAILED;
    clock_gettime(CLOCK_MONOTONIC, &end);
    end.tv_sec += left / 1000;
    end.tv_nsec += left % 1000 * 1000000L;
    while ((r = poll(&p, 1, left)) < 0 && errno == EINTR)
        if (left > 0) {
            clock_gettime(CLOCK_MONOTONIC, &now);
            left = (int)((end.tv_sec - now.tv_sec) * 1000 + (end.tv_nsec - now.tv_nsec) / 1000000);
            if (left < 0) left = 0;
        }
    if (r < 0 || (p.revents & POLLNVAL)) return WAIT_FAILED;
    return r == 0 ? WAIT_TIMEOUT : WAIT_OBJECT_0;
}
