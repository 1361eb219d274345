using Britelix.Main;
using System;

namespace Britelix.Applications.QuickReply
{
    /// <summary>
    /// 用户信息缓存: the CacheData kept in userinfo.data under GlobalApp.BaseDirectory, read
    /// anew on each call.
    /// </summary>
    public static class UserInfoHelp
    {
        static readonly FileCache<CacheData> cache = new FileCache<CacheData>("userinfo");

        public static CacheData Get()
        {
            return cache.GetCache() ?? new CacheData();
        }

        public static void Save(CacheData data)
        {
            cache.SetCache(data);
        }

        /// <summary>
        /// The access token, empty when there is none.
        /// </summary>
        public static string Token()
        {
            return Get().TokenData?.access_token ?? "";
        }

        /// <summary>
        /// Reads the cache, changes it and writes it back.
        /// </summary>
        static void Update(Action<CacheData> change)
        {
            var data = Get();
            change(data);
            Save(data);
        }

        public static void SetToken(TokenData tokenData)
        {
            Update(data => data.TokenData = tokenData);
        }

        public static string GetMainHandle()
        {
            return Get().MainHandle;
        }

        public static void SetMainHandle(string handle)
        {
            Update(data => data.MainHandle = handle);
        }

        public static int GetWidth()
        {
            return Get().LeftBoxWidth;
        }

        public static void SetWidth(int width)
        {
            Update(data => data.LeftBoxWidth = width);
        }
    }
}
