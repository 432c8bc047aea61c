/*
 * Polls the Escape key: true while the high bit of its async key state is set.
 */
namespace Devart.Common
{
    public static class EscapeHelper
    {
        private const int VK_ESCAPE = 0x1B;

        public static bool IsEscapePressed()
        {
            return (UnsafeNativeMethods.GetAsyncKeyState(VK_ESCAPE) & 0x8000) != 0;
        }
    }
}
