/*
 * Export request holding knowledge IDs, plus a share-log ID, a name and an optional category.
 */
using System.Collections.Generic;

public class ExportInput
{
    public List<int> KnowledgeIds { get; set; }
    public string ShareLogId { get; set; }
    public string ShareLogName { get; set; }
    public int? ShareCategroyId { get; set; }
}
