/* Stand-in helpers shared by the native stand-ins in stubs/: stub_record appends one line to the
   file an environment variable names, else to stderr. Not a product library. */
#ifndef STUB_RECORD_H
#define STUB_RECORD_H
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

static inline void stub_record(const char *env, const char *fmt, ...)
{
    const char *path = getenv(env);
    FILE *out = (path && *path) ? fopen(path, "a") : NULL;
    va_list args;
    va_start(args, fmt);
    vfprintf(out ? out : stderr, fmt, args);
    va_end(args);
    fputc('\n', out ? out : stderr);
    if (out)
        fclose(out);
}

/* UTF-16 text, as Mono passes an LPWStr or Unicode string, to a new UTF-8 string. */
static inline char *utf16_to_utf8(const uint16_t *text)
{
    size_t n = 0;
    while (text && text[n])
        n++;
    char *utf8 = malloc(n * 3 + 1), *p = utf8;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = text[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && text[i + 1] >= 0xDC00 && text[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (text[++i] - 0xDC00);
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
    return utf8;
}
#endif
