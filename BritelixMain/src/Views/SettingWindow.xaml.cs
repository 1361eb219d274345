/*
 * Settings window resolved once by LeftMenu and then reused: it opens centered, is brought to the
 * front once by setting Topmost true then false, and can be dragged with the left button. One
 * button reveals BoxKf; closing hides the window and BoxKf together, so the next Show starts with
 * BoxKf hidden.
 */
using System.Windows;
using System.Windows.Input;
using Prism.Regions;

namespace Britelix.Main.Views
{
    /// <summary>
    /// SettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SettingWindow
    {
        IRegionManager _regionManager;
        public SettingWindow(IRegionManager regionManager)
        {
            _regionManager = regionManager;
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Topmost = true;
            this.Topmost = false;
            BtnClose.Click += BtnClose_Click;
            this.MouseLeftButtonDown += HeadBar_MouseLeftButtonDown;
            BtnOpenKf.Click += BtnOpenKf_Click;

        }
        private void BtnOpenKf_Click(object sender, RoutedEventArgs e)
        {
            BoxKf.Visibility = Visibility.Visible;
        }
        private void BtnOpenTestTab_Click(object sender, RoutedEventArgs e)
        {
            _regionManager.RequestNavigate("MainView", "Rpa.WeChatTest");
        }
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
            // Resetting BoxKf here matters because the same instance is shown again later rather
            // than recreated.
            BoxKf.Visibility = Visibility.Hidden;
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
