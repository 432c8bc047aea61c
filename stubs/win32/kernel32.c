/* Stand-in for the Windows kernel32.dll under Mono (stubs/win32): only the functions the
   program calls, each doing the plain real thing on Linux. Built as libkernel32.so. */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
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
