/*
 * Chooses between wide and ANSI variants, and between pointer-sized and 32-bit variants, of the
 * window-procedure calls declared in UnsafeNativeMethods. IntPtr.Size == 8 selects the ...Ptr
 * functions for a 64-bit process, and IsWindowUnicode on the window handle selects the W or A
 * form.
 */
using System;

namespace Devart.Common
{
    public static class UnsafeNativeHelper
    {
        /// <summary>
        /// The overloads without checkEncoding pass false, so they always call the W variants.
        /// </summary>
        public static IntPtr SetWindowLong(IntPtr handle, int nIndex, IntPtr dwNewLong)
        {
            return SetWindowLong(handle, nIndex, dwNewLong, false);
        }

        public static IntPtr SetWindowLong(IntPtr handle, int nIndex, UnsafeNativeMethods.WndProc wndProc)
        {
            return SetWindowLong(handle, nIndex, wndProc, false);
        }

        public static IntPtr SetWindowLong(IntPtr handle, int nIndex, IntPtr dwNewLong, bool checkEncoding)
        {
            // When checkEncoding is false the Unicode check is skipped and the W form is used. In
            // a 32-bit process the value is cast to int, which fits because IntPtr is 4 bytes
            // there.
            if (!checkEncoding || UnsafeNativeMethods.IsWindowUnicode(handle))
            {
                if (IntPtr.Size == 8)
                    return UnsafeNativeMethods.SetWindowLongPtrW(handle, nIndex, dwNewLong);
                else
                    return new IntPtr(UnsafeNativeMethods.SetWindowLongW(handle, nIndex, (int)dwNewLong));
            }
            else
            {
                if (IntPtr.Size == 8)
                    return UnsafeNativeMethods.SetWindowLongPtrA(handle, nIndex, dwNewLong);
                else
                    return new IntPtr(UnsafeNativeMethods.SetWindowLongA(handle, nIndex, (int)dwNewLong));
            }
        }

        public static IntPtr SetWindowLong(IntPtr handle, int nIndex, UnsafeNativeMethods.WndProc wndProc, bool checkEncoding)
        {
            if (!checkEncoding || UnsafeNativeMethods.IsWindowUnicode(handle))
            {
                if (IntPtr.Size == 8)
                    return UnsafeNativeMethods.SetWindowLongPtrW(handle, nIndex, wndProc);
                else
                    return UnsafeNativeMethods.SetWindowLongW(handle, nIndex, wndProc);
            }
            else
            {
                if (IntPtr.Size == 8)
                    return UnsafeNativeMethods.SetWindowLongPtrA(handle, nIndex, wndProc);
                else
                    return UnsafeNativeMethods.SetWindowLongA(handle, nIndex, wndProc);
            }
        }

        public static int CallWindowProc(IntPtr lpPrevWndProc, IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            // Unlike SetWindowLong, CallWindowProc and DefWindowProc always consult
            // IsWindowUnicode and offer no way to skip the check.
            if (UnsafeNativeMethods.IsWindowUnicode(hWnd))
                return UnsafeNativeMethods.CallWindowProcW(lpPrevWndProc, hWnd, msg, wParam, lParam);
            return UnsafeNativeMethods.CallWindowProcA(lpPrevWndProc, hWnd, msg, wParam, lParam);
        }

        public static int DefWindowProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            if (UnsafeNativeMethods.IsWindowUnicode(hWnd))
                return UnsafeNativeMethods.DefWindowProcW(hWnd, msg, wParam, lParam);
            return UnsafeNativeMethods.DefWindowProcA(hWnd, msg, wParam, lParam);
        }
    }
}
