using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Devart.Common
{
    /// <summary>
    /// Watches the main window of this process: reports its destruction and tells whether a
    /// process still has a main window. The last listener created answers the static members.
    /// </summary>
    public abstract class AppCloseListenerBase
    {
        private static AppCloseListenerBase current;
        private static bool mainWindowDestroyed;
        private Control mainWindow;

        public event EventHandler MainWindowDestroy;

        protected AppCloseListenerBase()
        {
            current = this;
        }

        public static IntPtr MainWindowHandle
        {
            get { return current != null ? current.GetMainWindowHandle(Process.GetCurrentProcess()) : IntPtr.Zero; }
        }

        public static bool HasMainWindow
        {
            get { return !mainWindowDestroyed && MainWindowHandle != IntPtr.Zero; }
        }

        public static bool IsMainWindowDestroyed
        {
            get { return mainWindowDestroyed; }
        }

        /// <summary>
        /// Hooks the main window now, or on the first idle moment after it appears.
        /// </summary>
        public void InitializeListener()
        {
            if (mainWindow == null && !HookMainWindow())
                Application.Idle += Application_Idle;
        }

        public bool IsMainWindowAlive(Process process)
        {
            return GetMainWindowHandle(process) != IntPtr.Zero;
        }

        /// <summary>
        /// The process's main window. Where the runtime gives none (Mono), this process's first open
        /// form that has a window, or another process's first visible top-level window.
        /// </summary>
        protected virtual IntPtr GetMainWindowHandle(Process process)
        {
            IntPtr handle = process.MainWindowHandle;
            if (handle == IntPtr.Zero && process.Id == Process.GetCurrentProcess().Id)
            {
                foreach (Form form in Application.OpenForms)
                    if (form.IsHandleCreated && !form.IsDisposed)
                        return form.Handle;
            }
            else if (handle == IntPtr.Zero)
            {
                UnsafeNativeMethods.EnumWindows(delegate(IntPtr window, IntPtr parameter)
                {
                    uint processId;
                    UnsafeNativeMethods.GetWindowThreadProcessId(window, out processId);
                    if (processId != process.Id || !UnsafeNativeMethods.IsWindowVisible(window))
                        return true;
                    handle = window;
                    return false;
                }, IntPtr.Zero);
            }
            return handle;
        }

        private bool HookMainWindow()
        {
            mainWindow = Control.FromHandle(GetMainWindowHandle(Process.GetCurrentProcess()));
            if (mainWindow != null)
                mainWindow.HandleDestroyed += mainWindow_HandleDestroyed;
            return mainWindow != null;
        }

        private void Application_Idle(object sender, EventArgs e)
        {
            if (HookMainWindow())
                Application.Idle -= Application_Idle;
        }

        private void mainWindow_HandleDestroyed(object sender, EventArgs e)
        {
            if (mainWindow.RecreatingHandle)
                return;
            mainWindowDestroyed = true;
            mainWindow.HandleDestroyed -= mainWindow_HandleDestroyed;
            EventHandler handler = MainWindowDestroy;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
