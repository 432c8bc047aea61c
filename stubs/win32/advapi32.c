/* Stand-in for the Windows advapi32.dll registry calls under Mono (stubs/win32): they read
   Mono's own file-backed registry, which Microsoft.Win32.Registry uses in the same program.
   There a key is a folder (lower-case names, HKEY_CURRENT_USER under ~/.mono/registry/CurrentUser,
   HKEY_LOCAL_MACHINE under /etc/mono/registry/LocalMachine) and its values are in values.xml.
   Built as libadvapi32.so. */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_MORE_DATA 234
#define REG_SZ 1

typedef struct {
    char path[4096];
} RegKey;

static void append_utf16(char *out, size_t size, const uint16_t *text, int lower)
{
    size_t n = strlen(out);
    for (; text && *text && n < size - 4; text++) {
        uint16_t c = *text;
        if (c == '\\')
            out[n++] = '/';
        else if (c < 0x80)
            out[n++] = (char)(lower ? tolower(c) : c);
        else if (c < 0x800) {
            out[n++] = (char)(0xC0 | (c >> 6));
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[n++] = (char)(0xE0 | (c >> 12));
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[n] = 0;
}

int32_t RegOpenKeyEx(uintptr_t root, const uint16_t *subKey, int32_t options, int32_t access, uintptr_t *result)
{
    RegKey key;
    struct stat st;
    const char *base = getenv("MONO_REGISTRY_PATH");
    (void)options;
    (void)access;
    *result = 0;
    if (root == 0x80000001u)
        snprintf(key.path, sizeof(key.path), "%s/.mono/registry/CurrentUser/", getenv("HOME") ? getenv("HOME") : "");
    else if (root == 0x80000002u)
        snprintf(key.path, sizeof(key.path), "%s/LocalMachine/", base ? base : "/etc/mono/registry");
    else
        return ERROR_FILE_NOT_FOUND;
    append_utf16(key.path, sizeof(key.path), subKey, 1);
    if (stat(key.path, &st) != 0 || !S_ISDIR(st.st_mode))
        return ERROR_FILE_NOT_FOUND;
    *result = (uintptr_t)malloc(sizeof(RegKey));
    memcpy((void *)*result, &key, sizeof(RegKey));
    return ERROR_SUCCESS;
}

int32_t RegCloseKey(uintptr_t key)
{
    free((void *)key);
    return ERROR_SUCCESS;
}

/* Copies the XML text of a string value, with its entities undone, as UTF-16. */
int32_t RegQueryValueExW(uintptr_t handle, const uint16_t *valueName, int32_t reserved, uint32_t *type, uint16_t *data, uint32_t *size)
{
    RegKey *key = (RegKey *)handle;
    char file[4200], name[1024] = "", pattern[1100], *xml, *start, *end;
    long length;
    uint32_t n = 0;
    FILE *f;
    (void)reserved;
    snprintf(file, sizeof(file), "%s/values.xml", key->path);
    if (!(f = fopen(file, "rb")))
        return ERROR_FILE_NOT_FOUND;
    fseek(f, 0, SEEK_END);
    length = ftell(f);
    fseek(f, 0, SEEK_SET);
    xml = calloc(1, length + 1);
    length = (long)fread(xml, 1, length, f);
    fclose(f);
    append_utf16(name, sizeof(name), valueName, 0);
    snprintf(pattern, sizeof(pattern), "<value name=\"%s\"", name);
    start = strstr(xml, pattern);
    if (!start || !(start = strchr(start, '>')) || !(end = strstr(++start, "</value>"))) {
        free(xml);
        return ERROR_FILE_NOT_FOUND;
    }
    *type = REG_SZ;
    while (start < end) {
        unsigned char c = (unsigned char)*start++;
        uint32_t u = c;
        if (c == '&') {
            if (!strncmp(start, "lt;", 3)) { u = '<'; start += 3; }
            else if (!strncmp(start, "gt;", 3)) { u = '>'; start += 3; }
            else if (!strncmp(start, "amp;", 4)) { u = '&'; start += 4; }
            else if (!strncmp(start, "quot;", 5)) { u = '"'; start += 5; }
            else if (!strncmp(start, "apos;", 5)) { u = '\''; start += 5; }
        } else if (c >= 0xE0 && start + 1 < end) {
            u = ((c & 0x0F) << 12) | ((start[0] & 0x3F) << 6) | (start[1] & 0x3F);
            start += 2;
        } else if (c >= 0xC0 && start < end) {
            u = ((c & 0x1F) << 6) | (start[0] & 0x3F);
            start += 1;
        }
        if ((n + 2) * 2 > *size) {
            free(xml);
            *size = (n + 2) * 2;
            return ERROR_MORE_DATA;
        }
        data[n++] = (uint16_t)u;
    }
    data[n] = 0;
    *size = (n + 1) * 2;
    free(xml);
    return ERROR_SUCCESS;
}
