/*
 * A Prism module that only registers WeChatTest for navigation under the name Rpa.WeChatTest; its
 * initialization does nothing.
 */
using Prism.Ioc;
using Prism.Modularity;

namespace Britelix.Applications.Rpa
{
    public class RpaModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<WeChatTest>("Rpa.WeChatTest");
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
