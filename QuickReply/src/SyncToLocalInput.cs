/*
 * Lists the Knowledge entries, each a string ID and a name, to sync locally.
 */
using System.Collections.Generic;

public class SyncToLocalInput
{
    public List<Knowledge> SyncKnowledge { get; set; }
}
