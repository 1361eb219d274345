/// <summary>
/// Names one knowledge item by integer ID, unlike Knowledge's string ID.
/// </summary>
public class SyncFileToLocalInput
{
    public int KnowledgeId { get; set; }
}
