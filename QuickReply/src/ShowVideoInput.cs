/// <summary>
/// Request wrapping the single video URL to show.
/// </summary>
public class ShowVideoInput { 
    public string VideoUrl { get; set; }
}
