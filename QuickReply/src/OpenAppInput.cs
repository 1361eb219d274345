/*
 * Request holding the single AppName value that selects the application to open.
 */
using Britelix.Applications.QuickReply;

public class OpenAppInput {
    public AppName AppName { get; set; }
}
