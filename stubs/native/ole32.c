/* Stand-in for the device's imaging COM objects (imaging.dll reached through CoCreateInstance in
 * ole32): the imaging factory and the images it makes. Mono's COM interop calls CoCreateInstance
 * in a library named ole32, so this builds as libole32.so. Images are decoded and drawn by
 * libgdiplus; an HDC handed in by Mono's Graphics.GetHdc() is the GpGraphics itself.
 * Only what the parts call is here: the factory's CreateImageFromFile and CreateImageFromBuffer,
 * the image's GetImageInfo and Draw (into the whole destination RECT; no caller passes a source
 * RECT). Device paths use backslashes and the device's root is this machine's root. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef int32_t HRESULT;
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct {
    GUID RawDataFormat;
    int32_t PixelFormat;
    uint32_t Width, Height, TileWidth, TileHeight;
    double Xdpi, Ydpi;
    uint32_t Flags;
} ImageInfo;

#define S_OK 0
#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_FAIL ((HRESULT)0x80004005)
#define E_OUTOFMEMORY ((HRESULT)0x8007000E)
#define CLASS_E_CLASSNOTAVAILABLE ((HRESULT)0x80040111)

/* libgdiplus */
typedef void GpImage;
typedef void GpGraphics;
extern int GdipLoadImageFromFile(const uint16_t *filename, GpImage **image);
extern int GdipDisposeImage(GpImage *image);
extern int GdipGetImageWidth(GpImage *image, uint32_t *width);
extern int GdipGetImageHeight(GpImage *image, uint32_t *height);
extern int GdipGetImagePixelFormat(GpImage *image, int32_t *format);
extern int GdipGetImageHorizontalResolution(GpImage *image, float *dpi);
extern int GdipGetImageVerticalResolution(GpImage *image, float *dpi);
extern int GdipDrawImageRectI(GpGraphics *graphics, GpImage *image, int x, int y, int width, int height);
extern int GdipReleaseDC(GpGraphics *graphics, void *hdc);
extern int GdipGetDC(GpGraphics *graphics, void **hdc);

static const GUID IID_IUnknown = {0x00000000, 0x0000, 0x0000, {0xC0, 0, 0, 0, 0, 0, 0, 0x46}};
static const GUID CLSID_ImagingFactory = {0x327ABDA8, 0x072B, 0x11D3, {0x9D, 0x7B, 0, 0, 0xF8, 0x1E, 0xF3, 0x2E}};
static const GUID IID_IImagingFactory = {0x327ABDA7, 0x072B, 0x11D3, {0x9D, 0x7B, 0, 0, 0xF8, 0x1E, 0xF3, 0x2E}};
static const GUID IID_IImage = {0x327ABDA9, 0x072B, 0x11D3, {0x9D, 0x7B, 0, 0, 0xF8, 0x1E, 0xF3, 0x2E}};

/* A COM object: its first field points at its table of methods. */
typedef struct Object {
    void **vtbl;
    int refs;
    GpImage *image; /* images only */
} Object;

static HRESULT new_object(void **vtbl, GpImage *image, void **out)
{
    Object *o = calloc(1, sizeof(Object));
    if (!o) return E_OUTOFMEMORY;
    o->vtbl = vtbl;
    o->refs = 1;
    o->image = image;
    *out = o;
    return S_OK;
}

static uint32_t AddRef(Object *self) { return ++self->refs; }

static uint32_t Release(Object *self)
{
    int refs = --self->refs;
    if (refs == 0) {
        if (self->image) GdipDisposeImage(self->image);
        free(self);
    }
    return refs;
}

static HRESULT query(Object *self, const GUID *riid, const GUID *own, void **out)
{
    if (memcmp(riid, &IID_IUnknown, sizeof(GUID)) && memcmp(riid, own, sizeof(GUID))) {
        *out = NULL;
        return E_NOINTERFACE;
    }
    AddRef(self);
    *out = self;
    return S_OK;
}

/* IImage */
static HRESULT Image_QueryInterface(Object *self, const GUID *riid, void **out) { return query(self, riid, &IID_IImage, out); }
static HRESULT Image_NotImplemented(void) { return E_NOTIMPL; }

static HRESULT Image_GetImageInfo(Object *self, ImageInfo *info)
{
    float dpi;
    memset(info, 0, sizeof(*info));
    GdipGetImageWidth(self->image, &info->Width);
    GdipGetImageHeight(self->image, &info->Height);
    GdipGetImagePixelFormat(self->image, &info->PixelFormat);
    info->TileWidth = info->Width;
    info->TileHeight = info->Height;
    GdipGetImageHorizontalResolution(self->image, &dpi);
    info->Xdpi = dpi;
    GdipGetImageVerticalResolution(self->image, &dpi);
    info->Ydpi = dpi;
    return S_OK;
}

static HRESULT Image_Draw(Object *self, void *hdc, const RECT *dst, const RECT *src)
{
    void *again;
    int status;
    (void)src;
    /* GDI+ refuses to draw on a graphics whose DC is out: give it back for the draw. */
    GdipReleaseDC(hdc, hdc);
    status = GdipDrawImageRectI(hdc, self->image, dst->left, dst->top, dst->right - dst->left, dst->bottom - dst->top);
    GdipGetDC(hdc, &again);
    return status == 0 ? S_OK : E_FAIL;
}

static void *image_vtbl[] = {
    (void *)Image_QueryInterface, (void *)AddRef, (void *)Release,
    (void *)Image_NotImplemented, /* GetPhysicalDimension */
    (void *)Image_GetImageInfo,
    (void *)Image_NotImplemented, /* SetImageFlags */
    (void *)Image_Draw,
};

/* IImagingFactory */
static HRESULT Factory_QueryInterface(Object *self, const GUID *riid, void **out) { return query(self, riid, &IID_IImagingFactory, out); }

/* Loads a file named by a device path (backslashes, UTF-16). */
static HRESULT load(const uint16_t *filename, void **out)
{
    uint16_t wide[4096];
    size_t i;
    GpImage *image;
    *out = NULL;
    for (i = 0; filename[i] && i < sizeof(wide) / sizeof(wide[0]) - 1; i++)
        wide[i] = filename[i] == '\\' ? '/' : filename[i];
    wide[i] = 0;
    if (GdipLoadImageFromFile(wide, &image) != 0) return E_FAIL;
    return new_object(image_vtbl, image, out);
}

static HRESULT Factory_CreateImageFromFile(Object *self, const uint16_t *filename, void **out)
{
    (void)self;
    return load(filename, out);
}

/* The buffer is decoded from a temporary file, which is gone once the image is loaded. */
static HRESULT Factory_CreateImageFromBuffer(Object *self, const void *buffer, uint32_t size, int disposal, void **out)
{
    char path[] = "/tmp/imaging-XXXXXX";
    uint16_t wide[sizeof(path)];
    int fd = mkstemp(path);
    HRESULT hr = E_FAIL;
    size_t i;
    (void)self; (void)disposal;
    *out = NULL;
    if (fd < 0) return E_FAIL;
    for (i = 0; i < sizeof(path); i++) wide[i] = (unsigned char)path[i];
    if (write(fd, buffer, size) == (ssize_t)size) hr = load(wide, out);
    close(fd);
    unlink(path);
    return hr;
}

static void *factory_vtbl[] = {
    (void *)Factory_QueryInterface, (void *)AddRef, (void *)Release,
    (void *)Image_NotImplemented, /* CreateImageFromStream */
    (void *)Factory_CreateImageFromFile,
    (void *)Factory_CreateImageFromBuffer,
};

HRESULT CoCreateInstance(const GUID *clsid, void *outer, uint32_t context, const GUID *riid, void **out)
{
    Object *factory;
    HRESULT hr;
    (void)outer; (void)context;
    *out = NULL;
    if (memcmp(clsid, &CLSID_ImagingFactory, sizeof(GUID))) return CLASS_E_CLASSNOTAVAILABLE;
    hr = new_object(factory_vtbl, NULL, (void **)&factory);
    if (hr != S_OK) return hr;
    hr = query(factory, riid, &IID_IImagingFactory, out);
    Release(factory);
    return hr;
}
