/*
 * Opens the settings and log windows and detects ten left clicks within ten seconds of the first
 * one. Each window is resolved from the DialogHelp container on first use and kept, so later
 * clicks re-show the same instance. The click counter and a ten-second timer share state: the
 * first click starts the timer, the tenth shows a message and resets both, and a tick resets both
 * first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Britelix.Applications.QuickReply;
using Britelix.Core;
using Win.Desktop.WPF;

namespace Britelix.Main.Views
{
    /// <summary>
    /// LeftMenu.xaml 的交互逻辑
    /// </summary>
    public partial class LeftMenu : UserControl
    {
        // 用于计算鼠标点击次数的变量
        private int clickCount = 0;

        // 用于定时清零计数器的定时器
        private System.Windows.Threading.DispatcherTimer timer;

        // 设置与日志窗口，各只创建一次
        private SettingWindow settingWindow;
        private LogWindow logWindow;

        public LeftMenu()
        {
            InitializeComponent();
            timer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };
            timer.Tick += Timer_Tick;
            this.MouseLeftButtonDown += LeftMenu_MouseLeftButtonDown;
        }

        private void BtnSetting_Click(object sender, RoutedEventArgs e)
        {
            // Resolves only while the field is null; SettingWindow's close button hides rather
            // than closes it, so the kept instance can be shown again.
            settingWindow ??= DialogHelp.Container.Resolve<SettingWindow>();
            settingWindow.Show();
        }

        private void BtnLog_Click(object sender, RoutedEventArgs e)
        {
            logWindow ??= DialogHelp.Container.Resolve<LogWindow>();
            logWindow.Show();
        }

        /// <summary>
        /// Example: ten clicks within 4 seconds show the message; five clicks followed by a wait
        /// past 10 seconds reset the count, so the next click starts a fresh window measured from
        /// that click.
        /// </summary>
        private void LeftMenu_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 每次点击时增加计数
            clickCount++;

            // 如果是第一次点击，启动定时器
            if (clickCount == 1)
            {
                // 启动定时器，设置为10秒
                timer.Start();
            }

            // 如果点击次数达到10次
            if (clickCount == 10)
            {
                // 清零计数器
                clickCount = 0;

                // 停止定时器
                timer.Stop();
                MessageBox.Show("在10秒内连续点击了10次！");
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // 如果定时器时间到，清零计数器
            clickCount = 0;

            // 停止定时器
            timer.Stop();
        }
    }
}
