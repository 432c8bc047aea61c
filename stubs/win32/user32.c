/* Stand-in for the Windows user32.dll under Mono (stubs/win32): only the functions the
   program calls. There is no Windows desktop here, so each answers as Windows does for a
   caller that owns no window and holds no key. Built as libuser32.so. */
#include <stdint.h>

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
