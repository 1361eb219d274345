/*
 * Hosts the knowledge page in a WebView2. Once the core is ready, it exposes the script bridge and
 * answers requests to two fixed hosts from ResourceAgent. It also hooks the view into the global
 * script runner and the login-success reload before loading the index page.
 */
using Britelix.Applications.QuickReply.WebViewExtension;
using Britelix.Core;
using Microsoft.Web.WebView2.Core;
using System.IO;
using System.Windows.Controls;

namespace Britelix.Applications.QuickReply.Views
{
    /// <summary>
    /// QuickReplyView.xaml 的交互逻辑: the knowledge page, its files answered by ResourceAgent.
    /// </summary>
    public partial class QuickReplyView : UserControl
    {
        private readonly ResourceAgent resourceAgent = new ResourceAgent();

        public QuickReplyView()
        {
            InitializeComponent();
            InitializeWebView();
        }

        private async void InitializeWebView()
        {
            await WebView.EnsureCoreWebView2Async();
            var core = WebView.CoreWebView2;
            core.AddHostObjectToScript("bridge", new RalrivexJSBridge());
            // Only requests to these two hosts raise WebResourceRequested. Where the agent returns
            // null, no response is set and the request goes ahead as usual.
            core.AddWebResourceRequestedFilter("https://local.quickreply.example/*", CoreWebView2WebResourceContext.All);
            core.AddWebResourceRequestedFilter("https://cos.quickreply.example/*", CoreWebView2WebResourceContext.All);
            core.WebResourceRequested += (s, e) =>
            {
                var response = resourceAgent.GetAgentResponse(e.Request.Uri);
                if (response != null)
                {
                    // A copy read from its start, since the agent's stream is shared and left at its end.
                    e.Response = core.Environment.CreateWebResourceResponse(new MemoryStream(response.Content.ToArray()), response.StatusCode, response.ReasonPhrase, response.Headers);
                }
            };
            // This overwrites any earlier setter, so scripts go to the most recently initialized
            // view.
            GlobalAppEvent.RightBoxExecuteScript = async script => await core.ExecuteScriptAsync(script);
            GlobalApp.LoginSucecssed += core.Reload;
            core.Navigate("https://local.quickreply.example/index.html");
        }
    }
}
