using Prism.Ioc;

namespace Win.Desktop.WPF
{
    public static class DialogHelp
    {
        /// <summary>
        /// The Prism container, set in CreateShell.
        /// </summary>
        public static IContainerProvider Container { get; set; }
    }
}
