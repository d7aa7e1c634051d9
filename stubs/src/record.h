/* Stand-in helper shared by the native stand-ins in stubs/: appends one line to the file an
   environment variable names, else to stderr. Not a product library. */
#ifndef STUB_RECORD_H
#define STUB_RECORD_H
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>

static void stub_record(const char *env, const char *fmt, ...)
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
#endif
