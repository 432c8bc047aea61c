/* Stand-in for the Windows user32.dll under Mono (stubs/win32): only the functions the
   program calls. There is no Windows desktop here: the window enumeration at the end reads the
   X server's top-level windows; the rest answer as Windows does for a caller that owns no
   window and holds no key: no handle it is given names a window. Built as libuser32.so. */
#include <stdint.h>

typedef int (*enum_windows_proc)(void *window, void *param);

int AllowSetForegroundWindow(uint32_t processId)
{
    (void)processId;
    return 1;
}

short GetAsyncKeyState(int key)
{
    (void)key;
    return 0;
}

/* Each call below is given a handle that names no window: it fails and leaves the window
   information, text or class name empty. */
int GetWindowInfo(void *window, void *info)
{
    (void)window;
    (void)info;
    return 0;
}

int ShowWindow(void *window, int command)
{
    (void)window;
    (void)command;
    return 0;
}

int SetForegroundWindow(void *window)
{
    (void)window;
    return 0;
}

int SetWindowPos(void *window, void *insertAfter, int x, int y, int cx, int cy, uint32_t flags)
{
    (void)window;
    (void)insertAfter;
    (void)x;
    (void)y;
    (void)cx;
    (void)cy;
    (void)flags;
    return 0;
}

/* A thread with no windows: the callback is never called and the result is FALSE. */
int EnumThreadWindows(uint32_t threadId, enum_windows_proc callback, void *param)
{
    (void)threadId;
    (void)callback;
    (void)param;
    return 0;
}

int GetWindowTextW(void *window, uint16_t *text, int maxCount)
{
    (void)window;
    if (text && maxCount > 0)
        text[0] = 0;
    return 0;
}

int GetClassNameW(void *window, uint16_t *className, int maxCount)
{
    (void)window;
    if (className && maxCount > 0)
        className[0] = 0;
    return 0;
}

/* No window of this desktop is in the foreground, and a message has no window to go to. */
void *GetForegroundWindow(void)
{
    return 0;
}

int PostMessage(void *window, int message, int wParam, int lParam)
{
    (void)window;
    (void)message;
    (void)wParam;
    (void)lParam;
    return 0;
}

/* A message sent to a handle that names no window is not delivered: 0, as Windows answers. */
intptr_t SendMessage(void *window, int message, int wParam, int lParam)
{
    (void)window;
    (void)message;
    (void)wParam;
    (void)lParam;
    return 0;
}

/* The windows of other programs: X11 top-level windows, found through the display that
   DISPLAY names, their process through the X-Resource extension. Both libraries are loaded
   when first needed; without them or a display there are no windows. */
#include <dlfcn.h>
#include <pthread.h>
#include <stdlib.h>

typedef struct {
    int x, y, width, height, border_width, depth;
    void *visual;
    unsigned long root;
    int class_, bit_gravity, win_gravity, backing_store;
    unsigned long backing_planes, backing_pixel;
    int save_under;
    unsigned long colormap;
    int map_installed, map_state;
    long all_event_masks, your_event_mask, do_not_propagate_mask;
    int override_redirect;
    void *screen;
} XWindowAttributes;

typedef struct { unsigned long client; unsigned int mask; } XResClientIdSpec;
typedef struct { XResClientIdSpec spec; long length; void *value; } XResClientIdValue;

#define IS_VIEWABLE 2
#define XRES_CLIENT_ID_PID_MASK 2

static struct {
    void *display;
    unsigned long (*DefaultRootWindow)(void *);
    int (*XQueryTree)(void *, unsigned long, unsigned long *, unsigned long *, unsigned long **, unsigned int *);
    int (*XGetWindowAttributes)(void *, unsigned long, XWindowAttributes *);
    int (*XFree)(void *);
    int (*XResQueryClientIds)(void *, long, XResClientIdSpec *, long *, XResClientIdValue **);
    int (*XResGetClientPid)(XResClientIdValue *);
    void (*XResClientIdsDestroy)(long, XResClientIdValue *);
} x;
static pthread_mutex_t x_lock = PTHREAD_MUTEX_INITIALIZER;

/* A window that is gone by the time it is asked about is no error of the caller's. */
static int ignore_error(void *display, void *event)
{
    (void)display;
    (void)event;
    return 0;
}

static void *open_display(void)
{
    static int tried;
    void *xlib, *xres;
    void *(*XOpenDisplay)(const char *);
    if (tried)
        return x.display;
    tried = 1;
    if (!(xlib = dlopen("libX11.so.6", RTLD_NOW | RTLD_GLOBAL)) || !(xres = dlopen("libXRes.so.1", RTLD_NOW)))
        return NULL;
    XOpenDisplay = (void *(*)(const char *))dlsym(xlib, "XOpenDisplay");
    x.DefaultRootWindow = (unsigned long (*)(void *))dlsym(xlib, "XDefaultRootWindow");
    x.XQueryTree = (int (*)(void *, unsigned long, unsigned long *, unsigned long *, unsigned long **, unsigned int *))dlsym(xlib, "XQueryTree");
    x.XGetWindowAttributes = (int (*)(void *, unsigned long, XWindowAttributes *))dlsym(xlib, "XGetWindowAttributes");
    x.XFree = (int (*)(void *))dlsym(xlib, "XFree");
    x.XResQueryClientIds = (int (*)(void *, long, XResClientIdSpec *, long *, XResClientIdValue **))dlsym(xres, "XResQueryClientIds");
    x.XResGetClientPid = (int (*)(XResClientIdValue *))dlsym(xres, "XResGetClientPid");
    x.XResClientIdsDestroy = (void (*)(long, XResClientIdValue *))dlsym(xres, "XResClientIdsDestroy");
    ((void *(*)(void *))dlsym(xlib, "XSetErrorHandler"))((void *)ignore_error);
    if (XOpenDisplay && x.DefaultRootWindow && x.XQueryTree && x.XGetWindowAttributes && x.XFree &&
        x.XResQueryClientIds && x.XResGetClientPid && x.XResClientIdsDestroy)
        x.display = XOpenDisplay(NULL);
    return x.display;
}

int EnumWindows(enum_windows_proc callback, void *param)
{
    unsigned long root, parent, *children = NULL;
    unsigned int count = 0, i;
    pthread_mutex_lock(&x_lock);
    if (open_display())
        x.XQueryTree(x.display, x.DefaultRootWindow(x.display), &root, &parent, &children, &count);
    pthread_mutex_unlock(&x_lock);
    for (i = 0; i < count; i++)
        if (!callback((void *)children[i], param))
            break;
    if (children)
        x.XFree(children);
    return 1;
}

uint32_t GetWindowThreadProcessId(void *window, uint32_t *processId)
{
    XResClientIdSpec spec;
    XResClientIdValue *ids = NULL;
    long count = 0, i;
    uint32_t pid = 0;
    spec.client = (unsigned long)window;
    spec.mask = XRES_CLIENT_ID_PID_MASK;
    pthread_mutex_lock(&x_lock);
    if (open_display() && x.XResQueryClientIds(x.display, 1, &spec, &count, &ids) == 0) {
        for (i = 0; i < count && !pid; i++)
            if (x.XResGetClientPid(&ids[i]) > 0)
                pid = (uint32_t)x.XResGetClientPid(&ids[i]);
        x.XResClientIdsDestroy(count, ids);
    }
    pthread_mutex_unlock(&x_lock);
    if (processId)
        *processId = pid;
    return pid;
}

int IsWindowVisible(void *window)
{
    XWindowAttributes attributes;
    int visible = 0;
    pthread_mutex_lock(&x_lock);
    if (open_display() && x.XGetWindowAttributes(x.display, (unsigned long)window, &attributes))
        visible = attributes.map_state == IS_VIEWABLE;
    pthread_mutex_unlock(&x_lock);
    return visible;
}
