using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Pro.Launcher.Controls
{
    /// <summary>
    /// 切换到其他产品的窗口并向它发送消息（Windows 的 user32）
    /// </summary>
    public static class ManagerLoginHelper
    {
        /// <summary>
        /// WM_COPYDATA 的数据
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        [DllImport("user32.dll")]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);

        [DllImport("user32.dll")]
        public static extern int SendMessage(int hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);

        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// 把名为 aProcessName 的进程的主窗口恢复显示；没有这个进程时为 false
        /// </summary>
        public static bool ShowApplication(string aProcessName)
        {
            bool _Found = false;
            foreach (Process _Process in Process.GetProcessesByName(aProcessName))
            {
                if (_Process.MainWindowHandle != IntPtr.Zero)
                {
                    ShowWindowAsync(_Process.MainWindowHandle, 9);
                    _Found = true;
                }
            }
            return _Found;
        }
    }
}
