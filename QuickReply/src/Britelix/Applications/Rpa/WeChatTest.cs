using System.Windows.Controls;

namespace Britelix.Applications.Rpa
{
    /// <summary>
    /// 测试页, reached from LogWindow's 测试.
    /// </summary>
    public class WeChatTest : UserControl
    {
        public WeChatTest()
        {
            Content = new TextBlock { Text = "微信测试" };
        }
    }
}
