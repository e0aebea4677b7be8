using System;
using System.Runtime.InteropServices;

namespace LorlaDor
{
    //helper for user32 window calls
    public class JWin32
    {
        const int SW_RESTORE = 9;

        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        //main window of a running process, IntPtr.Zero when it has none
        public static IntPtr GetMainWindow(int processId)
        {
            return System.Diagnostics.Process.GetProcessById(processId).MainWindowHandle;
        }

        public static void BringWindowToFront(IntPtr hWnd)
        {
            ShowWindow(hWnd, SW_RESTORE);
            SetForegroundWindow(hWnd);
        }
    }
}
