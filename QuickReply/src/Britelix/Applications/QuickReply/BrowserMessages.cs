/*
 * Dispatches page actions, named by string, to handlers that pull knowledge packets from cloud
 * storage into Knowledge/{id}/ folders, pack those folders and upload them, upload single files,
 * or open web windows. ConvertMessages wraps each outcome in a BaseMessages and returns it as
 * JSON. Transfers block the caller while the work runs on Task.Run, and windows are queued to the
 * UI dispatcher.
 */
using Britelix.Applications.QuickReply.FileManage;
using Britelix.Core;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Win.Desktop.WPF;

namespace Britelix.Applications.QuickReply
{
    /// <summary>
    /// 页面消息处理: each action answers the page with BaseMessages as JSON.
    /// </summary>
    public static class BrowserMessages
    {
        /// <summary>
        /// Clears the token and shows the login window again.
        /// </summary>
        public static void LoginOut(object state)
        {
            // With TokenData cleared, UserInfoHelp.Token() returns an empty string, which is the
            // test QuickReplyModule uses at start to decide whether to show the login window.
            UserInfoHelp.SetToken(null);
            // The window belongs to the UI thread, so showing it is queued on the dispatcher
            // rather than run on the caller's thread.
            UIHelp.UIQueueWork(() => SingletonWindow.LoginView.Show());
        }

        /// <summary>
        /// An unknown action comes back with Code -1 and a message naming the action, and an action
        /// with no result leaves Data unset. Nothing here catches, so bad JSON or a failing handler
        /// throws to the caller instead of becoming a Code value.
        /// </summary>
        public static string ConvertMessages(string action, string jsonData)
        {
            var result = new BaseMessages();
            switch (action)
            {
                case "LoginOut":
                    GlobalApp.LoginOut();
                    break;
                case "SyncToLocal":
                    var syncToLocal = JsonConvert.DeserializeObject<SyncToLocalInput>(jsonData);
                    // KnowledgeId arrives as text, and int.Parse throws on any non-numeric id
                    // before anything is fetched, because ToList runs the parse first.
                    result.Data = SyncToLocal(syncToLocal.SyncKnowledge.Select(x => int.Parse(x.KnowledgeId)).ToList());
                    break;
                case "SyncFileToLocal":
                    var syncFileToLocal = JsonConvert.DeserializeObject<SyncFileToLocalInput>(jsonData);
                    result.Data = SyncToLocal(new List<int> { syncFileToLocal.KnowledgeId });
                    break;
                case "Export":
                    result.Data = Export(JsonConvert.DeserializeObject<ExportInput>(jsonData));
                    break;
                case "Upload":
                    result.Data = Upload(JsonConvert.DeserializeObject<UploadDto>(jsonData));
                    break;
                case "OpenWindows":
                    var openWindows = JsonConvert.DeserializeObject<OpenWindowsInput>(jsonData);
                    ShowWebWindow(openWindows.Url, openWindows.Width, openWindows.Height, null);
                    break;
                case "ShowToolTips":
                    var showToolTips = JsonConvert.DeserializeObject<ShowToolTipsInput>(jsonData);
                    ShowWebWindow(showToolTips.Url, showToolTips.Width, showToolTips.Height, showToolTips.Script);
                    break;
                case "ShowVideo":
                    var showVideo = JsonConvert.DeserializeObject<ShowVideoInput>(jsonData);
                    ShowWebWindow(showVideo.VideoUrl, 1300, 700, null);
                    break;
                default:
                    result.Code = -1;
                    result.Messages = "不支持的操作：" + action;
                    break;
            }
            return JsonConvert.SerializeObject(result);
        }

        /// <summary>
        /// Each category's packet is fetched, unpacked with its password into Knowledge/{c_id}/,
        /// and its version recorded in CacheData.LocalCategroyVer.
        /// </summary>
        static List<CategroyVer> SyncToLocal(List<int> categoryIds)
        {
            // One request covers every id, and the loop below handles the packets in the order
            // they are returned.
            var packets = QUATELOR_API_Client.GetCategoryPacketInfo(categoryIds).Data;
            var cache = UserInfoHelp.Get();
            cache.LocalCategroyVer ??= new List<CategroyVer>();
            foreach (var packet in packets)
            {
                // Off the calling (UI) thread, so the wait cannot deadlock.
                var zipPath = Task.Run(() => TencentCloudHelper.TransferDownloadObject(packet.PacketPath, Path.GetTempPath(), packet.PacketPath, null)).GetAwaiter().GetResult();
                ZipHelp.Decompression(zipPath, GlobalApp.BaseDirectory + "Knowledge/" + packet.CID + "/", packet.PacketPWD);
                // If a download or an unpack throws, the loop stops and the Save below is never
                // reached, so the versions of packets already unpacked in this call are not
                // recorded.
                File.Delete(zipPath);
                // Removing and then adding keeps one entry per category: c_id 5 at ver 2 becomes
                // c_id 5 at ver 3, not two entries.
                cache.LocalCategroyVer.RemoveAll(x => x.c_id == packet.CID);
                cache.LocalCategroyVer.Add(new CategroyVer { c_id = packet.CID, ver = packet.Version });
            }
            UserInfoHelp.Save(cache);
            return cache.LocalCategroyVer;
        }

        /// <summary>
        /// Packs the knowledge folders with a new password, uploads the packet as {md5}.zip and
        /// saves its password for the share; the page gets the MD5.
        /// </summary>
        static string Export(ExportInput input)
        {
            var zipPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");
            // A fresh 32-hex-digit password is made for each export, and it reaches the server
            // only through SaveSharePacket below.
            var password = Guid.NewGuid().ToString("N");
            var folders = input.KnowledgeIds.Select(id => GlobalApp.BaseDirectory + "Knowledge/" + id).ToList();
            ZipHelp.CompressionFile(zipPath, GlobalApp.BaseDirectory + "Knowledge/", folders, password);
            var md5 = new ZipHelp().GetMD5HashFromFile(zipPath);
            // The MD5 of the packed zip becomes the object key. The same MD5 is stored with the
            // password and returned to the page.
            Upload(md5 + ".zip", zipPath);
            QUATELOR_API_Client.SaveSharePacket(new SaveSharePacketInput
            {
                PacketMd5 = md5,
                PacketPwd = password,
                ShareLogId = Convert.ToInt64(input.ShareLogId),
                ShareCategroyId = input.ShareCategroyId
            });
            return md5;
        }

        /// <summary>
        /// The file goes up encrypted with the password that DownloadFileAsync decrypts with.
        /// </summary>
        static UploadOutPut Upload(UploadDto input)
        {
            var cachePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cache");
            FileEncryptor.EncryptFile(input.FilePath, cachePath, "cache");
            Upload(input.Key, cachePath);
            return new UploadOutPut { Type = input.Type };
        }

        static void Upload(string key, string srcPath)
        {
            // As with downloads, the wait happens on a pool thread. A false result becomes an
            // exception that propagates out through ConvertMessages.
            if (!Task.Run(() => TencentCloudHelper.TransferUploadFile(key, srcPath)).GetAwaiter().GetResult())
            {
                throw new Exception("文件上传失败：" + key);
            }
        }

        /// <summary>
        /// One window holding a web view at the address; the script, when given, runs once the
        /// page has loaded.
        /// </summary>
        static void ShowWebWindow(string url, int width, int height, string script)
        {
            // The window and web view must be built on the UI thread. The lambda runs as async
            // void, so errors after its first await surface on the dispatcher, not in
            // ConvertMessages, which has already returned.
            UIHelp.UIQueueWork(async () =>
            {
                var webView = new WebView2();
                var window = new Window { Width = width, Height = height, Content = webView, WindowStartupLocation = WindowStartupLocation.CenterScreen };
                window.Show();
                await webView.EnsureCoreWebView2Async();
                if (!string.IsNullOrEmpty(script))
                {
                    // The handler is attached before Navigate, so the first load runs the script.
                    // It stays attached, so any later navigation in this window runs the script
                    // again.
                    webView.CoreWebView2.NavigationCompleted += async (s, e) => await webView.CoreWebView2.ExecuteScriptAsync(script);
                }
                webView.CoreWebView2.Navigate(url);
            });
        }
    }
}
