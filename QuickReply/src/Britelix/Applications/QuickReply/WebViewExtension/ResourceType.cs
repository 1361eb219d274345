/*
 * Six named kinds of web resource, such as pages, scripts and video, plus Other.
 */
namespace Britelix.Applications.QuickReply.WebViewExtension
{
    /// <summary>
    /// 资源类型
    /// </summary>
    public enum ResourceType
    {
        Page,
        Js,
        Css,
        Fonts,
        Image,
        Video,
        Other
    }
}
