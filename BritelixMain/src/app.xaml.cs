/*
 * Starts the Prism/DryIoc WPF application. CreateShell sets the data folder, enforces a single
 * running instance and migrates old data on first run. It then sets up logging, exception
 * handlers, TLS protocols, the tray icon and shutdown wiring before resolving MainWindow.
 * ConfigureModuleCatalog loads the quick-reply and RPA modules. Unhandled exceptions from the
 * dispatcher, the AppDomain and unobserved tasks all reach HandleException, which writes them to
 * the Serilog log.
 */
using AutoUpdaterDotNET;
using Britelix.Applications.QuickReply;
using Britelix.Applications.Rpa;
using Britelix.Core;
using Britelix.Main.Views;
using Microsoft.Web.WebView2.Core.Raw;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Modularity;
using Serilog;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using Win.Desktop.Core;
using Win.Desktop.WPF;
namespace Britelix.Main;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : PrismApplication
{
    /// <summary>
    /// 获取或设置一个内核对象的名称
    /// </summary>
    private static System.Threading.Mutex mutex;
    protected override Window CreateShell()
    {
        // All program data, logs and caches live under this folder, so it must be set before
        // logging or any FileCache use, the stored main window handle included.
        GlobalApp.BaseDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "/快回助手/";//程序文件存储路径
        // 只允许创建一个实例
        mutex = new System.Threading.Mutex(true, "Britelix.Main");
        // The first instance owns the named mutex, so its own WaitOne(0) succeeds. A later
        // instance is not granted ownership and gets false at once. It then shows the stored main
        // window via ShowWindow with command 5 and exits.
        if (!mutex.WaitOne(0, false))
        {
            Win32API.ShowWindow((IntPtr)Convert.ToInt32(UserInfoHelp.GetMainHandle()), 5);
            // Shutdown only queues the exit, so the second instance leaves here without a shell.
            App.Current.Shutdown();
            return null;
        }
        Apps.Current = Application.Current;
        //首次使用，进行目录迁移
        if (!Directory.Exists(GlobalApp.BaseDirectory))
        {
            // Migration runs only when the data folder did not exist yet. Creating Knowledge also
            // creates that folder, so later starts skip this block.
            Directory.CreateDirectory(GlobalApp.BaseDirectory + "Knowledge");
            var oldDir = AppDomain.CurrentDomain.BaseDirectory + "Knowledge";
            if (Directory.Exists(oldDir))
            {
                MigrateDirectory(oldDir, GlobalApp.BaseDirectory + "Knowledge");
            }
        }
        // Logging starts after the data folder exists, so the logs folder is created under it.
        SerilogHelper.InitLog();
        RegisterEvents();
        // Sets the TLS versions that ServicePointManager offers process-wide to 1.0, 1.1 and 1.2.
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        // Dispatcher handlers run in subscription order, so App_DispatcherUnhandledException,
        // attached in RegisterEvents, runs before this one.
        this.DispatcherUnhandledException += Application_DispatcherUnhandledException;
        WindowsTaskbarIcon.Open();
        DialogHelp.Container = this.Container;
        GlobalApp.ShutdownEnd += () =>
        {
            Application.Current.Shutdown();
        };
        QUATELOR_API_Client.RefreshLoginName();
        // MainWindow comes from the DryIoc container, which injects its constructor dependencies,
        // and Prism shows the returned window.
        return this.Container.Resolve<MainWindow>();
    }

    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
    }
    protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
    {
        moduleCatalog.AddModule<Britelix.Applications.QuickReply.QuickReplyModule>();
        moduleCatalog.AddModule<RpaModule>();
    }

    private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
        // Marks only a COMException with this HRESULT as handled and leaves every other exception
        // untouched.
        if ((e.Exception is System.Runtime.InteropServices.COMException comEx) && comEx.ErrorCode == unchecked((int)0x800401D0))
        {
            e.Handled = true;
        }
    }
    public void MigrateDirectory(string sourceDirectory, string destinationDirectory)
    {
        // Creates the folder tree first, then moves each file to the same relative path, so
        // source\a\b.txt ends up at destination\a\b.txt. The emptied source folders stay in place,
        // and File.Move throws if a destination file already exists.
        Directory.CreateDirectory(destinationDirectory);

        // 移动所有子目录
        foreach (var subDir in Directory.GetDirectories(sourceDirectory, "*", SearchOption.AllDirectories))
        {
            var relativeSubDir = Path.GetRelativePath(sourceDirectory, subDir);
            Directory.CreateDirectory(Path.Combine(destinationDirectory, relativeSubDir));
        }

        // 移动所有文件
        foreach (var file in Directory.GetFiles(sourceDirectory, "*", SearchOption.AllDirectories))
        {
            var relativeFilePath = Path.GetRelativePath(sourceDirectory, file);
            var destinationFile = Path.Combine(destinationDirectory, relativeFilePath);
            File.Move(file, destinationFile);
        }
    }
    protected override void OnExit(ExitEventArgs e)
    {
        // Removes the tray icon before WPF finishes exiting.
        WindowsTaskbarIcon.Exit();
        base.OnExit(e);
    }

    private void RegisterEvents()
    {
        TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
        this.DispatcherUnhandledException += App_DispatcherUnhandledException;
        AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
    }


    private static void TaskScheduler_UnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
    {
        try
        {
            if (e.Exception is not null)
            {
                HandleException(e.Exception);
            }
        }
        catch (Exception err)
        {
            HandleException(err);
        }
        finally
        {
            // Marking the exception observed in finally keeps the runtime from applying its
            // unobserved-exception policy, even if logging failed.
            e.SetObserved();
        }
    }

    private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        try
        {
            // This handler only logs, because the AppDomain event cannot stop the process from
            // terminating.
            if (e.ExceptionObject is Exception ex)
            {
                HandleException(ex);
            }
        }
        catch (Exception err)
        {
            HandleException(err);
        }
    }

    private static void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
        try
        {
            HandleException(e.Exception);
        }
        catch (Exception err)
        {
            HandleException(err);
        }
        finally
        {
            // Setting Handled for every dispatcher exception keeps the application running once
            // the exception is logged.
            e.Handled = true;
        }
    }

    private static void HandleException(Exception ex)
    {
        // Logs the exception at Error level, with the method name as the message text.
        Serilog.Log.Error(ex, nameof(HandleException));
    }
}
