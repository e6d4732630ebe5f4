/* Stand-in for the carrier's licence library Auth.1.6.dll (SKT/LGT application licences, checked
 * with the carrier's licence server through the device's ARM platform). It always refuses: this
 * device holds no licence (CheckLicense answers CLICENSE_NOT_EXIST) and the licence server
 * stand-in never issues one (RequestLicense answers QLICENSE_NOT_PURCHASE). There is no key and
 * no way to pass. Only the entry points the parts call: Initialize, CheckLicense,
 * RequestLicense, Uninitialize. Each fills the caller's T_Return { int Code; int Flag;
 * wchar_t *Msg; }. */
#include <stdint.h>
#include <stddef.h>

typedef struct {
    int32_t Code;
    int32_t Flag;
    uint16_t *Msg;
} T_Return;

#define ARM_SUCCESS 0x00000001
#define NOT_OPENED_CHANNEL ((int32_t)0xF0000001)
#define CLICENSE_NOT_EXIST ((int32_t)0xF0000006)
#define QLICENSE_NOT_PURCHASE ((int32_t)0xF0000009)
#define WRONG_PARAMETER ((int32_t)0xF000000F)

static int opened; /* a session was opened by Initialize */

static void answer(T_Return *ret, int32_t code)
{
    ret->Code = code;
    ret->Flag = 0;
    ret->Msg = NULL;
}

/* Opens a session for the application ID (UTF-16). */
void Initialize(T_Return *ret, const uint16_t *AID)
{
    if (ret == NULL) return;
    if (AID == NULL || AID[0] == 0) { answer(ret, WRONG_PARAMETER); return; }
    opened = 1;
    answer(ret, ARM_SUCCESS);
}

void CheckLicense(T_Return *ret)
{
    if (ret == NULL) return;
    answer(ret, opened ? CLICENSE_NOT_EXIST : NOT_OPENED_CHANNEL);
}

void RequestLicense(T_Return *ret)
{
    if (ret == NULL) return;
    answer(ret, opened ? QLICENSE_NOT_PURCHASE : NOT_OPENED_CHANNEL);
}

void Uninitialize(T_Return *ret)
{
    if (ret == NULL) return;
    opened = 0;
    answer(ret, ARM_SUCCESS);
}
