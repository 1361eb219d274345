/// <summary>
/// Window request holding a URL and style; the size defaults to 1300 by 700.
/// </summary>
public class OpenWindowsInput
{
    public string Url { get; set; }
    public string WindowStyle { get; set; }

    public int Width { get; set; } = 1300;
    public int Height { get; set; } = 700;
}
