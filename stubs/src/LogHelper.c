/* Stand-in for LogHelper.dll, the native logger of LCDUtil.Logger and DFSSearchUI.Utils.Logger:
   LogMessage appends "level message" in UTF-8 to the file named by LOGHELPER_FILE, else stderr. */
#include <stdint.h>
#include <string.h>
#include "record.h"

void LogMessage(int level, const uint16_t *msg)
{
    size_t n = 0;
    while (msg && msg[n])
        n++;
    char *text = malloc(n * 3 + 1), *p = text;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = msg[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && msg[i + 1] >= 0xDC00 && msg[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (msg[++i] - 0xDC00);
        if (c < 0x80) {
            *p++ = (char)c;
        } else if (c < 0x800) {
            *p++ = (char)(0xC0 | c >> 6);
            *p++ = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            *p++ = (char)(0xE0 | c >> 12);
            *p++ = (char)(0x80 | (c >> 6 & 0x3F));
            *p++ = (char)(0x80 | (c & 0x3F));
        } else {
            *p++ = (char)(0xF0 | c >> 18);
            *p++ = (char)(0x80 | (c >> 12 & 0x3F));
            *p++ = (char)(0x80 | (c >> 6 & 0x3F));
            *p++ = (char)(0x80 | (c & 0x3F));
        }
    }
    *p = 0;
    stub_record("LOGHELPER_FILE", "%d %s", level, text);
    free(text);
}
