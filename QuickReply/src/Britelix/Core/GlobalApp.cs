using System;
using System.Collections.Generic;

namespace Britelix.Core
{
    /// <summary>
    /// 全局应用状态
    /// </summary>
    public static class GlobalApp
    {
        /// <summary>
        /// 程序文件存储路径, ends with a separator.
        /// </summary>
        public static string BaseDirectory { get; set; }

        public static List<nint> BlacklistHandle { get; set; }

        public static bool IsRunTask { get; set; }

        public static Action OpenAdsorption { get; set; }

        public static Action CloseAdsorption { get; set; }

        public static string LoginName { get; set; }

        public static Action CheckUpdate { get; set; }

        public static event Action Shutdowning;

        public static event Action ShutdownEnd;

        public static event Action LoginOuting;

        public static event Action LoginSucecssed;

        /// <summary>
        /// Shutdown work first (the tray icon is removed), then the application ends.
        /// </summary>
        public static void Shutdown()
        {
            Shutdowning?.Invoke();
            ShutdownEnd?.Invoke();
        }

        public static void LoginSucecss()
        {
            LoginSucecssed?.Invoke();
        }

        public static void LoginOut()
        {
            LoginOuting?.Invoke();
        }
    }
}
