/* Stand-in for the device's aygshell.dll sound functions (SndOpen, SndGetWaitHandle,
 * SndPlayAsync, SndStop, SndClose): only what RingMyBell calls (other parts add theirs in
 * aygshell-*.c files beside this one).
 * There is no audio output: a sound "plays" for as long as its file would at 128 kbit/s
 * (16000 bytes a second, so a 48000-byte file plays 3 s), then signals its wait handle.
 * SndStop ends it at once. The wait handle is an eventfd file descriptor that is written when
 * the sound ends and never read, so it stays signalled (coredll's WaitForSingleObject polls it).
 * File names arrive as UTF-8 (the callers' DllImports use the default CharSet) and are device
 * paths: backslashes become slashes, the device's root is this machine's root. */
#include <errno.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/eventfd.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

typedef int32_t HRESULT;
#define S_OK 0
#define E_INVALIDARG ((HRESULT)0x80070057)
#define E_OUTOFMEMORY ((HRESULT)0x8007000E)
#define E_FILE_NOT_FOUND ((HRESULT)0x80070002) /* HRESULT_FROM_WIN32(ERROR_FILE_NOT_FOUND) */
#define BYTES_PER_SECOND 16000

typedef struct sound {
    long ms;            /* how long it plays */
    int done;           /* eventfd: the wait handle, written when the sound ends */
    int stop;           /* eventfd: written by SndStop/SndClose to end it early */
    int playing;        /* a player thread was started */
    pthread_t player;
    struct sound *next;
} sound;

static sound *sounds; /* every open sound of this process */
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* The open sound a handle names, or NULL; called with lock held. */
static sound *find(void *h)
{
    sound *s;
    for (s = sounds; s != NULL && s != h; s = s->next) {}
    return s;
}

HRESULT SndOpen(const char *pszSoundFile, void **phSound)
{
    struct stat st;
    char *path;
    sound *s;
    size_t i;
    int found;
    if (pszSoundFile == NULL || phSound == NULL) return E_INVALIDARG;
    path = strdup(pszSoundFile);
    if (path == NULL) return E_OUTOFMEMORY;
    for (i = 0; path[i]; i++) if (path[i] == '\\') path[i] = '/';
    found = stat(path, &st) == 0 && S_ISREG(st.st_mode);
    free(path);
    if (!found) return E_FILE_NOT_FOUND;
    s = calloc(1, sizeof *s);
    if (s == NULL) return E_OUTOFMEMORY;
    s->ms = (long)(st.st_size * 1000 / BYTES_PER_SECOND);
    s->done = eventfd(0, EFD_CLOEXEC);
    s->stop = eventfd(0, EFD_CLOEXEC);
    pthread_mutex_lock(&lock);
    s->next = sounds;
    sounds = s;
    pthread_mutex_unlock(&lock);
    *phSound = s;
    return S_OK;
}

HRESULT SndGetWaitHandle(void *hSound, void **phWait)
{
    sound *s;
    pthread_mutex_lock(&lock);
    s = find(hSound);
    if (s != NULL && phWait != NULL) *phWait = (void *)(intptr_t)s->done;
    pthread_mutex_unlock(&lock);
    return s != NULL && phWait != NULL ? S_OK : E_INVALIDARG;
}

/* Plays the sound: waits its length or until stopped, then signals the wait handle. */
static void *play(void *arg)
{
    sound *s = arg;
    struct pollfd p = { s->stop, POLLIN, 0 };
    struct timespec now, end;
    long left = s->ms;
    clock_gettime(CLOCK_MONOTONIC, &end);
    end.tv_sec += left / 1000;
    end.tv_nsec += left % 1000 * 1000000L;
    while (left > 0 && poll(&p, 1, left > 0x7FFFFFFF ? 0x7FFFFFFF : (int)left) == -1 && errno == EINTR) {
        clock_gettime(CLOCK_MONOTONIC, &now);
        left = (end.tv_sec - now.tv_sec) * 1000 + (end.tv_nsec - now.tv_nsec) / 1000000;
    }
    eventfd_write(s->done, 1);
    return NULL;
}

HRESULT SndPlayAsync(void *hSound, uint32_t dwFlags)
{
    sound *s;
    HRESULT hr = S_OK;
    (void)dwFlags;
    pthread_mutex_lock(&lock);
    s = find(hSound);
    if (s == NULL || s->playing) hr = E_INVALIDARG;
    else if (pthread_create(&s->player, NULL, play, s) != 0) hr = E_OUTOFMEMORY;
    else s->playing = 1;
    pthread_mutex_unlock(&lock);
    return hr;
}

/* Stops one sound, or with no handle every sound of this process (SND_SCOPE_PROCESS). */
HRESULT SndStop(int SoundScope, void *hSound)
{
    sound *s;
    HRESULT hr = S_OK;
    (void)SoundScope;
    pthread_mutex_lock(&lock);
    if (hSound == NULL)
        for (s = sounds; s != NULL; s = s->next) eventfd_write(s->stop, 1);
    else if ((s = find(hSound)) != NULL) eventfd_write(s->stop, 1);
    else hr = E_INVALIDARG;
    pthread_mutex_unlock(&lock);
    return hr;
}

HRESULT SndClose(void *hSound)
{
    sound *s, **p;
    pthread_mutex_lock(&lock);
    for (p = &sounds; *p != NULL && *p != hSound; p = &(*p)->next) {}
    s = *p;
    if (s != NULL) *p = s->next;
    pthread_mutex_unlock(&lock);
    if (s == NULL) return E_INVALIDARG;
    if (s->playing) {
        eventfd_write(s->stop, 1);
        pthread_join(s->player, NULL);
    }
    close(s->done);
    close(s->stop);
    free(s);
    return S_OK;
}
