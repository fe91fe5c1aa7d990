using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Aldavel.Utility
{
    /// <summary>
    /// A second start of the program: brings the window of the instance already running to the front
    /// and ends this one.
    /// </summary>
    public static class SetTopAlreadyRunningApp
    {
        private const int SW_RESTORE = 9;

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        public static void DoAction()
        {
            var current = Process.GetCurrentProcess();
            var running = Process.GetProcessesByName(current.ProcessName).FirstOrDefault(x => x.Id != current.Id && x.MainWindowHandle != IntPtr.Zero);
            if (running != null)
            {
                ShowWindow(running.MainWindowHandle, SW_RESTORE);
                SetForegroundWindow(running.MainWindowHandle);
            }
            Environment.Exit(0);
        }
    }
}
