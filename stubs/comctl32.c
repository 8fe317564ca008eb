/*
 * Stand-in for DllGetVersion of Windows' comctl32.dll, for running the library under Mono where
 * comctl32 is absent. Mapped by Evberen.XO.Utility.dll.config. It names version 6.16.0 of the
 * common controls and fills DLLVERSIONINFO or DLLVERSIONINFO2 by their cbSize.
 */
#include <stdint.h>

#define STANDIN_MAJOR 6
#define STANDIN_MINOR 16
#define STANDIN_BUILD 0
#define DLLVER_PLATFORM_NT 2
#define E_INVALIDARG 0x80070057u

typedef struct {
    uint32_t cbSize;
    uint32_t dwMajorVersion;
    uint32_t dwMinorVersion;
    uint32_t dwBuildNumber;
    uint32_t dwPlatformID;
} DLLVERSIONINFO;

typedef struct {
    DLLVERSIONINFO info1;
    uint32_t dwFlags;
    uint64_t ullVersion;
} DLLVERSIONINFO2;

uint32_t DllGetVersion(DLLVERSIONINFO2 *info)
{
    if (!info || (info->info1.cbSize != sizeof(DLLVERSIONINFO) && info->info1.cbSize != sizeof(DLLVERSIONINFO2)))
        return E_INVALIDARG;
    info->info1.dwMajorVersion = STANDIN_MAJOR;
    info->info1.dwMinorVersion = STANDIN_MINOR;
    info->info1.dwBuildNumber = STANDIN_BUILD;
    info->info1.dwPlatformID = DLLVER_PLATFORM_NT;
    if (info->info1.cbSize == sizeof(DLLVERSIONINFO2)) {
        info->dwFlags = 0;
        info->ullVersion = ((uint64_t)STANDIN_MAJOR << 48) | ((uint64_t)STANDIN_MINOR << 32) | ((uint64_t)STANDIN_BUILD << 16);
    }
    return 0;
}
