namespace Britelix.Applications.QuickReply
{
    /// <summary>
    /// The apps OpenAppInput names; the page sends the number.
    /// </summary>
    public enum AppName
    {
    }
}
