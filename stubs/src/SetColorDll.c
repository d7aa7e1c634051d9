/* Stand-in for SetColorDll.dll, the display colour driver (a device): every call appends
   "name(args) = result" to the file named by SETCOLOR_CALLS, else stderr. The answers come from
   SETCOLOR_MONITORS (monitor count, default 1), SETCOLOR_DEVICE (device type, default empty) and
   SETCOLOR_WHITEPOINT_VALID (white point answers, 0 or 1, default 1). */
#include <string.h>
#include "record.h"

#define LOG(...) stub_record("SETCOLOR_CALLS", __VA_ARGS__)

static int env_int(const char *name, int def)
{
    const char *value = getenv(name);
    return value && *value ? atoi(value) : def;
}

int GetPhyMonitorCount(void)
{
    int count = env_int("SETCOLOR_MONITORS", 1);
    LOG("GetPhyMonitorCount() = %d", count);
    return count;
}

void GetDeviceType(char *deviceType)
{
    const char *type = getenv("SETCOLOR_DEVICE");
    strncpy(deviceType, type ? type : "", 1023);
    deviceType[1023] = 0;
    LOG("GetDeviceType() = %s", deviceType);
}

int InitWhitePointInfo(void)
{
    int valid = env_int("SETCOLOR_WHITEPOINT_VALID", 1);
    LOG("InitWhitePointInfo() = %d", valid);
    return valid;
}

int IsWhitePointAdjustValid(void)
{
    int valid = env_int("SETCOLOR_WHITEPOINT_VALID", 1);
    LOG("IsWhitePointAdjustValid() = %d", valid);
    return valid;
}

int SetWhitePointForAmd(void) { LOG("SetWhitePointForAmd() = 1"); return 1; }
int ResetWhitePointForAmd(void) { LOG("ResetWhitePointForAmd() = 1"); return 1; }

int SetTemperature(unsigned colorTemp, unsigned colorBlue)
{
    LOG("SetTemperature(%u, %u) = 0", colorTemp, colorBlue);
    return 0;
}

int SetColorAdjust(unsigned colorTemp, unsigned colorBlue)
{
    LOG("SetColorAdjust(%u, %u) = 0", colorTemp, colorBlue);
    return 0;
}

int SetTemperatureForNvidia(float r, float g, float b, unsigned eyeProtectValue, double blueProtect)
{
    LOG("SetTemperatureForNvidia(%g, %g, %g, %u, %g) = 0", r, g, b, eyeProtectValue, blueProtect);
    return 0;
}

int SetTemperatureForAMD(float r, float g, float b, unsigned colorBlue, double protectValue)
{
    LOG("SetTemperatureForAMD(%g, %g, %g, %u, %g) = 0", r, g, b, colorBlue, protectValue);
    return 0;
}

void EnterColorObject(void) { LOG("EnterColorObject()"); }
void ExitColorObject(void) { LOG("ExitColorObject()"); }
void StopLogger(void) { LOG("StopLogger()"); }
void InitAdlGamut(void) { LOG("InitAdlGamut()"); }
void UninitAdlGamut(void) { LOG("UninitAdlGamut()"); }
