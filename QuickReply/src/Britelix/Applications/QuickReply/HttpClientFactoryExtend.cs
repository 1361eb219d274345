/*
 * Extension methods that send HTTP GET or JSON POST requests and turn the response into a string
 * or a deserialized object. The IHttpClientFactory overloads only create a client and forward to
 * the HttpClient overloads. Those set the client's Timeout from a seconds value, send the request
 * and read the body as text, then either deserialize it with Newtonsoft.Json or throw with the
 * status code and body. PostJson is the blocking variant: it sends synchronously and reads the
 * body through InvokeAsyncMethod, bounded by the same timeout converted to milliseconds. The
 * string-returning GET hands back the body whatever the status.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Britelix.Applications.QuickReply
{
    /// <summary>
    /// 拓展方法
    /// </summary>
    public static class HttpClientFactoryExtend
    {
        /// <summary>
        /// 发送异步post Json请求
        /// </summary>
        /// <typeparam name="TResult">返回值类型</typeparam>
        /// <param name="url">请求地址</param>
        /// <param name="data">传递参数</param>
        /// <param name="timeOut">默认是10秒</param>
        /// <returns></returns>
        public static Task<TResult> PostJsonAsync<TResult>(this IHttpClientFactory httpClientFactory, string url, object data, int timeOut = 10)
        {
            // 获取链接
            var client = httpClientFactory.CreateClient();
            // Passes null for the headers, so this factory overload sends no extra request
            // headers; timeOut stays in seconds.
            return client.PostJsonAsync<TResult>(url, data, null ,timeOut);
        }

        public static Task<TResult> GetJsonAsync<TResult>(this IHttpClientFactory httpClientFactory, string url, int timeOut = 10)
        {
            // 获取链接
            var client = httpClientFactory.CreateClient();
            // Forwards to the HttpClient overload below, which throws when the response status is
            // not a success code.
            return client.GetJsonAsync<TResult>(url, timeOut);
        }

        /// <summary>
        /// 发送异步get Json请求
        /// </summary>
        /// <typeparam name="TResult">返回值类型</typeparam>
        /// <param name="url">请求地址</param>
        /// <param name="timeOut">默认是10秒</param>
        /// <returns></returns>
        public static async Task<TResult> GetJsonAsync<TResult>(this HttpClient client, string url, int timeOut = 10)
        {
            // 要发送的请求 返回结果
            HttpRequestMessage requestMessages = new HttpRequestMessage(HttpMethod.Get, url);

            // 设置请求的超时时间
            client.Timeout = TimeSpan.FromSeconds(timeOut);
            // 发送请求并拿到响应结果
            var response = await client.SendAsync(requestMessages);

            // The body is read before the status check so that a failed response can put the
            // server's text into the exception message.
            var result = await response.Content.ReadAsStringAsync();

            // 判断响应是不是200成功状态值
            if (response.IsSuccessStatusCode)
            {
                // The JSON literal null deserializes to default(TResult) instead of throwing.
                return JsonConvert.DeserializeObject<TResult>(result);
            }
            else
            {
                // Non-success statuses become a plain Exception whose message holds the numeric
                // code and the raw body, for example 404 and the server's error text, so callers
                // can't tell it apart from other failures by type.
                throw new Exception($"请求响应：{(int)response.StatusCode}，返回：{result}");
            }
        }

        /// <summary>
        /// 发送异步get请求，返回字符串
        /// </summary>
        /// <param name="url">请求地址</param>
        /// <param name="timeOut">默认是10秒</param>
        /// <returns></returns>
        public static async Task<string> GetStringAsync(this HttpClient client, string url, int timeOut = 10)
        {
            // 要发送的请求 返回结果
            HttpRequestMessage requestMessages = new HttpRequestMessage(HttpMethod.Get, url);

            // 设置请求的超时时间
            client.Timeout = TimeSpan.FromSeconds(timeOut);
            // 发送请求并拿到响应结果
            var response = await client.SendAsync(requestMessages);

            // No status check here: a 500 response still returns its body as a normal string, so
            // callers must judge the content themselves.
            return await response.Content.ReadAsStringAsync();

        }
        /// <summary>
        /// 发送异步get请求，返回字符串
        /// </summary>
        /// <typeparam name="TResult">返回值类型</typeparam>
        /// <param name="url">请求地址</param>
        /// <param name="timeOut">默认是10秒</param>
        /// <returns></returns>
        public static Task<string> GetStringAsync<TResult>(this IHttpClientFactory httpClientFactory, string url, int timeOut = 10)
        {
            // 获取链接
            var client = httpClientFactory.CreateClient();
            // Forwards to the string overload, so the body comes back whatever the status code.
            return client.GetStringAsync( url, timeOut);
        }

        /// <summary>
        /// 发送异步post Json请求
        /// </summary>
        /// <typeparam name="TResult">返回值类型</typeparam>
        /// <param name="url">请求地址</param>
        /// <param name="data">传递参数</param>
        /// <param name="timeOut">默认是10秒</param>
        /// <returns></returns>
        public static async Task<TResult> PostJsonAsync<TResult>(this HttpClient client, string url, object data, Dictionary<string, string> Headers = null, int timeOut = 10)
        {
            // 设置请求的超时时间
            client.Timeout = TimeSpan.FromSeconds(timeOut);
            
            // 要发送的请求
            HttpRequestMessage requestMessages = new HttpRequestMessage(HttpMethod.Post, url);
            // 具体操作需求
            if (Headers != null)
            {
                // 添加请求头
                foreach (var kv in Headers)
                {
                    // Headers.Add validates the name against request headers, so a content header
                    // such as Content-Type passed here throws; the content type comes from the
                    // StringContent below.
                    requestMessages.Headers.Add(kv.Key, kv.Value);
                }
            }
            // 设置请求内容 返回结果
            requestMessages.Content = new StringContent(JsonConvert.SerializeObject(data), encoding: Encoding.UTF8, mediaType: "application/json");

            // 发送请求并拿到响应结果
            var response = await client.SendAsync(requestMessages);

            var result = await response.Content.ReadAsStringAsync();

            // 判断响应是不是200成功状态值
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<TResult>(result);
            }
            else
            {
                throw new Exception($"请求响应：{(int)response.StatusCode}，返回：{result}");
            }
        }

        /// <summary>
        /// 发送同步post Json请求
        /// </summary>
        /// <typeparam name="TResult">返回值类型</typeparam>
        /// <param name="url">请求地址</param>
        /// <param name="data">传递参数</param>
        /// <param name="timeOut">默认是10秒</param>
        /// <returns></returns>
        public static TResult PostJson<TResult>(this HttpClient client, string url, object data, Dictionary<string, string> Headers = null, int timeOut = 10)
        {
            // 设置请求的超时时间
            client.Timeout = TimeSpan.FromSeconds(timeOut);

            // 要发送的请求
            HttpRequestMessage requestMessages = new HttpRequestMessage(HttpMethod.Post, url);
            // 具体操作需求
            if (Headers != null)
            {
                // 添加请求头
                foreach (var kv in Headers)
                {
                    requestMessages.Headers.Add(kv.Key, kv.Value);
                }
            }
            // 设置请求内容 返回结果
            requestMessages.Content = new StringContent(JsonConvert.SerializeObject(data), encoding: Encoding.UTF8, mediaType: "application/json");

            // 发送请求并拿到响应结果
            var response = client.Send(requestMessages);

            (bool success, string result) = InvokeAsyncMethod(() => response.Content.ReadAsStringAsync(), timeOut * 1000);
            // 判断响应是不是200成功状态值
            if (success && response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<TResult>(result);
            }
            else
            {
                // A body read that misses the timeout reaches here with result null, so the
                // message shows the status code followed by empty body text.
                throw new Exception($"请求响应：{(int)response.StatusCode}，返回：{result}");
            }
        }
        /// <summary>
        /// Runs an async delegate on the thread pool and blocks until it finishes. The timeout is
        /// in milliseconds.
        /// </summary>
        public static (bool success, T data) InvokeAsyncMethod<T>(Func<Task<T>> func, int timeout)
        {
            // Task.Run moves the delegate onto the thread pool, so the blocking Wait below does
            // not depend on the calling thread to resume the async read.
            Task<T> task = Task.Run(async () => await func());

            // With PostJson's default of 10 seconds this waits 10 × 1000 = 10000 ms. Wait returns
            // false when the time runs out while the task keeps running in the background; if the
            // task faulted first, Wait throws an AggregateException instead of returning.
            bool completedInTime = task.Wait(timeout);

            if (completedInTime)
            {
                T result = task.Result;
                return (true, result);
            }

            // A timeout is reported as (false, default(T)), e.g. (false, null) for a string.
            return (false, default(T));
        }


    }
}
