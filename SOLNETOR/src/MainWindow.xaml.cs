/*
 * Main window whose constructor only loads its XAML-defined layout.
 */
using System.Windows;

namespace SOLNETOR
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
