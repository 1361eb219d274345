using Britelix.Core;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Britelix.Applications.QuickReply.FileManage
{
    public class LocalFileManage
    {
        /// <summary>
        /// Synchronous: each file is fetched and decrypted into Knowledge/{folderId}/ under
        /// GlobalApp.BaseDirectory before the next; failures go to the caller.
        /// </summary>
        public static void SyncFileToLoacl(List<string> files, string folderId, string merchantId)
        {
            foreach (var file in files)
            {
                // Off the caller's thread, so a wait on the UI thread cannot deadlock.
                Task.Run(() => TencentCloudHelper.DownloadFileAsync(folderId + "/" + file, GlobalApp.BaseDirectory + "Knowledge/", file, merchantId)).GetAwaiter().GetResult();
            }
        }
    }
}
