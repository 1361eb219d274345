/*
 * Sets up the main window: the constructor creates the shared handle blacklist, starts logging,
 * restores the saved width, checks for updates, builds the title and wires the event handlers. It
 * hands OpenAdsorption, CloseAdsorption and ShowNormal to GlobalApp and GlobalAppEvent, so other
 * code can flip GlobalApp.IsRunTask, keep the two toggle buttons in step and restore the window.
 * The native handle is read only once the window has loaded, and ShowNormal and the close button
 * pass it to Win32API.ShowWindow, so they rely on Loaded having run. Width changes are saved
 * through a debounce timer that writes only after resizing pauses.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Win.Desktop.Core;
using Britelix.Applications.QuickReply;
using Britelix.Applications.QuickReply.Views;
using Britelix.Core;

namespace Britelix.Main
{
    public partial class MainWindow
    {
        /// <summary>
        /// 保存当前窗体句柄
        /// </summary>
        public nint MyHandle { get; set; }

        /// <summary>
        /// Created in the constructor; its version string also feeds the window title.
        /// </summary>
        private AppCheckUpdate appCheckUpdate { get; set; }

        private Dictionary<EHotKeySetting, int> m_HotKeySettings = new Dictionary<EHotKeySetting, int>();

        /// <summary>
        /// Debounce timer for saving the width: SizeChanged restarts it, so it only ticks after
        /// 1500 ms with no further resize, and the tick disables it again.
        /// </summary>
        DispatcherTimer _resizeTimer = new DispatcherTimer()
        {
            Interval = TimeSpan.FromMilliseconds(1500),
            IsEnabled = false
        };

        /// <summary>
        /// Runs before the window has a native handle, so MyHandle is still zero here; the
        /// blacklist list is created first because MainWindow_Loaded later adds the handle to it.
        /// </summary>
        public MainWindow()
        {
            //添加黑名单
            GlobalApp.BlacklistHandle = new List<nint>();
            WebView2Check.CheckWebView2AndInstall();
            //初始化所有日志组件
            ThreadSafeFileWriterManage.Initialize("logs", "log");

            InitializeComponent();
            this.Loaded += MainWindow_Loaded;
            this.HeadBar.MouseLeftButtonDown += HeadBar_MouseLeftButtonDown;
            this.BtnClose.Click += BtnClose_Click;
            int width = UserInfoHelp.GetWidth();
            // A stored width under 200, e.g. 150, is replaced by 360; 200 and above is kept as
            // stored.
            if(width < 200)
            {
                width = 360;
            }
            // LastWidth keeps the width last saved. The resize timer compares against it to skip a
            // write when the width ends up unchanged.
            LastWidth = width;
            base.Width = width;

            appCheckUpdate = new AppCheckUpdate();
            appCheckUpdate.CheckUpdata();

            MTitle.Text = "  快回助手 " + System.Text.RegularExpressions.Regex.Replace(appCheckUpdate.GetVersion(), @"\.0$", "") + "_Beta";
            // Outside the production config the title also names the current environment.
            if (!AppConfig.IsPro())
            {
                MTitle.Text += " 当前环境配置为【" + AppConfig.EnvName() + "】";
            }
            
            
            // With no taskbar button, a minimized window is hidden by Window_StateChanged and
            // comes back through ShowNormal.
            this.ShowInTaskbar = false;
            this.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.MouseDownEvent);
            this.Activated += new System.EventHandler(this.MainWindow_Activated);
            // Other code can pin or unpin the window through this event and restore it through
            // GlobalAppEvent.ShowNormal.
            GlobalAppEvent.MainWindowsTopmost += (x) => this.Topmost = x;
            GlobalAppEvent.ShowNormal = this.ShowNormal;
            this.StateChanged += Window_StateChanged;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainWindow_Closing);

            this.BtnCloseAdsorption.Click += BtnCloseAdsorption_Click;
            this.BtnOpenAdsorption.Click += BtnOpenAdsorption_Click;

            // Publishing the toggles lets code outside this window switch GlobalApp.IsRunTask
            // while the buttons stay in step.
            GlobalApp.OpenAdsorption = OpenAdsorption;
            GlobalApp.CloseAdsorption = CloseAdsorption;
            this.MouseDoubleClick += MainWindow_MouseDoubleClick;
            this.SizeChanged += MainWindow_SizeChanged;
            _resizeTimer.Tick += _resizeTimer_Tick;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // AllowsTransparency is turned on for every OS version except 6.1; it has to be set
            // here, before the window is first shown.
            if (Environment.OSVersion.Version.Major !=6 || Environment.OSVersion.Version.Minor != 1)
            {
                AllowsTransparency = true;
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
        }

        private IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wideParam, IntPtr longParam, ref bool handled)
        {

            if (msg == 0x0312) {
                _ = m_HotKeySettings[EHotKeySetting.EHotKeySetting_Paste];
                handled = true;
            }
            return IntPtr.Zero;
        }

        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Stop then Start restarts the 1500 ms countdown on every size change, so a continuous
            // drag ends in a single save.
            _resizeTimer.IsEnabled = true;
            _resizeTimer.Stop();
            _resizeTimer.Start();
        }

        private void _resizeTimer_Tick(object sender, EventArgs e)
        {
            // Example: resizing from 360 to 420 saves 420 once; resizing away and back to 360
            // before the pause ends saves nothing.
            _resizeTimer.IsEnabled = false;
            // Only a width different from the one last saved is persisted.
            if (LastWidth != this.Width)
            {
                UserInfoHelp.SetWidth((Int32)this.Width);
                LastWidth = (Int32)this.Width;
            }
        }
        private void MainWindow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }
        protected override void OnActivated(EventArgs e)
        {
        }
        /// <summary>
        /// Sets the shared run flag and shows only the close button, so one of the two buttons is
        /// visible at a time.
        /// </summary>
        private void OpenAdsorption()
        {
            GlobalApp.IsRunTask = true;
            BtnOpenAdsorption.Visibility = Visibility.Hidden;
            BtnCloseAdsorption.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Counterpart of OpenAdsorption: clears the run flag and shows only the open button.
        /// </summary>
        private void CloseAdsorption()
        {
            GlobalApp.IsRunTask = false;
            BtnOpenAdsorption.Visibility = Visibility.Visible;
            BtnCloseAdsorption.Visibility = Visibility.Hidden;
        }
        private void BtnOpenAdsorption_Click(object sender, RoutedEventArgs e)
        {
            OpenAdsorption();
        }
        private void BtnCloseAdsorption_Click(object sender, RoutedEventArgs e)
        {
            CloseAdsorption();
        }
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            WindowsTaskbarIcon.Exit();
        }
        public void ShowNormal()
        {
            // Uses MyHandle, which stays zero until MainWindow_Loaded runs. Setting Topmost true
            // and then false brings the window to the front without leaving it pinned above other
            // windows.
            Win32API.ShowWindow(MyHandle, 5);
            // Goes through GlobalApp.OpenAdsorption, which the constructor set to this window's
            // OpenAdsorption, so restoring also sets IsRunTask.
            GlobalApp.OpenAdsorption.Invoke();
            this.Show();
            this.WindowState = WindowState.Normal;
            Topmost = true;
            Topmost = false;
        }
        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Minimizing hides the window entirely; returning to Normal or Maximized shows and
            // activates it again.
            if (this.WindowState == WindowState.Minimized)
                this.Hide();
            if (this.WindowState == WindowState.Maximized || this.WindowState == WindowState.Normal)
            {
                this.Show();
                this.Activate();
            }
        }
        private void MainWindow_Activated(object sender, EventArgs e)
        {
        }
        private void MouseDownEvent(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //鼠标左击时，将ResizeMode设为NoResize 拖动完毕 恢复原始State
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left && System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // DragMove blocks until the button is released, so resizing stays disabled for the
                // whole drag and the old mode is restored afterwards; the Pressed check matters
                // because DragMove throws if the left button is not down.
                System.Windows.ResizeMode oldResizeMode = this.ResizeMode;
                if (this.ResizeMode != System.Windows.ResizeMode.NoResize)
                {
                    this.ResizeMode = System.Windows.ResizeMode.NoResize;
                }

                this.UpdateLayout();
                this.DragMove();

                if (this.ResizeMode != oldResizeMode)
                {
                    this.ResizeMode = oldResizeMode;
                }

                this.UpdateLayout();
            }
        }
        private int LastWidth;

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The native handle exists only once the window has loaded; it is stored as a string
            // for other code and added to the blacklist the constructor created.
            MyHandle = new WindowInteropHelper(this).Handle;
            UserInfoHelp.SetMainHandle(MyHandle.ToString());
            GlobalApp.BlacklistHandle.Add(MyHandle);
        }

        /// <summary>
        /// Hides the window through Win32 using the loaded handle and clears GlobalApp.IsRunTask,
        /// leaving the window object alive for ShowNormal.
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            //最小化
            Win32API.ShowWindow(MyHandle, 0);
            //关闭所有调用
            GlobalApp.IsRunTask = false;
        }


        private void HeadBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
