/*
 * Data carriers for a message request. PostMessageDto bundles an action, a URL, content, raw JSON,
 * login tokens and the current knowledge-base data, whose messages each carry a type, md5,
 * content, extension and local path. No behavior is defined, and lists stay null unless assigned.
 */
using System;
using System.Collections.Generic;

namespace Britelix.Applications.QuickReply.Models
{
    public class PostMessageDto
    {
        /// <summary>
        /// 动作
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// 请求地址
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 请求内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Json数据
        /// </summary>
        public string JsonData { get; set; }

        /// <summary>
        /// 登录数据
        /// </summary>
        public LoginData LoginData { get; set; }

        /// <summary>
        /// 当前知识库的数据
        /// </summary>
        public PostKnowledgeData Data { get; set; }
    }

    public class PostKnowledgeData
    {
        public string knowledgeId { get; set; }

        public bool IsSend { get; set; }
        /// <summary>
        /// Null until assigned, so readers must check before iterating.
        /// </summary>
        public List<MessageDto> messagesData { get; set; }
    }

    public class UserConfig
    {
        /// <summary>
        /// Holds the whole user configuration as one string rather than as structured fields.
        /// </summary>
        public string userConfig { get; set; }
    }

    public class MessageDto
    {
        public string type { get; set; }
        /// <summary>
        /// Only stored as a string; no hashing is done in these classes.
        /// </summary>
        public string md5 { get; set; }
        public string content { get; set; }
        public string extension { get; set; }
        public string localPath { get; set; }
    }

    public class LoginData
    {
        /// <summary>
        /// 接口请求Token
        /// </summary>
        public string access_token { get; set; }

        /// <summary>
        /// 接口请求Token的有效期
        /// </summary>
        public int expires_in { get; set; }

        /// <summary>
        /// 刷新token
        /// </summary>
        public string refresh_token { get; set; }

        public string scope { get; set; }
    }
}
