/*
 * Holds one shared LoginView reference reachable from anywhere through a static property.
 */
using Britelix.Applications.QuickReply.Views;

namespace Britelix.Applications.QuickReply
{
    public class SingletonWindow
    {
        public static LoginView LoginView { get; set; }        
    }
}
