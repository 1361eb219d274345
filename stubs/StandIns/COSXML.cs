// Stand-in for the COS SDK (COSXML), which NuGet does not serve here: uploads and downloads of
// objects, only the members this program calls. The region handed to CosXmlConfig is taken as
// the address of the object store (the stub server's config sets it so); objects live at
// {region}/{bucket}/{key}, and writes carry the session token.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using COSXML.Auth;
using COSXML.CosException;

namespace COSXML
{
    public class CosXmlConfig
    {
        public string Region { get; private set; }

        public class Builder
        {
            string region;
            public Builder SetRegion(string region) { this.region = region; return this; }
            public CosXmlConfig Build() => new CosXmlConfig { Region = region };
        }
    }

    public interface CosXml
    {
        Task<HttpResponseMessage> SendAsync(HttpMethod method, string bucket, string key, HttpContent content);
    }

    public class CosXmlServer : CosXml
    {
        static readonly HttpClient client = new HttpClient();
        readonly CosXmlConfig config;
        readonly DefaultSessionQCloudCredentialProvider credentials;

        public CosXmlServer(CosXmlConfig config, QCloudCredentialProvider credentialProvider)
        {
            this.config = config;
            credentials = (DefaultSessionQCloudCredentialProvider)credentialProvider;
        }

        /// <summary>
        /// A failed connection gives CosClientException, a non-2xx answer CosServerException.
        /// </summary>
        public async Task<HttpResponseMessage> SendAsync(HttpMethod method, string bucket, string key, HttpContent content)
        {
            var request = new HttpRequestMessage(method, $"{config.Region.TrimEnd('/')}/{bucket}/{key.TrimStart('/')}") { Content = content };
            request.Headers.Add("x-cos-security-token", credentials.Token);
            HttpResponseMessage response;
            try
            {
                response = await client.SendAsync(request);
            }
            catch (HttpRequestException e)
            {
                throw new CosClientException(e.Message, e);
            }
            if (!response.IsSuccessStatusCode)
            {
                throw new CosServerException((int)response.StatusCode, await response.Content.ReadAsStringAsync());
            }
            return response;
        }
    }
}

namespace COSXML.Auth
{
    public abstract class QCloudCredentialProvider { }

    public class DefaultSessionQCloudCredentialProvider : QCloudCredentialProvider
    {
        /// <summary>
        /// The secret id, secret key and expiry are dropped, and only the token is kept and sent as
        /// a header. The COS SDK uses these values to sign each request.
        /// </summary>
        public DefaultSessionQCloudCredentialProvider(string secretId, string secretKey, long keyTimeEnd, string token)
        {
            Token = token;
        }

        public string Token { get; }
    }
}

namespace COSXML.Callback
{
    public delegate void OnProgressCallback(long completed, long total);
}

namespace COSXML.CosException
{
    public class CosClientException : Exception
    {
        public CosClientException(string message, Exception inner) : base(message, inner) { }
    }

    public class CosServerException : Exception
    {
        public CosServerException(int statusCode, string body) : base($"{statusCode} {body}")
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }
        public string GetInfo() => Message;
    }
}

namespace COSXML.Transfer
{
    public class TransferConfig
    {
        public long DivisionForUpload { get; set; }
        public long SliceSizeForUpload { get; set; }
    }

    public abstract class COSXMLTask
    {
        protected COSXMLTask(string bucket, string key) { Bucket = bucket; Key = key; }
        public string Bucket { get; }
        public string Key { get; }
        public Callback.OnProgressCallback progressCallback;
    }

    public class CosResult
    {
        public string eTag;
        public string GetResultInfo() => "eTag: " + eTag;
    }

    public class COSXMLDownloadTask : COSXMLTask
    {
        public COSXMLDownloadTask(string bucket, string key, string localDir, string localFileName) : base(bucket, key)
        {
            LocalPath = Path.Combine(localDir, localFileName);
        }

        public string LocalPath { get; }
        public class DownloadTaskResult : CosResult { }
    }

    public class COSXMLUploadTask : COSXMLTask
    {
        public COSXMLUploadTask(string bucket, string key) : base(bucket, key) { }
        public string SrcPath { get; private set; }
        public void SetSrcPath(string srcPath) { SrcPath = srcPath; }
        public class UploadTaskResult : CosResult { }
    }

    public class TransferManager
    {
        readonly CosXml cosXml;

        /// <summary>
        /// The transfer config is ignored here, whereas in the COS SDK its sizes decide when and
        /// how an upload is split into parts. This stub reads the whole file and sends it in one
        /// PUT.
        /// </summary>
        public TransferManager(CosXml cosXml, TransferConfig transferConfig)
        {
            this.cosXml = cosXml;
        }

        public async Task<COSXMLDownloadTask.DownloadTaskResult> DownloadAsync(COSXMLDownloadTask task)
        {
            var response = await cosXml.SendAsync(HttpMethod.Get, task.Bucket, task.Key, null);
            var body = await response.Content.ReadAsByteArrayAsync();
            Directory.CreateDirectory(Path.GetDirectoryName(task.LocalPath));
            await File.WriteAllBytesAsync(task.LocalPath, body);
            // Progress is reported once, after the whole body is written, rather than as bytes
            // arrive as in the SDK.
            task.progressCallback?.Invoke(body.Length, body.Length);
            return new COSXMLDownloadTask.DownloadTaskResult { eTag = response.Headers.ETag?.Tag };
        }

        public async Task<COSXMLUploadTask.UploadTaskResult> UploadAsync(COSXMLUploadTask task)
        {
            var body = await File.ReadAllBytesAsync(task.SrcPath);
            var response = await cosXml.SendAsync(HttpMethod.Put, task.Bucket, task.Key, new ByteArrayContent(body));
            task.progressCallback?.Invoke(body.Length, body.Length);
            return new COSXMLUploadTask.UploadTaskResult { eTag = response.Headers.ETag?.Tag };
        }
    }
}
