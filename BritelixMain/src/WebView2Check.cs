/*
 * Makes sure the WebView2 runtime is present. If probing for an installed version fails, the user
 * is told, and an installer is run and waited on before the caller continues.
 */
using Microsoft.Web.WebView2.Core;
using System;
using System.Diagnostics;
using System.Windows;

namespace Britelix.Main
{
    public class WebView2Check
    {
        public static void CheckWebView2AndInstall()
        {
            if (!IsWebView2Installed())
            {
                MessageBox.Show($"缺少程序运行组件，点击确定开始安装组件");
                InstallWebView2();
            }
        }

        private static bool IsWebView2Installed()
        {
            try
            {
                // 尝试使用默认路径获取可用的 WebView2 版本
                CoreWebView2Environment.GetAvailableBrowserVersionString();
                return true;
            }
            catch (Exception)
            {
                // 获取失败说明未安装 WebView2
                return false;
            }
        }

        private static bool InstallWebView2()
        {
            // cmd /c looks for WebView2RuntimeInstaller.exe in the current working directory and
            // on the PATH, and no console window is shown.
            var processInfo = new ProcessStartInfo
            {
                FileName = "cmd",
                Arguments = "/c WebView2RuntimeInstaller.exe",
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };

            using (Process process = new()
            {
                StartInfo = processInfo
            })
            {
                process.Start();
                process.WaitForExit();
                // Exit code 0 counts as success. CheckWebView2AndInstall does not read the
                // returned value.
                return process.ExitCode == 0;
            }
        }
    }
}
