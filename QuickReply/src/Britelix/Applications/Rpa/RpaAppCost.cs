/*
 * Rpa module constants: its name and its log path, logs/rpa.txt under GlobalApp.BaseDirectory,
 * recomputed on each read.
 */
using Britelix.Core;
using System.IO;

namespace Britelix.Applications.Rpa
{
    public static class RpaAppCost
    {
        public const string ModuleName = "Rpa";

        /// <summary>
        /// 模块日志文件
        /// </summary>
        public static string LogFile => Path.Combine(GlobalApp.BaseDirectory, "logs", "rpa.txt");
    }
}
