/// <summary>
/// Pairs a knowledge item's string ID with its display name.
/// </summary>
public class Knowledge
{
    public string KnowledgeId { get; set; }
    public string KnowledgeName { get; set; }
}
