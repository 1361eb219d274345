/*
 * Owns one tray icon with a context menu for opening the window, checking for updates and exiting.
 * While building the icon, it also attaches app-wide hooks on GlobalApp: LoginOuting forwards to
 * BrowserMessages.LoginOut, CheckUpdate starts an update check, and Shutdowning calls Exit. Open
 * builds all of this on its first call only. Exit hides and disposes the icon. Double-clicking the
 * icon and choosing the first menu item both invoke GlobalAppEvent.ShowNormal.
 */
using Application = System.Windows.Application;
using MenuItem = System.Windows.Controls.MenuItem;
using ContextMenu = System.Windows.Controls.ContextMenu;
using System.Windows;
using Britelix.Applications.QuickReply;
using Britelix.Core;
using AutoUpdaterDotNET;
using Hardcodet.Wpf.TaskbarNotification;

namespace Britelix.Main;
public static class WindowsTaskbarIcon
{

    /// <summary>
    /// 显示托盘图标
    /// </summary>
    public static void Open()
    {
        // The null check keeps the GlobalApp hooks from being attached twice. Exit disposes the
        // icon but leaves this property set, so Open creates nothing after Exit.
        if (WindowsNotifyIcon == null)
        {
            InitNotifyIcon();
        }
    }
    /// <summary>
    /// 退出程序
    /// </summary>
    public static void Exit()
    {
        if (WindowsNotifyIcon == null)
        {
            return;
        }

        WindowsNotifyIcon.Visibility = Visibility.Hidden;

        WindowsNotifyIcon.Dispose();


    }
    private static TaskbarIcon WindowsNotifyIcon { get; set; }
    private static nint Handle { get; set; }

    private static void InitNotifyIcon()
    {
        WindowsNotifyIcon = new TaskbarIcon();
        // The icon path is relative and is resolved against the current working directory, so a
        // missing file throws here.
        WindowsNotifyIcon.Icon = new System.Drawing.Icon("DORMEZO.ico");
        WindowsNotifyIcon.TrayMouseDoubleClick += WindowsNotifyIcon_TrayMouseDoubleClick; ;
        var contextMenu = new ContextMenu();
        contextMenu.Width = 150;
        contextMenu.Padding = new Thickness(0);
        contextMenu.Margin = new Thickness(0);
        var mainMenu = new MenuItem();                    // 创建一个菜单项
        mainMenu.Header = "打开程序";
        mainMenu.HorizontalAlignment = HorizontalAlignment.Left;
        mainMenu.Click += (sender, e) =>
        {
            GlobalAppEvent.ShowNormal.Invoke();
        };
        contextMenu.Items.Add(mainMenu);
        var CheckMenu = new MenuItem();
        CheckMenu.Header = "检查更新";
        CheckMenu.Click += (sender, e) =>
        {
            AutoUpdater.Start(AppConfig.ServiceUrl.CheckUpdateUrl
            );
        };
        contextMenu.Items.Add(CheckMenu);
        //恢复初始化客户端关闭浏览器
        GlobalApp.LoginOuting += () =>
        {
            BrowserMessages.LoginOut(null);
        };
        // This is an assignment, unlike the += hooks around it, so it replaces any CheckUpdate
        // callback set elsewhere.
        GlobalApp.CheckUpdate = () =>
        {
            AutoUpdater.Start(
                          AppConfig.ServiceUrl.CheckUpdateUrl
                      );
        };
        GlobalApp.Shutdowning += () =>
        {
            WindowsTaskbarIcon.Exit();
        };
        var subMenu = new MenuItem();
        subMenu.Header = "退出";

        subMenu.Click += (sender, e) =>
        {
            // The Exit menu item goes through GlobalApp.Shutdown rather than closing WPF directly.
            GlobalApp.Shutdown();
        };
        contextMenu.Items.Add(subMenu);

        WindowsNotifyIcon.ContextMenu = contextMenu;
    }

    private static void WindowsNotifyIcon_TrayMouseDoubleClick(object sender, RoutedEventArgs e)
    {
        GlobalAppEvent.ShowNormal.Invoke();
    }
}
