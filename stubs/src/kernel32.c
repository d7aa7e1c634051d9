/* Stand-in for Windows' kernel32.dll INI file calls, GetPrivateProfileString and
   WritePrivateProfileString: a small INI reader and writer following Windows' rules as the callers
   use them (names match ignoring case; missing file, section or key gives the default; the value
   is cut to fit the buffer; a write adds the section or key, or replaces the value). */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef struct { char **lines; int count; } IniFile;

static void ini_load(const char *path, IniFile *ini)
{
    ini->lines = NULL;
    ini->count = 0;
    FILE *f = fopen(path, "rb");
    if (!f)
        return;
    char buf[4096];
    while (fgets(buf, sizeof buf, f)) {
        buf[strcspn(buf, "\r\n")] = 0;
        ini->lines = realloc(ini->lines, sizeof(char *) * (ini->count + 1));
        ini->lines[ini->count++] = strdup(buf);
    }
    fclose(f);
}

static void ini_free(IniFile *ini)
{
    for (int i = 0; i < ini->count; i++)
        free(ini->lines[i]);
    free(ini->lines);
}

/* Copies s without surrounding blanks into out (of size n). */
static void trim_copy(const char *s, size_t len, char *out, size_t n)
{
    while (len && isspace((unsigned char)*s))
        s++, len--;
    while (len && isspace((unsigned char)s[len - 1]))
        len--;
    if (len >= n)
        len = n - 1;
    memcpy(out, s, len);
    out[len] = 0;
}

/* The section a line opens, or 0 when it opens none. */
static int section_of(const char *line, char *name, size_t n)
{
    const char *start = line + strspn(line, " \t"), *end;
    if (*start != '[' || !(end = strchr(start, ']')))
        return 0;
    trim_copy(start + 1, end - start - 1, name, n);
    return 1;
}

/* The key a line sets, or 0 when it sets none. */
static int key_of(const char *line, char *name, size_t n)
{
    const char *eq = strchr(line, '=');
    if (!eq || *line == ';')
        return 0;
    trim_copy(line, eq - line, name, n);
    return 1;
}

/* Finds the line of key in section: *sectionLine is the section's header (-1 when missing),
   *lastLine its last non-blank line; returns the key's line or -1. */
static int ini_find(IniFile *ini, const char *section, const char *key, int *sectionLine, int *lastLine)
{
    char name[1024];
    int inSection = 0;
    *sectionLine = *lastLine = -1;
    for (int i = 0; i < ini->count; i++) {
        if (section_of(ini->lines[i], name, sizeof name)) {
            if (inSection)
                return -1;
            inSection = strcasecmp(name, section) == 0;
            if (inSection)
                *sectionLine = *lastLine = i;
            continue;
        }
        if (!inSection)
            continue;
        if (ini->lines[i][strspn(ini->lines[i], " \t")])
            *lastLine = i;
        if (key_of(ini->lines[i], name, sizeof name) && strcasecmp(name, key) == 0)
            return i;
    }
    return -1;
}

long GetPrivateProfileString(const char *section, const char *key, const char *def,
                             char *retVal, int size, const char *filePath)
{
    if (!retVal || size <= 0)
        return 0;
    IniFile ini;
    int sectionLine, lastLine, line;
    char value[4096];
    ini_load(filePath, &ini);
    line = ini_find(&ini, section, key, &sectionLine, &lastLine);
    if (line >= 0) {
        const char *eq = strchr(ini.lines[line], '=') + 1;
        trim_copy(eq, strlen(eq), value, sizeof value);
    } else {
        trim_copy(def ? def : "", def ? strlen(def) : 0, value, sizeof value);
    }
    ini_free(&ini);
    size_t len = strlen(value);
    if (len > (size_t)size - 1)
        len = size - 1;
    memcpy(retVal, value, len);
    retVal[len] = 0;
    return (long)len;
}

long WritePrivateProfileString(const char *section, const char *key, const char *value,
                               const char *filePath)
{
    IniFile ini;
    int sectionLine, lastLine, line;
    ini_load(filePath, &ini);
    line = ini_find(&ini, section, key, &sectionLine, &lastLine);
    FILE *f = fopen(filePath, "wb");
    if (!f) {
        ini_free(&ini);
        return 0;
    }
    for (int i = 0; i < ini.count; i++) {
        if (i == line)
            fprintf(f, "%s=%s\r\n", key, value);
        else
            fprintf(f, "%s\r\n", ini.lines[i]);
        if (line < 0 && i == lastLine)
            fprintf(f, "%s=%s\r\n", key, value);
    }
    if (sectionLine < 0)
        fprintf(f, "[%s]\r\n%s=%s\r\n", section, key, value);
    fclose(f);
    ini_free(&ini);
    return 1;
}
