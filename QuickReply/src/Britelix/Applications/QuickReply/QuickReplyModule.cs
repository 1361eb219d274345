using Britelix.Applications.QuickReply.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace Britelix.Applications.QuickReply
{
    /// <summary>
    /// 快捷回复模块: the quick-reply web view in MainView, the login window when there is no
    /// token, and the background file sync.
    /// </summary>
    public class QuickReplyModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            containerProvider.Resolve<IRegionManager>().RegisterViewWithRegion("MainView", typeof(QuickReplyView));
            SingletonWindow.LoginView = new LoginView();
            if (string.IsNullOrEmpty(UserInfoHelp.Token()))
            {
                SingletonWindow.LoginView.Show();
            }
            SyncFilesBackground.Run();
        }
    }
}
