/*
 * Keeps the user's settings in a lazily loaded static MainConfigCache, stored through FileCache
 * under the name "config", and builds the adsorption item list. GetAdsorptionItemSettingAsync
 * loads that list from a remote JSON file and falls back to a resource embedded in the assembly.
 * It then copies each item's saved OpenAdsorption flag from Config. SaveChange writes the
 * in-memory object back to disk.
 */
using Flurl;
using Flurl.Http;
using HandyControl.Controls;
using Britelix.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Win.Desktop.WPF;

namespace Britelix.Main
{
    /// <summary>
    /// 配置文件
    /// </summary>
    public class MainConfig
    {
        public static MainConfigCache _Config { get; set; }
        /// <summary>
        /// 获取客户端对应的配置信息
        /// </summary>
        /// <returns></returns>
        public static MainConfigCache Config
        {
            get
            {
                // The file is read only on first access, and later reads return the same object.
                // Changes therefore reach disk only after SaveChange. A missing file yields a new
                // object whose Adsorption is null.
                if (MainConfig._Config == null)
                {
                    FileCache<MainConfigCache> cache = new FileCache<MainConfigCache>("config");
                    _Config = cache.GetCache() ?? new MainConfigCache();
                }
                return MainConfig._Config;
            }

        }
        public static void SaveChange()
        {
            FileCache<MainConfigCache> cache = new FileCache<MainConfigCache>("config");
            // Writes whatever _Config holds, which is null if Config was never read and _Config
            // was never set.
            cache.SetCache(_Config);
        }

        public static async Task<List<AdsorptionItem>> GetAdsorptionItemSettingAsync()
        {
            List<AdsorptionItem> Adsorption = null;
            // Any failure of the request or of JSON parsing is swallowed and leads to the embedded
            // fallback.
            try
            {
                Adsorption = await "https://assets.example"
                    .AppendPathSegment("/DORMEZO/AdsorptionItem.json")
                    .GetJsonAsync<List<AdsorptionItem>>();
            }
            catch (Exception)
            {
            }
            if (Adsorption == null)
            {
                var resourceName = "Britelix.Main.AdsorptionItem.json";
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                {
                    if (stream == null)
                    {
                        // If neither the remote file nor the embedded resource is available, the
                        // caller receives null.
                        return null;
                    }
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        Adsorption = JsonConvert.DeserializeObject<List<AdsorptionItem>>(await reader.ReadToEndAsync());
                    }
                }
            }
            if (Config.Adsorption != null)
            {
                // Saved choices are matched by Id. If item 3 loads with OpenAdsorption true and
                // saved item 3 has false, item 3 is returned with false. Items with no saved match
                // keep their loaded value, and for duplicate saved Ids the first one wins.
                foreach (var item in Adsorption)
                {
                    var saved = Config.Adsorption.Where(x => x.Id == item.Id).FirstOrDefault();
                    if (saved != null)
                    {
                        item.OpenAdsorption = saved.OpenAdsorption;
                    }
                }
            }
            return Adsorption;
        }
    }

    public class MainConfigCache
    {
        public List<AdsorptionItem> Adsorption { get; set; }
    }
}
