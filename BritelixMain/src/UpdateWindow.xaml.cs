using System.Windows;

namespace Britelix.Main
{
    /// <summary>
    /// UpdateWindow.xaml 的交互逻辑: asks whether to install the version offered.
    /// </summary>
    public partial class UpdateWindow : Window
    {
        /// <summary>
        /// Yes when the user chose to update, otherwise No.
        /// </summary>
        public MessageBoxResult Result { get; private set; } = MessageBoxResult.No;

        public UpdateWindow(string version)
        {
            InitializeComponent();
            MessageText.Text = $"发现新版本 {version}，是否现在更新？";
            BtnYes.Click += (s, e) =>
            {
                Result = MessageBoxResult.Yes;
                Close();
            };
            BtnNo.Click += (s, e) => Close();
        }
    }
}
