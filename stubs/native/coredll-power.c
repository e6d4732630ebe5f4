/* Stand-in for the device's power calls in coredll that HyperTouch makes: the battery and AC line
 * (GetSystemPowerStatusEx, read from this machine's power supplies under /sys/class/power_supply;
 * a machine with none is on AC with a full battery), the system power state (always on here), and
 * the notification LEDs, of which the last is the vibrator (NLedGetDeviceInfo, NLedSetDevice: they
 * keep their setting). */
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

typedef struct {
    uint8_t ACLineStatus, BatteryFlag, BatteryLifePercent, Reserved1;
    uint32_t BatteryLifeTime, BatteryFullLifeTime;
    uint8_t Reserved2, BackupBatteryFlag, BackupBatteryLifePercent, Reserved3;
    uint32_t BackupBatteryLifeTime, BackupBatteryFullLifeTime;
} SYSTEM_POWER_STATUS_EX;

typedef struct {
    int LedNum, OffOnBlink, TotalCycleTime, OnTime, OffTime, MetaCycleOn, MetaCycleOff;
} NLED_SETTINGS_INFO;

#define NLED_COUNT_INFO_ID 0
#define NLED_SETTINGS_INFO_ID 2
#define LED_COUNT 2
#define POWER_STATE_ON 0x00010000u

static NLED_SETTINGS_INFO leds[LED_COUNT];

/* The number in /sys/class/power_supply/<supply>/<file>, or -1. */
static int supply_value(const char *supply, const char *file)
{
    char path[512];
    int value = -1;
    FILE *f;
    snprintf(path, sizeof(path), "/sys/class/power_supply/%s/%s", supply, file);
    f = fopen(path, "r");
    if (!f) return -1;
    if (fscanf(f, "%d", &value) != 1) value = -1;
    fclose(f);
    return value;
}

int GetSystemPowerStatusEx(SYSTEM_POWER_STATUS_EX *status, int update)
{
    DIR *dir = opendir("/sys/class/power_supply");
    struct dirent *entry;
    int percent = -1, online = -1;
    (void)update;
    while (dir && (entry = readdir(dir))) {
        int v;
        if (entry->d_name[0] == '.') continue;
        if ((v = supply_value(entry->d_name, "capacity")) >= 0 && percent < 0) percent = v;
        if ((v = supply_value(entry->d_name, "online")) >= 0 && online < 0) online = v;
    }
    if (dir) closedir(dir);
    memset(status, 0, sizeof(*status));
    status->ACLineStatus = online < 0 ? 1 : (uint8_t)online;
    status->BatteryLifePercent = percent < 0 ? 100 : (uint8_t)percent;
    status->BatteryFlag = status->BatteryLifePercent > 66 ? 1 : status->BatteryLifePercent > 33 ? 0 : 2;
    status->BatteryLifeTime = status->BatteryFullLifeTime = 0xFFFFFFFFu;
    status->BackupBatteryFlag = 128;
    status->BackupBatteryLifePercent = 255;
    return 1;
}

uint32_t GetSystemPowerState(uint16_t *name, uint32_t length, uint32_t *flags)
{
    static const char on[] = "on";
    uint32_t i;
    for (i = 0; name && i < length && i < sizeof(on); i++) name[i] = (uint16_t)on[i];
    *flags = POWER_STATE_ON;
    return 0;
}

int NLedGetDeviceInfo(int id, void *info)
{
    if (id == NLED_COUNT_INFO_ID) {
        *(uint32_t *)info = LED_COUNT;
        return 1;
    }
    if (id == NLED_SETTINGS_INFO_ID) {
        NLED_SETTINGS_INFO *asked = info;
        if (asked->LedNum < 0 || asked->LedNum >= LED_COUNT) return 0;
        *asked = leds[asked->LedNum];
        return 1;
    }
    return 0;
}

int NLedSetDevice(int id, const NLED_SETTINGS_INFO *info)
{
    if (id != NLED_SETTINGS_INFO_ID || info->LedNum < 0 || info->LedNum >= LED_COUNT) return 0;
    leds[info->LedNum] = *info;
    return 1;
}
