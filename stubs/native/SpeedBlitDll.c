/* Stand-in for the native blit library SpeedBlitDll that HyperTouch draws its screen with. It does
 * the pixel work on locked bitmap data in 32 bpp RGB (0x00RRGGBB; this port locks every bitmap in
 * that format): Blit copies a picture at x, y, RoundBlit does the same with its corners rounded
 * off, and Darken scales each channel of a rectangle by weight / 255. Everything is clipped to the
 * destination. With transparent blitting on, source pixels of the colour key (0, 0, 16) are
 * skipped. Only the entry points the program calls are here. */
#include <stdint.h>

#define COLOR_KEY 0x000010u
#define CORNER_RADIUS 10

static int transparent;

void SetTransparentBlit(int on)
{
    transparent = on;
}

/* Whether (c, r) of a w x h picture lies outside its corners, rounded with CORNER_RADIUS. */
static int cut_corner(int c, int r, int w, int h)
{
    int dx = c < CORNER_RADIUS ? CORNER_RADIUS - c : c >= w - CORNER_RADIUS ? c - (w - CORNER_RADIUS - 1) : 0;
    int dy = r < CORNER_RADIUS ? CORNER_RADIUS - r : r >= h - CORNER_RADIUS ? r - (h - CORNER_RADIUS - 1) : 0;
    return dx * dx + dy * dy > CORNER_RADIUS * CORNER_RADIUS;
}

static void blit(uint8_t *dst, int width, int height, int stride,
                 const uint8_t *src, int widthSrc, int heightSrc, int strideSrc, int x, int y, int round)
{
    int r, c;
    for (r = y < 0 ? -y : 0; r < heightSrc && y + r < height; r++) {
        const uint32_t *from = (const uint32_t *)(src + (long)r * strideSrc);
        uint32_t *to = (uint32_t *)(dst + (long)(y + r) * stride);
        for (c = x < 0 ? -x : 0; c < widthSrc && x + c < width; c++) {
            uint32_t pixel = from[c];
            if (transparent && (pixel & 0xFFFFFFu) == COLOR_KEY) continue;
            if (round && cut_corner(c, r, widthSrc, heightSrc)) continue;
            to[x + c] = pixel;
        }
    }
}

void ProcessBitmapDataBlit(uint8_t *data, int width, int height, int stride,
                           const uint8_t *dataSrc, int widthSrc, int heightSrc, int strideSrc, int x, int y)
{
    blit(data, width, height, stride, dataSrc, widthSrc, heightSrc, strideSrc, x, y, 0);
}

void ProcessBitmapDataRoundBlit(uint8_t *data, int width, int height, int stride,
                                const uint8_t *dataSrc, int widthSrc, int heightSrc, int strideSrc, int x, int y)
{
    blit(data, width, height, stride, dataSrc, widthSrc, heightSrc, strideSrc, x, y, 1);
}

void ProcessBitmapDataDarken(uint8_t *scanline0, int width, int height, int stride,
                             int red, int green, int blue, int widthSrc, int heightSrc, int x, int y)
{
    int r, c;
    for (r = y < 0 ? 0 : y; r < y + heightSrc && r < height; r++) {
        uint8_t *row = scanline0 + (long)r * stride;
        for (c = x < 0 ? 0 : x; c < x + widthSrc && c < width; c++) {
            uint8_t *pixel = row + c * 4; /* B, G, R, unused */
            pixel[0] = pixel[0] * blue / 255;
            pixel[1] = pixel[1] * green / 255;
            pixel[2] = pixel[2] * red / 255;
        }
    }
}
