/* Stand-in for DorviTec.dll, the crash-dump handler: RegisterCrashHandler only records the call
   in the file named by DORVITEC_CALLS, else stderr. */
#include "record.h"

void RegisterCrashHandler(int showDumpWnd, int restart, int langType)
{
    stub_record("DORVITEC_CALLS", "RegisterCrashHandler(%d, %d, %d)", showDumpWnd, restart, langType);
}
