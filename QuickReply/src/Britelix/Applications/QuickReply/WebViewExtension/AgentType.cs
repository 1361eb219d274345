namespace Britelix.Applications.QuickReply.WebViewExtension
{
    /// <summary>
    /// 代理方式: a file under GlobalApp.BaseDirectory, or a resource embedded in this assembly.
    /// </summary>
    public enum AgentType
    {
        Local,
        Resource
    }
}
