using System.Windows;

namespace Britelix.Applications.QuickReply.Views
{
    /// <summary>
    /// LoginView.xaml 的交互逻辑: the sign-in page, whose Login goes through the bridge.
    /// </summary>
    public partial class LoginView : Window
    {
        public LoginView()
        {
            InitializeComponent();
            InitializeWebView();
            // Hidden rather than closed: the same window is shown again at the next sign-out.
            Closing += (s, e) =>
            {
                e.Cancel = true;
                Hide();
            };
        }

        private async void InitializeWebView()
        {
            await WebView.EnsureCoreWebView2Async();
            WebView.CoreWebView2.AddHostObjectToScript("bridge", new RalrivexJSBridge());
            WebView.CoreWebView2.Navigate(AppConfig.ServiceUrl.LoginUrl);
        }
    }
}
