/*
 * Checks a remote feed for new versions of the running application every ten minutes and replaces
 * the updater's built-in prompt with a custom window. CheckUpdata sets the static AutoUpdater
 * options, attaches the check and exit handlers, and starts a dispatcher timer. Each tick calls
 * AutoUpdater.Start, and its result arrives in AutoUpdaterOnCheckForUpdateEvent. When the user
 * accepts and the download succeeds, that handler shuts the application down through
 * AutoUpdater_ApplicationExitEvent.
 */
using AutoUpdaterDotNET;
using Britelix.Applications.QuickReply;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Britelix.Main
{
    public class AppCheckUpdate
    {
       /// <summary>
       /// 返回当前版本号
       /// </summary>
       /// <returns></returns>
        public string GetVersion()
        {
            return Assembly.GetEntryAssembly().GetName().Version.ToString();
        }
        public void CheckUpdata()
        {
            //Preload the language file.
            Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CreateSpecificCulture("zh");
            // Later lines in this method assign LetUserSelectRemindLater, RemindLaterTimeSpan and
            // RemindLaterAt again, so the values that take effect are false, Days and 1.
            AutoUpdater.LetUserSelectRemindLater = true;
            AutoUpdater.RemindLaterTimeSpan = RemindLaterFormat.Hours;
            AutoUpdater.RemindLaterAt = 1;
            AutoUpdater.ReportErrors = true;
            AutoUpdater.ApplicationExitEvent += AutoUpdater_ApplicationExitEvent;
            // With a CheckForUpdateEvent handler attached, AutoUpdater hands the check result to
            // that handler instead of showing its own dialog.
            AutoUpdater.CheckForUpdateEvent += AutoUpdaterOnCheckForUpdateEvent;
            AutoUpdater.ShowRemindLaterButton = false;
            AutoUpdater.ShowSkipButton = false;
            //设置是否在更新提醒窗体中，显示“以后再说”按钮，如果为false则不显示，ture显示此按钮。
            AutoUpdater.LetUserSelectRemindLater = false;
            //设置提示几天后再次提示更新
            AutoUpdater.RemindLaterTimeSpan = RemindLaterFormat.Days;
            AutoUpdater.RemindLaterAt = 1;

            AutoUpdater.UpdateFormSize = new System.Drawing.Size(900, 700);//设置更新框体大小

            //文件服务器升级检查，每10分钟检查一次
            var ts = new DispatcherTimer
            {
                Interval = TimeSpan.FromMinutes(10)
            };
            // The first check runs only after the first ten-minute interval has passed. The
            // handler runs on the dispatcher of the thread that called CheckUpdata.
            ts.Tick += (s, e) =>
            {
                AutoUpdater.Start(
                    AppConfig.ServiceUrl.CheckUpdateUrl
                );
            };
            ts.Start();
        }

        private void AutoUpdater_ApplicationExitEvent()
        {
            // Blocks the calling thread for two seconds, then asks WPF to shut down.
            Thread.Sleep(2000);
            Application.Current.Shutdown();
        }

        private void AutoUpdaterOnCheckForUpdateEvent(UpdateInfoEventArgs args)
        {
            // A WebException produces no message, so network failures go unreported. Any other
            // error is shown to the user.
            if (args.Error == null)
            {
                if (args.IsUpdateAvailable)
                {
                    MessageBoxResult result;
                    // The window receives the version reported by the feed and blocks until it
                    // closes. Only Yes or OK starts the download; any other result leaves the
                    // update for the next check.
                    UpdateWindow updateWindow = new UpdateWindow(args.CurrentVersion);
                    updateWindow.ShowDialog();
                    result = updateWindow.Result;
                    if (result.Equals(MessageBoxResult.Yes) || result.Equals(MessageBoxResult.OK))
                    {
                        try
                        {
                            // The application shuts down only when DownloadUpdate returns true. On
                            // false it keeps running, and an exception is shown in a message box.
                            if (AutoUpdater.DownloadUpdate(args))
                            {
                                AutoUpdater_ApplicationExitEvent();
                            }
                        }
                        catch (Exception exception)
                        {
                            MessageBox.Show(exception.Message, exception.GetType().ToString(), MessageBoxButton.YesNo);
                        }
                    }
                }
            }
            else
            {
                if (!(args.Error is WebException))
                {
                    MessageBox.Show(args.Error.Message,
                        args.Error.GetType().ToString(), MessageBoxButton.OKCancel);
                }
            }
        }
    }
}
