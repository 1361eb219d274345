/*
 * Holds the WPF Application whose dispatcher UIHelp queues work onto.
 */
using System.Windows;

namespace Win.Desktop.WPF
{
    public static class Apps
    {
        public static Application Current { get; set; }
    }
}
