/*
 * Moves knowledge files between local disk and Tencent Cloud object storage (COS), using settings
 * fetched from the server by QUATELOR_API_Client.GetCosWriteConfig. Downloads go either through
 * the plain read domain (WebClient, or Flurl with decryption of a .cache file by FileEncryptor) or
 * through the COS SDK's TransferManager, built by GetTransferManager from the temporary
 * credentials in CdnConfig. Uploads go through TransferUploadFile, one at a time behind a one-slot
 * semaphore. cdnReadDomain caches the read domain after its first fetch; the other methods that
 * need settings fetch a fresh configuration on each call.
 */
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Britelix.Applications.QuickReply.FileManage;
using Flurl.Http;

namespace Britelix.Applications.QuickReply
{
    public static class TencentCloudHelper
    {
        public static string DownloadObject(string cosPath, string localFileName)
        {
            // The configuration request is synchronous; if it throws, the exception reaches the
            // caller.
            BaseApiResult<CdnInfo> cos = QUATELOR_API_Client.GetCosWriteConfig();
            string storeDomain = cos.Data.config.readDomain;
            string tempPath = System.IO.Path.GetTempPath();
            using (var client = new System.Net.WebClient())
            {
                // GetTempPath ends with a separator, so this is the path returned below.
                client.DownloadFile($"{storeDomain}/{cosPath}", tempPath + localFileName);
            }

            return tempPath + localFileName;
        }

        /// <summary>
        /// The public setter lets a caller supply the domain up front, which stops cdnReadDomain
        /// from fetching it.
        /// </summary>
        public static string _cdnReadDomain { get; set; }
        public static string cdnReadDomain
        {
            get
            {
                // While the field is null, each read fetches again; once set, the value is reused
                // until something assigns _cdnReadDomain.
                if (_cdnReadDomain == null)
                {
                    BaseApiResult<CdnInfo> cos = QUATELOR_API_Client.GetCosWriteConfig();
                    _cdnReadDomain = cos.Data.config.readDomain;

                }
                return _cdnReadDomain;
            }
        }

        /// <summary>
        /// An initial count of 1 lets only one TransferUploadFile run its body at a time; others
        /// wait asynchronously in WaitAsync.
        /// </summary>
        public static SemaphoreSlim semaphore = new SemaphoreSlim(1);
        /// <summary>
        /// 下载文件并解密到本地
        /// </summary>
        /// <param name="cosPath"></param>
        /// <param name="localDir"></param>
        /// <param name="localFileName"></param>
        /// <param name="merchant_id"></param>
        /// <returns></returns>
        public static async Task<string> DownloadFileAsync(string cosPath, string localDir, string localFileName, string merchant_id)
        {
            Log.Information("同步文件1 "+ cosPath);
            // Example: merchant_id "7" and cosPath "a\b.txt" give
            // "/Y3_7/1001_7/knowledge/a/b.txt"; backslashes become forward slashes for the URL.
            var configPath = $"/Y3_{merchant_id}/1001_{merchant_id}/knowledge/{cosPath.Replace("\\", "/")}";
            var src = cdnReadDomain + configPath ;
            // dir is the local target file path; the download goes into its parent directory.
            var dir = localDir + cosPath;
            // Only the file-name part of localFileName is used, e.g. "x\y.txt" gives "y.txt".
            var desFile = System.IO.Path.GetFileName(localFileName);
            try
            {
                Log.Information("同步文件2 " + src);
                // The download goes to a ".cache" file next to the target and is decrypted into
                // place afterwards. A failed download is logged and handed on to the caller.
                await src.DownloadFileAsync(System.IO.Path.GetDirectoryName(dir), desFile + ".cache");
            }
            catch (Exception e)
            {
                   Log.Error(e, "DownloadFileAsync" + cosPath);
                   throw;
            }
            // Decryption looks for localDir + cosPath + ".cache", which is the downloaded file
            // when localFileName's file name matches cosPath's last segment; if nothing exists
            // there, this step is skipped and "OK" is still returned.
            var cache = localDir + cosPath + ".cache";
            var data = localDir + cosPath;
            if (System.IO.File.Exists(cache))
            {
                FileEncryptor.DecryptFile(cache, data, "cache");
                // The encrypted cache copy is removed after decryption, leaving only the decrypted
                // file at localDir + cosPath.
                System.IO.File.Delete(cache);
            }

            return "OK";
        }
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="cosPath"></param>
        /// <param name="localFileName"></param>
        /// <returns></returns>
        public static async Task<string> TransferDownloadObject(string cosPath,string localDir, string localFileName, string merchant_id)
        {
            BaseApiResult<CdnInfo> cos = QUATELOR_API_Client.GetCosWriteConfig();
            var manager = GetTransferManager(cos.Data.config);
            // The object key is the fullPathPrefix of the businessList entry with businessId
            // "knowledge", then "/", then cosPath with forward slashes. Such an entry must exist,
            // since FirstOrDefault yields null without one.
            var configPath = cos.Data.businessList.Where(x => x.businessId == "knowledge").FirstOrDefault().fullPathPrefix + @"/" + cosPath.Replace("\\", "/");
            var bucket = cos.Data.config.bucket;

            var dir = System.IO.Path.GetDirectoryName(localDir + cosPath);
            if (!System.IO.Directory.Exists(dir))
            {
                // The SDK writes to localDir + cosPath, so its parent folder is created first;
                // CreateDirectory also creates any missing ancestors.
                System.IO.Directory.CreateDirectory(dir);
            }

            // cosPath doubles as the local file name under localDir, so nested segments in cosPath
            // land in the folder created above.
            var downloadTask = new COSXML.Transfer.COSXMLDownloadTask(bucket, configPath, localDir, cosPath);

            downloadTask.progressCallback = new COSXML.Callback.OnProgressCallback((completed, total) =>
            {
                // Prints the percentage done, e.g. 512 of 1024 bytes prints "progress = 50%".
                Console.WriteLine(string.Format("progress = {0:##.##}%", completed * 100.0 / total));
            });

            try
            {
                COSXML.Transfer.COSXMLDownloadTask.DownloadTaskResult retResult = await manager.DownloadAsync(downloadTask);
                Console.WriteLine(retResult.GetResultInfo());
            }
            catch (COSXML.CosException.CosClientException e)
            {
                Console.WriteLine("CosClientException: " + e);
                // Both SDK exception kinds are printed and then rethrown unchanged, so the caller
                // sees the original exception.
                throw;
            }
            catch (COSXML.CosException.CosServerException e)
            {
                Console.WriteLine("CosServerException: " + e.GetInfo());
                throw;
            }

            // The eTag is discarded; a failed download has thrown above.
            return localDir + localFileName;
        }


        public static COSXML.CosXml GetCosXml(CdnConfig cdnConfig)
        {

            string region = cdnConfig.region;
            string secretId = cdnConfig.tmpSecretId;
            string secretKey = cdnConfig.tmpSecretKey;
            string token = cdnConfig.token;
            long expired = cdnConfig.expired;

            //创建 CosXmlConfig 对象
            COSXML.CosXmlConfig config = new COSXML.CosXmlConfig.Builder()
            .SetRegion(region)
            .Build();


            // The temporary id, key, expiry time and session token from CdnConfig are passed
            // together to the session credential provider.
            COSXML.Auth.QCloudCredentialProvider cosCredentialProvider = new COSXML.Auth.DefaultSessionQCloudCredentialProvider(secretId, secretKey, expired, token);
            // 初始化 COSXML 服务
            COSXML.CosXml cosXml = new COSXML.CosXmlServer(config, cosCredentialProvider);
            return cosXml;
        }

        public static COSXML.Transfer.TransferManager GetTransferManager(CdnConfig cdnConfig)
        {
            // A new CosXml client is built on every call; nothing is cached between transfers.
            var cosXml = GetCosXml(cdnConfig);

            // 初始化 TransferConfig
            var transferConfig = new COSXML.Transfer.TransferConfig();

            // 按照以下说明缩小分块： 如果文件大小大于此阈值，则将使用分块上传。 默认值为 5MB，取值范围2M -5G ，单位字节
            transferConfig.DivisionForUpload = 104857600;  // 设置大于 100 * 1024 * 1024 = 104857600 = 100MB 时使用分块上传

            // 按照以下说明设置分块的大小 ： 必须设置，最合理的值为2MB～100MB
            transferConfig.SliceSizeForUpload = 5242880;// 设置每块的大小 为 5242880 = 5 * 1024 * 1024 = 5MB，取值范围：2M - 5G ，单位字节

            //初始化 TransferManager
            var transferManager = new COSXML.Transfer.TransferManager(cosXml, transferConfig);
            return transferManager;
        }
        /// <summary>
        /// 单线程上传文件
        /// </summary>
        /// <param name="cosPathKey"></param>
        /// <param name="srcPath"></param>
        /// <returns></returns>
        public static async Task<bool> TransferUploadFile(string cosPathKey, string srcPath)
        {
            await semaphore.WaitAsync();
            try
            {
                Log.Information("开始上传=》" +cosPathKey);
                BaseApiResult<CdnInfo> cos = QUATELOR_API_Client.GetCosWriteConfig();
                var bucket = cos.Data.config.bucket;

                // Same key rule as TransferDownloadObject: "a\b.png" becomes the knowledge entry's
                // fullPathPrefix + "/a/b.png".
                var knowledgeBusiness = cos.Data.businessList.Where(x => x.businessId == "knowledge").FirstOrDefault();
                cosPathKey = knowledgeBusiness.fullPathPrefix + @"/" + cosPathKey.Replace("\\", "/");
                var transferManager = GetTransferManager(cos.Data.config);

                // 创建上传对象
                var uploadTask = new COSXML.Transfer.COSXMLUploadTask(bucket, cosPathKey);
                uploadTask.SetSrcPath(srcPath);
                uploadTask.progressCallback = new COSXML.Callback.OnProgressCallback((completed, total) =>
                {
                });

                COSXML.Transfer.COSXMLUploadTask.UploadTaskResult uploadResult = await transferManager.UploadAsync(uploadTask);
                Log.Information("上传成功=》" + cosPathKey);
                // The local source file is deleted only after a successful upload; on failure it
                // stays on disk.
                System.IO.File.Delete(srcPath);
                return true;
            }
            catch (Exception ex)
            {
                // Every failure, including the configuration fetch and a missing "knowledge"
                // entry, is logged and reported as false rather than thrown.
                Log.Error(ex, "CosException文件上传失败");
            }
            finally
            {
                // Released in finally so a failed upload doesn't keep the single slot taken and
                // block every later upload.
                semaphore.Release();

            }
            return false;

        }






    }





    /// <summary>
    /// Shape of the Data payload from GetCosWriteConfig; property names match the JSON keys as
    /// written, with no JsonProperty attributes.
    /// </summary>
    public class CdnInfo
    {
        public string id { get; set; }
        public string name { get; set; }
        public string supplier { get; set; }

        public List<CdnBusinessTag> businessList { get; set; }
        public CdnConfig config { get; set; }
    }

    public class CdnBusinessTag
    {

        public List<CdnTagInfo> tags { get; set; }
        public string businessId { get; set; }
        public string businessName { get; set; }
        public string pathPrefix { get; set; }
        public string fullPathPrefix { get; set; }
    }

    public class CdnTagInfo
    {
        public string key { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// Storage settings and temporary credentials: GetCosXml uses region, tmpSecretId,
    /// tmpSecretKey, token and expired, while bucket and readDomain address the objects.
    /// </summary>
    public class CdnConfig
    {
        public string appid { get; set; }
        public string region { get; set; }
        public string bucket { get; set; }
        public string writeDomain { get; set; }
        public string readDomain { get; set; }
        public string cdnDomain { get; set; }
        public string prefix { get; set; }
        public string token { get; set; }
        public string tmpSecretId { get; set; }
        public string tmpSecretKey { get; set; }
        public long expired { get; set; }
    }

}
