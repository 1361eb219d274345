// Stand-in for Hardcodet.Wpf.TaskbarNotification, which NuGet does not serve here: it hands on to
// H.NotifyIcon.Wpf's TaskbarIcon, which does the work.
namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : H.NotifyIcon.TaskbarIcon
    {
        /// <summary>
        /// Made in code rather than XAML, so the tray icon is created at once.
        /// </summary>
        public TaskbarIcon() { ForceCreate(false); }
    }
}
