/* Stand-in for KT's DRM library DrmWrapper.dll (KTF application DRM: checks that the application
 * was bought for this device). It always refuses: SetAppInfo answers "0|message" (code 1 would
 * be success), naming the application it was asked about. There is no key and no way to pass.
 * Only the entry points the parts call: Init, SetAppInfo, DeInit. Strings arrive as UTF-8 (the
 * callers' DllImports use the default CharSet); the reply is a UTF-16 string that stays valid
 * until the next call. */
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

static int initialised;
static uint16_t reply[1024];

/* Stores "code|message" as UTF-16 in reply and returns it. */
static uint16_t *answer(const char *text)
{
    iconv_t cd = iconv_open("UTF-16LE", "UTF-8");
    char *in = (char *)text, *out = (char *)reply;
    size_t inleft = strlen(text), outleft = sizeof reply - sizeof reply[0];
    iconv(cd, &in, &inleft, &out, &outleft);
    iconv_close(cd);
    *(uint16_t *)out = 0;
    return reply;
}

void Init(void)
{
    initialised = 1;
}

void DeInit(void)
{
    initialised = 0;
}

uint16_t *SetAppInfo(const char *AppFilePath, int Test)
{
    char text[1024];
    (void)Test;
    if (!initialised) return answer("0|DRM이 초기화되지 않았습니다");
    snprintf(text, sizeof text, "0|구매 정보가 확인되지 않았습니다 (%s)", AppFilePath ? AppFilePath : "");
    return answer(text);
}
