/*
 * Receives messages from browser script through a COM-visible object and dispatches them by action
 * name. A login message stores the token, marks the app as logged in and queues hiding of the
 * login window on the UI thread. A script message is forwarded to the right box, and every other
 * action goes to BrowserMessages.
 */
using System;
using System.Runtime.InteropServices;
using Britelix.Applications.QuickReply.Models;
using Britelix.Core;
using Newtonsoft.Json;
using Win.Desktop.WPF;

namespace Britelix.Applications.QuickReply.Views
{
    public class RightBoxExecuteScript
    {
        public string Scripts { get; set; }
    }

    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class RalrivexJSBridge
    {
        public RalrivexJSBridge() { }

        public string PostMessage(string action, string jsonData)
        {
            if (action == "Login")
            {
                LoginData? loginData = JsonConvert.DeserializeObject<LoginData>(jsonData);
                // The expiry is set 600 seconds early, so an expires_in of 3600 gives an expiry
                // 3000 seconds from now.
                UserInfoHelp.SetToken(new TokenData
                {
                    access_token = loginData.access_token,
                    expires_in = loginData.expires_in,
                    expires_at = DateTime.Now.AddSeconds(loginData.expires_in - 600),
                    refresh_token = loginData.refresh_token
                });
                GlobalApp.LoginSucecss();
                QUATELOR_API_Client.RefreshLoginName();

                //关闭登录窗口
                UIHelp.UIQueueWork(() =>
                {
                    SingletonWindow.LoginView.Hide();
                });
            }
            else if (action == "RightBoxExecuteScript")
            {
                RightBoxExecuteScript? script = JsonConvert.DeserializeObject<RightBoxExecuteScript>(jsonData);
                if (script != null)
                {
                    GlobalAppEvent.RightBoxExecuteScript(script.Scripts);
                    // A successful script message returns a serialized result wrapping 0.
                    return JsonConvert.SerializeObject(new SendResultInfo<int>(0));
                }
            }
            else
            {
                //继续其它方式处理
                return BrowserMessages.ConvertMessages(action, jsonData);
            }

            // This line is reached after a login, or when the script payload deserializes to null.
            return "调用成功";
        }
    }
}
