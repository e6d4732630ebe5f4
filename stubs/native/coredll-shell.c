/* Stand-in for the device shell's calls in coredll that HyperTouch makes: file icons and display
 * names (SHGetFileInfo), Windows CE shortcut files (SHGetShortcutTarget, SHCreateShortcut: a
 * shortcut is a text file "<length>#<target>"), DestroyIcon and DeleteObject. Device paths use
 * backslashes and the device's root is this machine's root. A file's icon is drawn here (the
 * device's shell would take it from the program): a square in a colour made from the file's name.
 * Strings come as the calls' declarations marshal them under Mono: UTF-8, or UTF-16 where the
 * declaration says Unicode. */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

typedef void GpImage;
typedef void GpGraphics;
extern int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void *scan0, GpImage **bitmap);
extern int GdipGetImageGraphicsContext(GpImage *image, GpGraphics **graphics);
extern int GdipGraphicsClear(GpGraphics *graphics, uint32_t color);
extern int GdipCreateSolidFill(uint32_t color, void **brush);
extern int GdipFillRectangleI(GpGraphics *graphics, void *brush, int x, int y, int width, int height);
extern int GdipDeleteBrush(void *brush);
extern int GdipDeleteGraphics(GpGraphics *graphics);
extern int GdipCreateHICONFromBitmap(GpImage *bitmap, void **hicon);
extern int GdipDisposeImage(GpImage *image);

#define PixelFormat32bppARGB 0x0026200A
#define SHGFI_ICON 0x100
#define SHGFI_DISPLAYNAME 0x200
#define ICON_SIZE 64
#define MAX_PATH 260

typedef struct {
    void *hIcon;
    int iIcon;
    uint32_t dwAttributes;
    char szDisplayName[MAX_PATH];
    char szTypeName[80];
} SHFILEINFO;

/* The icons handed out and not destroyed yet: DestroyIcon frees only these. */
static void *icons[1024];

static void device_path(const char *from, char *to, size_t size)
{
    size_t i;
    for (i = 0; from[i] && i < size - 1; i++) to[i] = from[i] == '\\' ? '/' : from[i];
    to[i] = 0;
}

static void *make_icon(const char *name)
{
    GpImage *bitmap;
    GpGraphics *graphics;
    void *brush, *hicon = NULL;
    uint32_t hash = 2166136261u;
    size_t i;
    for (i = 0; name[i]; i++) hash = (hash ^ (unsigned char)name[i]) * 16777619u;
    if (GdipCreateBitmapFromScan0(ICON_SIZE, ICON_SIZE, 0, PixelFormat32bppARGB, NULL, &bitmap) != 0) return NULL;
    GdipGetImageGraphicsContext(bitmap, &graphics);
    GdipGraphicsClear(graphics, 0);
    GdipCreateSolidFill(0xFFFFFFFFu, &brush);
    GdipFillRectangleI(graphics, brush, 4, 4, ICON_SIZE - 8, ICON_SIZE - 8);
    GdipDeleteBrush(brush);
    GdipCreateSolidFill(0xFF000000u | (hash & 0x7F7F7Fu) | 0x404040u, &brush);
    GdipFillRectangleI(graphics, brush, 8, 8, ICON_SIZE - 16, ICON_SIZE - 16);
    GdipDeleteBrush(brush);
    GdipDeleteGraphics(graphics);
    GdipCreateHICONFromBitmap(bitmap, &hicon);
    GdipDisposeImage(bitmap);
    for (i = 0; i < sizeof(icons) / sizeof(icons[0]); i++) {
        if (!icons[i]) { icons[i] = hicon; break; }
    }
    return hicon;
}

int SHGetFileInfo(const char *path, uint32_t attributes, SHFILEINFO *info, uint32_t size, uint32_t flags)
{
    const char *name = strrchr(path, '\\'), *slash = strrchr(path, '/'), *dot;
    (void)attributes; (void)size;
    if (slash > name) name = slash;
    name = name ? name + 1 : path;
    if (flags & SHGFI_DISPLAYNAME) {
        dot = strrchr(name, '.');
        snprintf(info->szDisplayName, MAX_PATH, "%.*s", (int)(dot ? dot - name : (long)strlen(name)), name);
    }
    if (flags & SHGFI_ICON) {
        info->hIcon = make_icon(name);
        if (!info->hIcon) return 0;
    }
    return 1;
}

int DestroyIcon(void *hicon)
{
    size_t i;
    for (i = 0; i < sizeof(icons) / sizeof(icons[0]); i++) {
        if (hicon && icons[i] == hicon) {
            icons[i] = NULL;
            GdipDisposeImage(hicon);
            return 1;
        }
    }
    return 0;
}

/* The GDI objects Mono hands out here (Bitmap.GetHbitmap) are libgdiplus images. One that is
 * already deleted is refused, as GDI refuses a handle that is no longer valid. */
int DeleteObject(void *object)
{
    static void *deleted[64];
    static unsigned next;
    unsigned i;
    if (!object) return 0;
    for (i = 0; i < sizeof(deleted) / sizeof(deleted[0]); i++)
        if (deleted[i] == object) return 0;
    deleted[next++ % (sizeof(deleted) / sizeof(deleted[0]))] = object;
    return GdipDisposeImage(object) == 0;
}

/* UTF-16 (the Basic Multilingual Plane) to UTF-8, and back. */
static void to_utf8(const uint16_t *from, char *to, size_t size)
{
    size_t o = 0;
    for (; *from && o + 4 < size; from++) {
        uint32_t c = *from;
        if (c < 0x80) to[o++] = (char)c;
        else if (c < 0x800) { to[o++] = (char)(0xC0 | c >> 6); to[o++] = (char)(0x80 | (c & 0x3F)); }
        else { to[o++] = (char)(0xE0 | c >> 12); to[o++] = (char)(0x80 | (c >> 6 & 0x3F)); to[o++] = (char)(0x80 | (c & 0x3F)); }
    }
    to[o] = 0;
}

static void to_utf16(const char *from, uint16_t *to, int size)
{
    const unsigned char *s = (const unsigned char *)from;
    int o = 0;
    while (*s && o < size - 1) {
        if (*s < 0x80) to[o++] = *s++;
        else if ((*s & 0xE0) == 0xC0 && s[1]) { to[o++] = (uint16_t)((s[0] & 0x1F) << 6 | (s[1] & 0x3F)); s += 2; }
        else if (s[1] && s[2]) { to[o++] = (uint16_t)((s[0] & 0x0F) << 12 | (s[1] & 0x3F) << 6 | (s[2] & 0x3F)); s += 3; }
        else break;
    }
    to[o] = 0;
}

int SHGetShortcutTarget(const uint16_t *shortcut, uint16_t *target, int max)
{
    char name[1024], path[1024], text[1024];
    const char *hash;
    FILE *f;
    to_utf8(shortcut, name, sizeof(name));
    device_path(name, path, sizeof(path));
    f = fopen(path, "r");
    if (!f) return 0;
    if (!fgets(text, sizeof(text), f)) { fclose(f); return 0; }
    fclose(f);
    text[strcspn(text, "\r\n")] = 0;
    hash = strchr(text, '#');
    if (!hash) return 0;
    /* The caller's buffer holds MAX_PATH characters, whatever size it names. */
    to_utf16(hash + 1, target, max < MAX_PATH ? max : MAX_PATH);
    return 1;
}

int SHCreateShortcut(const char *shortcut, const char *target)
{
    char path[1024];
    FILE *f;
    device_path(shortcut, path, sizeof(path));
    f = fopen(path, "w");
    if (!f) return 0;
    fprintf(f, "%d#%s", (int)strlen(target), target);
    fclose(f);
    return 1;
}
