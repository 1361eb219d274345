/// <summary>
/// The page's upload kinds, sent and echoed back as numbers.
/// </summary>
public enum UploadType
{
}
