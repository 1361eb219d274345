using System;

namespace Win.Desktop.WPF
{
    public static class UIHelp
    {
        /// <summary>
        /// Queues the work onto the UI dispatcher.
        /// </summary>
        public static void UIQueueWork(Action action)
        {
            Apps.Current.Dispatcher.BeginInvoke(action);
        }
    }
}
