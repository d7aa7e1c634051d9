/* Stand-in for LogHelper.dll, the native logger of LCDUtil.Logger and DFSSearchUI.Utils.Logger:
   LogMessage appends "level message" in UTF-8 to the file named by LOGHELPER_FILE, else stderr. */
#include "record.h"

void LogMessage(int level, const uint16_t *msg)
{
    char *text = utf16_to_utf8(msg);
    stub_record("LOGHELPER_FILE", "%d %s", level, text);
    free(text);
}
