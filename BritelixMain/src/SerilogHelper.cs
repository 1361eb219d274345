/*
 * Configures the global Serilog logger so that every event goes to a daily log file under the
 * application data folder. Events tagged with the RPA module's name also go to that module's own
 * file. InitLog must run after GlobalApp.BaseDirectory is set. AddModuleLog adds the filtered
 * sub-logger, and AppLog.logger stamps each event with the Module property so that it passes the
 * filter.
 */
using Britelix.Applications.Rpa;
using Britelix.Core;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using System;
using System.IO;
using System.Linq;
using System.Windows;

namespace Britelix.Main
{
    public static class SerilogHelper
    {
        /// <summary>
        /// Module renders empty for events that carry no such property.
        /// </summary>
        public static string Logformat = $"{{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz}} [{{Level:u3}} {{SourceContext:l}}] {{Module:l}} {{Message:lj}}{{NewLine}}{{Exception}}";
        public static void InitLog()
        {
            string path = Path.Combine(GlobalApp.BaseDirectory, "logs", "log.txt");
            // Files roll daily, with the date added to the file name. Each file is capped at 1 GiB
            // (1024*1024*1024 bytes), and only the newest seven are kept.
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Verbose()
                .WriteTo.File(path, LogEventLevel.Verbose, outputTemplate: Logformat, rollingInterval: RollingInterval.Day, fileSizeLimitBytes: 1024 * 1024 * 1024, retainedFileCountLimit: 7)
                .AddModuleLog(RpaAppCost.ModuleName, RpaAppCost.LogFile)
                .CreateLogger();
            AppLog.logger = Log.Logger.ForContext("Module", RpaAppCost.ModuleName); //自动注入Module属性;
        }
        public static LoggerConfiguration AddModuleLog(this LoggerConfiguration loggerConfiguration, string moduleName, string logFile)
        {
            loggerConfiguration.WriteTo.Logger(lc =>
            {
                lc.Filter.ByIncludingOnly(evt =>
                {
                    if (evt.Properties.ContainsKey("Module") && evt.Properties.TryGetValue("Module", out var moduleValue))
                    {
                        // A string property value renders with quotes, so Contains is used instead
                        // of equality. Any module name that contains moduleName also matches.
                        return moduleValue.ToString().Contains(moduleName);
                    }
                    return false;
                });
                lc.WriteTo.File(logFile, LogEventLevel.Verbose, outputTemplate: Logformat, rollingInterval: RollingInterval.Day, fileSizeLimitBytes: 1024 * 1024 * 1024, retainedFileCountLimit: 7);
            });
            return loggerConfiguration;
        }
    }
}
