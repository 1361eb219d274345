/*
 * Runs at startup: if a companion executable exists in the base directory, the constructor
 * launches it and exits this process; otherwise it shows a reinstall message and opens a download
 * page.
 */
using System;
using System.Windows;

namespace SOLNETOR
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            var exePath = System.AppContext.BaseDirectory + "KuaiHuiZhuShou.exe";

            if (System.IO.File.Exists(exePath))
            {
                //START
                var pathInfo = new System.Diagnostics.ProcessStartInfo();
                pathInfo.FileName = exePath;
                System.Diagnostics.Process.Start(pathInfo);

                //关闭当前程序
                Environment.Exit(0);
            }
            else
            {
                MessageBox.Show("当前程序异常，请下载最新版重新安装修复");

                var url = "https://www.vendor-downloads.example/applies/?s="
                ;
                // Running cmd's start command opens the address with the default handler, while
                // CreateNoWindow hides the console.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("cmd", $"/c start {url}") { CreateNoWindow = true });
            }
        }
    }
}
