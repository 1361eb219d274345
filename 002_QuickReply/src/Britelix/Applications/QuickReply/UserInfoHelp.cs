using Britelix.Main;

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

        public static void SetToken(TokenData tokenData)
        {
            var data = Get();
            data.TokenData = tokenData;
            Save(data);
        }

        public static string GetMainHandle()
        {
            return Get().MainHandle;
        }

        public static void SetMainHandle(string handle)
        {
            var data = Get();
            data.MainHandle = handle;
            Save(data);
        }

        public static int GetWidth()
        {
            return Get().LeftBoxWidth;
        }

        public static void SetWidth(int width)
        {
            var data = Get();
            data.LeftBoxWidth = width;
            Save(data);
        }
    }
}
