/*
 * Calls the knowledge endpoints under AppConfig.ServiceUrl.QuatelorServerUrl and defines the JSON
 * shapes they send and receive. Each method creates its own HttpClient, takes the current token
 * from UserInfoHelp and adds it as a Bearer authorization header. It then posts a JSON body
 * synchronously through PostJson, which throws on non-success statuses. Only GetUserInfo guards
 * against an empty token and turns every failure into a result with Code -1; the other methods let
 * exceptions reach the caller. RefreshLoginName uses GetUserInfo to update GlobalApp.LoginName.
 */
using Britelix.Applications.QuickReply.FileManage;
using Britelix.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using System.Net.Http;
using System.Security.Cryptography.X509Certificates;

namespace Britelix.Applications.QuickReply
{
    public class QUATELOR_API_Client
    {

        /// <summary>
        /// The request runs synchronously before the first await, so the caller's thread blocks for
        /// up to the request timeout; the name changes only when Code is 0.
        /// </summary>
        public async static void RefreshLoginName()
        {
            var data = GetUserInfo();
            if (data.Code == 0)
            {
                // Falls back to an empty string when Data is missing or has no k_name, so
                // LoginName is not set to null here.
                GlobalApp.LoginName = data.Data?.k_name ?? "";
                await Task.Delay(1);
            }
        }

        public static BaseApiResult<UserInfo> GetUserInfo()
        {
            try
            {
                using (var client = new HttpClient())
                {
                    Dictionary<string, string> headers = new Dictionary<string, string>();

                    var token = UserInfoHelp.Token();
                    if (string.IsNullOrEmpty(token))
                    {
                        // An empty or missing token short-circuits with Code -1 without contacting
                        // the server.
                        return new BaseApiResult<UserInfo>() { Code = -1 };
                    }
                    headers.Add("authorization", "Bearer " + token);

                    // The body is null, which Newtonsoft serializes as the JSON text null; the
                    // timeout stays at PostJson's default of 10 seconds.
                    return client.PostJson<BaseApiResult<UserInfo>>($"{AppConfig.ServiceUrl.QuatelorServerUrl}/knowledge/users/GetUserInfo", null, headers);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including non-success statuses, timeouts and bad JSON, is flattened
                // to Code -1 with no message, so callers can't tell a rejected token from a
                // network error.
                return new BaseApiResult<UserInfo>() { Code = -1 };
            }
        }

        public static BaseApiResult SaveSharePacket(SaveSharePacketInput input)
        {
            using (var client = new HttpClient())
            {
                Dictionary<string, string> headers = new Dictionary<string, string>();
                var token = UserInfoHelp.Token();
                // Unlike GetUserInfo there is no empty-token check: an empty token still sends
                // "Bearer " and the server's response decides the outcome.
                headers.Add("authorization", "Bearer " + token);
                // The non-generic BaseApiResult is used, so the response's data value must fit a
                // string property for deserialization to succeed.
                return client.PostJson<BaseApiResult>($"{AppConfig.ServiceUrl.QuatelorServerUrl}/knowledge/share/SaveSharePacket", input, headers);
            }

        }

        public static BaseApiResult GetSharePacketPwd(string md5)
        {
            using (var client = new HttpClient())
            {
                // The anonymous object serializes to {"md5": ...}, with the parameter name as the
                // key.
                var body = new { md5 };
                Dictionary<string, string> headers = new Dictionary<string, string>();
                var token = UserInfoHelp.Token();
                headers.Add("authorization", "Bearer " + token);
                return client.PostJson<BaseApiResult>($"{AppConfig.ServiceUrl.QuatelorServerUrl}/knowledge/share/GetSharePacketPwd", body, headers);
            }

        }


        public static BaseApiResult<List<PacketVer>> UpdatePacketAsync(List<PacketInput> inputs)
        {
            using (var client = new HttpClient())
            {
                Dictionary<string, string> headers = new Dictionary<string, string>();
                var token = UserInfoHelp.Token();
                headers.Add("authorization", "Bearer " + token);

                // The list is posted as a bare JSON array of PacketInput objects, each using the
                // snake_case names from its JsonProperty attributes.
                return client.PostJson<BaseApiResult<List<PacketVer>>>($"{AppConfig.ServiceUrl.QuatelorServerUrl}/knowledge/Category/UpdatePacketAsync", inputs, headers);
            }

        }

        public static BaseApiResult<List<PacketInput>> GetCategoryPacketInfo(List<int> category_ids)
        {
            using (var client = new HttpClient())
            {
                // Sent as {"category_ids": [...]}; the parameter name becomes the JSON key.
                var body = new { category_ids };
                Dictionary<string, string> headers = new Dictionary<string, string>();
                var token = UserInfoHelp.Token();
                headers.Add("authorization", "Bearer " + token);

                return client.PostJson<BaseApiResult<List<PacketInput>>>($"{AppConfig.ServiceUrl.QuatelorServerUrl}/knowledge/Category/GetCategoryPacketInfoAsync", body, headers);
            }

        }


        public static BaseApiResult<List<PacketInput>> GetCategoryPacketInfo()
        {
            using (var client = new HttpClient())
            {
                // Same endpoint as the overload above, with category_ids set to an empty array,
                // [], instead of a caller's list.
                var body = new { category_ids = new List<int>() };
                Dictionary<string, string> headers = new Dictionary<string, string>();
                var token = UserInfoHelp.Token();
                headers.Add("authorization", "Bearer " + token);
                return client.PostJson<BaseApiResult<List<PacketInput>>>($"{AppConfig.ServiceUrl.QuatelorServerUrl}/knowledge/Category/GetCategoryPacketInfoAsync", body, headers);
            }

        }

        public static BaseApiResult<CdnInfo> GetCosWriteConfig()
        {

            // The client takes ownership of this handler through this constructor, so disposing
            // the client also disposes the handler.
            var handler = new HttpClientHandler();
            using (var client = new HttpClient(handler))
            {
                // An empty anonymous object serializes to {}, so the request still carries a JSON
                // body.
                var body = new { };
                Dictionary<string, string> headers = new Dictionary<string, string>();
                var token = UserInfoHelp.Token();
                headers.Add("authorization", "Bearer " + token);
                return client.PostJson<BaseApiResult<CdnInfo>>($"{AppConfig.ServiceUrl.QuatelorServerUrl}/knowledge/Users/GetCosWriteConfig", body, headers);
            }
        }
    }

    public class SaveSharePacketInput
    {
        /// <summary>
        /// JsonProperty attributes map these PascalCase properties to the snake_case keys of the
        /// request body.
        /// </summary>
        [JsonProperty("packet_md5")]
        public string PacketMd5 { get; set; }
        [JsonProperty("packet_pwd")]
        public string PacketPwd { get; set; }
        [JsonProperty("share_log_id")]
        public long ShareLogId { get; set; }
        /// <summary>
        /// Nullable, so an unset value is sent as null rather than 0.
        /// </summary>
        [JsonProperty("share_categroy_id")]
        public int? ShareCategroyId { get; set; }
    }

    public class PacketInput
    {
        [JsonProperty("c_id")]
        public int CID { get; set; }
        /// <summary>
        /// 文件压缩包路径
        /// </summary>
        [JsonProperty("packet_path")]
        public string PacketPath { get; set; }
        /// <summary>
        /// MD5
        /// </summary>
        [JsonProperty("packet_md5")]
        public string PacketMD5 { get; set; }
        /// <summary>
        /// 分享密码
        /// </summary>
        [JsonProperty("packet_pwd")]
        public string PacketPWD { get; set; }
        /// <summary>
        /// c_version is sent here and comes back per category in PacketVer from UpdatePacketAsync.
        /// </summary>
        [JsonProperty("c_version")]
        public int Version { get; set; }

        [JsonProperty("packet_size")]
        public long PacketSize { get; set; }
    }

    /// <summary>
    /// Without JsonProperty attributes, Newtonsoft matches Code, Message and Data to response keys
    /// case-insensitively, so code, message and data also bind.
    /// </summary>
    public class BaseApiResult
    {
        /// <summary>
        /// 状态码
        /// </summary>
        public int Code { get; set; }
        /// <summary>
        /// 提示信息
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// 数据内容
        /// </summary>
        public string Data { get; set; }
    }

    public class PacketVer
    {
        [JsonProperty("c_id")]
        public int CID { get; set; }
        [JsonProperty("c_version")]
        public int Version { get; set; }
    }

    public class UserInfo
    {
        [JsonProperty("k_name")]
        public string k_name { get; set; }
        [JsonProperty("mobile")]
        public string mobile { get; set; }

    }
    /// <summary>
    /// Generic form used when the payload is a structured object, e.g.
    /// BaseApiResult&lt;UserInfo&gt; for GetUserInfo.
    /// </summary>
    public class BaseApiResult<T>
    {
        /// <summary>
        /// 状态码
        /// </summary>
        public int Code { get; set; }
        /// <summary>
        /// 提示信息
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// 数据内容
        /// </summary>
        public T Data { get; set; }
    }



}
