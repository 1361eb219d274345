/// <summary>
/// Tooltip request holding a URL and a script; the size defaults to 1300 by 700.
/// </summary>
public class ShowToolTipsInput
{
    public string Url { get; set; }
    public string Script { get; set; }
    public int Width { get; set; } = 1300;
    public int Height { get; set; } = 700;
}
