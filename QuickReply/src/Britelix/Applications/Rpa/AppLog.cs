using Serilog;
using System;

namespace Britelix.Applications.Rpa
{
    /// <summary>
    /// Rpa 模块日志
    /// </summary>
    public static class AppLog
    {
        /// <summary>
        /// Carries the Module property, so its lines also go to RpaAppCost.LogFile.
        /// </summary>
        public static ILogger logger;

        /// <summary>
        /// Set by LogWindow, which shows each line.
        /// </summary>
        public static Action<string> Log;

        public static int MiniLevel;

        public static void LogConsole(string message)
        {
            logger.Information(message);
            Log?.Invoke(message);
        }
    }
}
