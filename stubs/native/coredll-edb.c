/* Stand-in for the device's database calls in coredll (the EDB API) that HyperTouch reads the
 * contacts with, and LocalAlloc/LocalFree/CloseHandle beside them. The device keeps its contacts in
 * the PIM volume \pim.vol; here that file is text the user or a test writes, one contact a line:
 *   name<TAB>home phone<TAB>mobile phone<TAB>office phone<TAB>photo file (a device path, or empty)
 * A record comes back as the device lays it out on its 32-bit processor: 16-byte CEPROPVALs (the
 * property id, then a string's pointer, or a blob's size and pointer, as 32-bit words), followed by
 * the strings and blobs they point to. So that those pointers fit in 32 bits, LocalAlloc hands out
 * memory below 2 GB. The volume "pim.vol" holds one database, "Contacts Database". Strings come
 * and go in UTF-16, as the device passes them. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;

#define PIM_VOL "/pim.vol"
#define INVALID_HANDLE ((void *)-1)
#define LMEM_ZEROINIT 0x40
#define CEDB_ALLOWREALLOC 1
#define CEDB_SEEK_BEGINNING 2
#define PROP_NAME 0x80001Fu
#define PROP_HOME 0x96001Fu
#define PROP_MOBILE 0x97001Fu
#define PROP_OFFICE 0x99001Fu
#define PROP_PHOTO 0xFF0064u

static const GUID pim_volume = {0x50494D00, 0x766F, 0x6C00, {'p', 'i', 'm', '.', 'v', 'o', 'l', 0}};

typedef struct {
    FILE *file; /* the contacts, read one line a record */
} Database;

void *LocalAlloc(uint32_t flags, uint32_t size)
{
    static uintptr_t hint = 0x20000000;
    size_t length = size + 16;
    int tries;
    (void)flags; /* fresh pages are zeroed, as LMEM_ZEROINIT asks */
    for (tries = 0; tries < 64; tries++, hint += 0x1000000) {
        char *p = mmap((void *)hint, length, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS, -1, 0);
        if (p == MAP_FAILED) return NULL;
        if ((uintptr_t)p + length < 0x80000000u) {
            *(size_t *)p = length;
            return p + 16;
        }
        munmap(p, length);
    }
    return NULL;
}

void *LocalFree(void *memory)
{
    if (memory) munmap((char *)memory - 16, *(size_t *)((char *)memory - 16));
    return NULL;
}

int CloseHandle(void *handle)
{
    if (!handle || handle == INVALID_HANDLE) return 0;
    if (handle != (void *)&pim_volume) {
        Database *db = handle;
        if (db->file) fclose(db->file);
        free(db);
    }
    return 1;
}

int GetLastError(void)
{
    return 0;
}

static size_t utf16(const char *from, uint16_t *to);

/* The volumes after *guid in turn (a GUID not of a volume starts from the first): only pim.vol. */
int CeEnumDBVolumes(GUID *guid, uint16_t *name, int size)
{
    if (!memcmp(guid, &pim_volume, sizeof(GUID)) || size < 8) return 0;
    *guid = pim_volume;
    utf16("pim.vol", name);
    return 1;
}

void *CeCreateSession(GUID *volume)
{
    return memcmp(volume, &pim_volume, sizeof(GUID)) ? INVALID_HANDLE : (void *)&pim_volume;
}

void *CeOpenDatabaseInSession(void *session, GUID *volume, uint32_t *oid, const uint16_t *name, void *sort, uint32_t flags, void *notify)
{
    static const char contacts[] = "Contacts Database";
    Database *db;
    size_t i;
    (void)volume; (void)oid; (void)sort; (void)flags; (void)notify;
    for (i = 0; i < sizeof(contacts) && name[i] == (unsigned char)contacts[i]; i++) {}
    if (session != (void *)&pim_volume || i < sizeof(contacts)) return INVALID_HANDLE;
    db = calloc(1, sizeof(Database));
    db->file = fopen(PIM_VOL, "r");
    return db;
}

uint32_t CeSeekDatabaseEx(void *handle, uint32_t type, uint32_t value, uint16_t values, uint32_t *index)
{
    Database *db = handle;
    (void)value; (void)values; (void)index;
    if (type != CEDB_SEEK_BEGINNING || !db->file) return 0;
    rewind(db->file);
    return 1;
}

static char *field(char **line)
{
    char *start = *line, *end = strchr(start, '\t');
    if (end) { *end = 0; *line = end + 1; } else *line = start + strlen(start);
    return start;
}

/* UTF-8 to UTF-16 (the Basic Multilingual Plane); returns the characters written, with the NUL. */
static size_t utf16(const char *from, uint16_t *to)
{
    const unsigned char *s = (const unsigned char *)from;
    size_t o = 0;
    while (*s) {
        if (*s < 0x80) to[o++] = *s++;
        else if ((*s & 0xE0) == 0xC0 && s[1]) { to[o++] = (uint16_t)((s[0] & 0x1F) << 6 | (s[1] & 0x3F)); s += 2; }
        else if (s[1] && s[2]) { to[o++] = (uint16_t)((s[0] & 0x0F) << 12 | (s[1] & 0x3F) << 6 | (s[2] & 0x3F)); s += 3; }
        else break;
    }
    to[o++] = 0;
    return o;
}

static unsigned char *read_file(const char *devicePath, long *size)
{
    char path[1024];
    unsigned char *data;
    FILE *f;
    size_t i;
    for (i = 0; devicePath[i] && i < sizeof(path) - 1; i++) path[i] = devicePath[i] == '\\' ? '/' : devicePath[i];
    path[i] = 0;
    if (!(f = fopen(path, "rb"))) return NULL;
    fseek(f, 0, SEEK_END);
    *size = ftell(f);
    rewind(f);
    data = malloc(*size ? *size : 1);
    if (fread(data, 1, *size, f) != (size_t)*size) { free(data); data = NULL; }
    fclose(f);
    return data;
}

/* Reads the record at the seek position and moves on (the database is opened auto-incrementing).
 * Returns the record's object id, or 0 past the last one. */
uint32_t CeReadRecordPropsEx(void *handle, uint32_t flags, uint16_t *count, void *ids, char **buffer, uint32_t *size, void *heap)
{
    static const uint32_t props[] = {PROP_NAME, PROP_HOME, PROP_MOBILE, PROP_OFFICE};
    Database *db = handle;
    char line[4096], *rest = line, *values[4];
    unsigned char *photo = NULL;
    long photoSize = 0;
    uint32_t need, offset, n = 0, i;
    char *out;
    (void)ids; (void)heap;
    if (!db->file || !fgets(line, sizeof(line), db->file)) return 0;
    line[strcspn(line, "\r\n")] = 0;
    for (i = 0; i < 4; i++) values[i] = field(&rest);
    if (*rest) photo = read_file(field(&rest), &photoSize);

    need = 5 * 16 + (photo ? (uint32_t)photoSize : 0) + 8;
    for (i = 0; i < 4; i++) need += 2 * (strlen(values[i]) + 1);
    if (need > *size) {
        if (!(flags & CEDB_ALLOWREALLOC)) { free(photo); return 0; }
        LocalFree(*buffer);
        *buffer = LocalAlloc(LMEM_ZEROINIT, need);
        *size = need;
    }
    out = *buffer;
    offset = 5 * 16;
    for (i = 0; i < 4; i++) {
        if (!*values[i]) continue;
        memcpy(out + n * 16, &props[i], 4);
        *(uint32_t *)(out + n * 16 + 8) = (uint32_t)(uintptr_t)(out + offset);
        offset += 2 * utf16(values[i], (uint16_t *)(out + offset));
        n++;
    }
    if (photo) {
        uint32_t id = PROP_PHOTO;
        memcpy(out + n * 16, &id, 4);
        *(uint32_t *)(out + n * 16 + 8) = (uint32_t)photoSize;
        *(uint32_t *)(out + n * 16 + 12) = (uint32_t)(uintptr_t)(out + offset);
        memcpy(out + offset, photo, photoSize);
        free(photo);
        n++;
    }
    *count = (uint16_t)n;
    return (uint32_t)(ftell(db->file) + 1);
}
