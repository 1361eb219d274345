// Stand-in for AutoUpdater.NET, which NuGet does not serve here. Only the members this program
// calls. The feed it reads is <item><version>1.2.3.4</version><url>installer address</url></item>.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
    public enum RemindLaterFormat { Hours, Days }

    public class UpdateInfoEventArgs : EventArgs
    {
        public Exception Error { get; set; }
        public bool IsUpdateAvailable { get; set; }
        /// <summary>The version the feed offers.</summary>
        public string CurrentVersion { get; set; }
        public string DownloadURL { get; set; }
    }

    public static class AutoUpdater
    {
        public static bool LetUserSelectRemindLater { get; set; }
        public static RemindLaterFormat RemindLaterTimeSpan { get; set; }
        public static int RemindLaterAt { get; set; }
        public static bool ReportErrors { get; set; }
        public static bool ShowRemindLaterButton { get; set; }
        public static bool ShowSkipButton { get; set; }
        public static System.Drawing.Size UpdateFormSize { get; set; }

        public static event Action ApplicationExitEvent;
        public static event Action<UpdateInfoEventArgs> CheckForUpdateEvent;

        /// <summary>
        /// Reads the feed and raises CheckForUpdateEvent on the caller's thread; an update is
        /// available when the feed's version is above the running program's. Network failures
        /// come as WebException.
        /// </summary>
        public static async void Start(string appCast)
        {
            var args = new UpdateInfoEventArgs();
            try
            {
                using (var client = new WebClient())
                {
                    var feed = XDocument.Parse(await client.DownloadStringTaskAsync(appCast)).Root;
                    args.CurrentVersion = feed.Element("version").Value;
                    args.DownloadURL = feed.Element("url").Value;
                    args.IsUpdateAvailable = Version.Parse(args.CurrentVersion) > Assembly.GetEntryAssembly().GetName().Version;
                }
            }
            catch (Exception e)
            {
                args.Error = e;
            }
            CheckForUpdateEvent?.Invoke(args);
        }

        /// <summary>
        /// Fetches the installer into the temporary folder and starts it; true tells the caller
        /// to exit so the installer can replace the files.
        /// </summary>
        public static bool DownloadUpdate(UpdateInfoEventArgs args)
        {
            var file = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(args.DownloadURL).LocalPath));
            using (var client = new WebClient())
            {
                client.DownloadFile(args.DownloadURL, file);
            }
            Process.Start(new ProcessStartInfo(file) { UseShellExecute = true });
            return true;
        }
    }
}
