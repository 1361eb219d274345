using System;

namespace Britelix.Core
{
    /// <summary>
    /// 全局窗体事件
    /// </summary>
    public static class GlobalAppEvent
    {
        public static event Action<bool> MainWindowsTopmost;

        /// <summary>
        /// Set by MainWindow, run by the tray.
        /// </summary>
        public static Action ShowNormal { get; set; }

        /// <summary>
        /// Set by the quick-reply web view: runs the script in it.
        /// </summary>
        public static Action<string> RightBoxExecuteScript { get; set; }
    }
}
