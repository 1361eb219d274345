/*
 * Imports user32 ShowWindow, which sets a window's show state by handle, plus a one-value hot-key
 * enum.
 */
using System;
using System.Runtime.InteropServices;

namespace Win.Desktop.Core
{
    public static class Win32API
    {
        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
    }

    public enum EHotKeySetting
    {
        EHotKeySetting_Paste
    }
}
