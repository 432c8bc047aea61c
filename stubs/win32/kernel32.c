/* Stand-in for the Windows kernel32.dll under Mono (stubs/win32): only the functions the
   program calls, each doing the plain real thing on Linux. Built as libkernel32.so. */
#include <ctype.h>
#include <dirent.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

/* Mono's named pipes are Unix sockets named CoreFxPipe_<pipe name> in the temp folder. */
static void pipe_socket_path(const uint16_t *name, char *path, size_t size)
{
    const uint16_t *start = name;
    char pipe[512];
    size_t n = 0;
    const char *tmp = getenv("TMPDIR");
    for (const uint16_t *p = name; *p; p++)
        if (*p == '\\' || *p == '/')
            start = p + 1;
    while (start[n] && n < sizeof(pipe) - 1) {
        pipe[n] = (char)start[n];
        n++;
    }
    pipe[n] = 0;
    if (!tmp || !*tmp)
        tmp = "/tmp";
    snprintf(path, size, "%s/CoreFxPipe_%s", tmp, pipe);
}

/* True when the pipe has a listening end; otherwise ERROR_FILE_NOT_FOUND (2) as last error. */
int WaitNamedPipe(const uint16_t *name, int timeout)
{
    char path[1024];
    struct stat st;
    (void)timeout;
    pipe_socket_path(name, path, sizeof(path));
    if (stat(path, &st) == 0 && S_ISSOCK(st.st_mode))
        return 1;
    errno = 2;
    return 0;
}

/* CreateToolhelp32Snapshot: a list of the processes in /proc, read once, walked by
   Process32First/Next and freed by CloseHandle. */
#define SNAPSHOT_MAGIC 0x534E4150u

typedef struct {
    uint32_t dwSize;
    uint32_t cntUsage;
    uint32_t th32ProcessID;
    uintptr_t th32DefaultHeapID;
    uint32_t th32ModuleID;
    uint32_t cntThreads;
    uint32_t th32ParentProcessID;
    int32_t pcPriClassBase;
    uint32_t dwFlags;
    char szExeFile[260];
} PROCESSENTRY32;

typedef struct {
    uint32_t magic;
    size_t count;
    size_t next;
    PROCESSENTRY32 *entries;
} Snapshot;

/* Fills one entry from /proc/<pid>/stat: "pid (name) state ppid ...". */
static int read_process(const char *pid, PROCESSENTRY32 *entry)
{
    char path[64], line[1024];
    FILE *f;
    char *open, *close;
    snprintf(path, sizeof(path), "/proc/%s/stat", pid);
    if (!(f = fopen(path, "r")))
        return 0;
    if (!fgets(line, sizeof(line), f)) {
        fclose(f);
        return 0;
    }
    fclose(f);
    open = strchr(line, '(');
    close = strrchr(line, ')');
    if (!open || !close || close < open)
        return 0;
    memset(entry, 0, sizeof(*entry));
    entry->dwSize = sizeof(*entry);
    entry->th32ProcessID = (uint32_t)strtoul(pid, NULL, 10);
    snprintf(entry->szExeFile, sizeof(entry->szExeFile), "%.*s", (int)(close - open - 1), open + 1);
    entry->th32ParentProcessID = (uint32_t)strtoul(close + 4, NULL, 10);
    entry->cntThreads = 1;
    return 1;
}

void *CreateToolhelp32Snapshot(uint32_t flags, uint32_t processId)
{
    DIR *dir = opendir("/proc");
    struct dirent *d;
    Snapshot *snapshot;
    (void)flags;
    (void)processId;
    if (!dir)
        return (void *)(intptr_t)-1;
    snapshot = calloc(1, sizeof(Snapshot));
    snapshot->magic = SNAPSHOT_MAGIC;
    while ((d = readdir(dir))) {
        PROCESSENTRY32 entry;
        if (!isdigit((unsigned char)d->d_name[0]) || !read_process(d->d_name, &entry))
            continue;
        snapshot->entries = realloc(snapshot->entries, (snapshot->count + 1) * sizeof(PROCESSENTRY32));
        snapshot->entries[snapshot->count++] = entry;
    }
    closedir(dir);
    return snapshot;
}

static int next_process(void *handle, PROCESSENTRY32 *entry)
{
    Snapshot *snapshot = handle;
    if (!snapshot || handle == (void *)(intptr_t)-1 || snapshot->magic != SNAPSHOT_MAGIC) {
        errno = 6; /* ERROR_INVALID_HANDLE */
        return 0;
    }
    if (snapshot->next >= snapshot->count) {
        errno = 18; /* ERROR_NO_MORE_FILES */
        return 0;
    }
    *entry = snapshot->entries[snapshot->next++];
    return 1;
}

int Process32First(void *handle, PROCESSENTRY32 *entry)
{
    if (handle && handle != (void *)(intptr_t)-1 && ((Snapshot *)handle)->magic == SNAPSHOT_MAGIC)
        ((Snapshot *)handle)->next = 0;
    return next_process(handle, entry);
}

int Process32Next(void *handle, PROCESSENTRY32 *entry)
{
    return next_process(handle, entry);
}

/* Only snapshots are handed out as handles here. */
int CloseHandle(void *handle)
{
    Snapshot *snapshot = handle;
    if (!snapshot || handle == (void *)(intptr_t)-1 || snapshot->magic != SNAPSHOT_MAGIC) {
        errno = 6;
        return 0;
    }
    snapshot->magic = 0;
    free(snapshot->entries);
    free(snapshot);
    return 1;
}
