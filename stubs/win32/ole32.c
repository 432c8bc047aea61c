/* Stand-in for the Windows ole32.dll under Mono (stubs/win32): only the drag and drop
   registration the program calls. No handle it is given names a Win32 window, so OLE drop
   targets can't be registered: the calls answer as Windows does for such a handle. Built as
   libole32.so. */
#include <stdint.h>

#define DRAGDROP_E_NOTREGISTERED ((int32_t)0x80040100)
#define DRAGDROP_E_INVALIDHWND ((int32_t)0x80040102)

int32_t RegisterDragDrop(void *window, void *dropTarget)
{
    (void)window;
    (void)dropTarget;
    return DRAGDROP_E_INVALIDHWND;
}

int32_t RevokeDragDrop(void *window)
{
    (void)window;
    return DRAGDROP_E_NOTREGISTERED;
}
