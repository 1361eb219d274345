/*
 * Log viewer that takes over AppLog output: the constructor assigns its Log method to AppLog.Log
 * and shows AppLog.MiniLevel on a slider whose changes write back to AppLog.MiniLevel. Log
 * marshals each message to the UI thread, adds it as a timestamped paragraph and scrolls to the
 * end. The window starts topmost, a toggle button switches that, the close button only hides it,
 * and another button navigates the MainView region to Rpa.WeChatTest.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using Prism.Regions;
using Britelix.Applications.Rpa;

namespace Britelix.Main.Views
{
    /// <summary>
    /// LogWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LogWindow
    {
        IRegionManager _regionManager;
        public LogWindow(IRegionManager regionManager)
        {
            _regionManager = regionManager;
            InitializeComponent();
            BtnTop.Checked += BtnTop_Checked;
            BtnTop.Unchecked += BtnTop_Unchecked;
            BtnClose.Click += BtnClose_Click;
            this.MouseLeftButtonDown += HeadBar_MouseLeftButtonDown;

            // From here on, AppLog messages land in this window; Log can be called off the UI
            // thread because it dispatches to it.
            AppLog.Log = Log;
            // The slider is set before ValueChanged is subscribed, so this initial value does not
            // run LogLevel_ValueChanged.
            LogLevel.Value = AppLog.MiniLevel;
            LogLevel.ValueChanged += LogLevel_ValueChanged;
            BtnOpenTestTab.Click += BtnOpenTestTab_Click;
            this.Topmost = true;

            
        }
        private void BtnOpenTestTab_Click(object sender, RoutedEventArgs e)
        {
            _regionManager.RequestNavigate("MainView", "Rpa.WeChatTest");
        }
        private void LogLevel_ValueChanged(object sender, HandyControl.Data.FunctionEventArgs<double> e)
        {
            // The slider value is truncated to int, e.g. 2.7 becomes 2.
            AppLog.MiniLevel = (int)LogLevel.Value;
            AppLog.LogConsole($"当前日志等级=>{AppLog.MiniLevel}");
        }
        private async void Log(string logMessage)
        {
            await Dispatcher.InvokeAsync(() =>
            {
                Paragraph p = new Paragraph();
                // The timestamp is taken when the dispatched action runs on the UI thread, in
                // yyyy-MM-dd HH:mm:ss format followed by two spaces.
                string msg = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}  " + logMessage;
                p.Inlines.Add(new Run(msg));
                LogTextBox.Document.Blocks.Add(p);
                LogTextBox.ScrollToEnd();
            });
        }
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        private void BtnTop_Unchecked(object sender, RoutedEventArgs e)
        {
            this.Topmost = false;
        }

        private void BtnTop_Checked(object sender, RoutedEventArgs e)
        {
            this.Topmost = true;
        }
        private void HeadBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }
    }
}
