/* Stand-in for Windows' user32.dll display configuration: SetDisplayConfig records its five
   arguments in the file named by USER32_CALLS (else stderr) and reports success (0). */
#include <stdint.h>
#include "record.h"

int32_t SetDisplayConfig(uint32_t numPathArrayElements, void *pathArray,
                         uint32_t numModeArrayElements, void *modeArray, uint32_t flags)
{
    stub_record("USER32_CALLS", "SetDisplayConfig(%u, %p, %u, %p, 0x%x) = 0", numPathArrayElements,
                pathArray, numModeArrayElements, modeArray, flags);
    return 0;
}
