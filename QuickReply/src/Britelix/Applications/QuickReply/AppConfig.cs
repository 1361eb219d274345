/*
 * Resolves the environment name and service URLs from the machine-level BRITELIX_ENV variable. An
 * unset, empty or "Pro" value maps to the built-in production settings, and "Test" maps to the
 * built-in test settings. Any other value loads Sys.<env>.json from the application base
 * directory; if that file is missing, a message box is shown and the process exits. GetCache
 * builds a new result on every call, so IsPro and EnvName re-read the variable, and possibly the
 * file, each time. ServiceUrl keeps the first URL set it gets.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http.Headers;
using System.Windows;

namespace Britelix.Applications.QuickReply
{
    public static class AppConfig
    {
        static CacheAppConfigRoot GetCache()
        {
            // Only the Machine scope is read, so a user-level or process-level BRITELIX_ENV has no
            // effect here.
            var env = Environment.GetEnvironmentVariable("BRITELIX_ENV", EnvironmentVariableTarget.Machine);
            var filename = "Sys.json";
            // An unset or empty variable falls back to production rather than failing.
            if (string.IsNullOrEmpty(env) || env == "Pro")
            {
                return GetProAppConfig();
            }
            else if (env == "Test")
            {
                return GetTestAppConfig();
            }
            else
            {
                // For example, the value "Dev" gives "Sys.Dev.json", appended directly to
                // BaseDirectory.
                filename = "Sys." + env + ".json";
                var filepath = AppDomain.CurrentDomain.BaseDirectory + filename;
                if (File.Exists(filepath)) { 
                    var json = File.ReadAllText(filepath);
                    var body = Newtonsoft.Json.JsonConvert.DeserializeObject<CacheAppConfigRoot>(json);
                    // Env is always taken from the variable, overriding any Env stored in the
                    // file.
                    body.Env = env;
                    return body;
                }
                else
                {
                    MessageBox.Show("配置文件不存在【"+env+"】");
                    // Exit ends the process, so the null return exists only to satisfy the
                    // compiler.
                    Environment.Exit(0);
                    return null;
                }
            }
        }

        public static bool IsPro()
        {
            return GetCache().Env == "Pro";
        }

        public static string EnvName() { 
            return GetCache().Env;
        }

        static CacheAppConfigRoot GetProAppConfig()
        {
            var model = new CacheAppConfigRoot();
            model.Env = "Pro";
            model.ServiceUrl = new CacheSysUrlDto();
            model.ServiceUrl.LoginUrl = "https://sso.service.example/applogin?v=2";
            model.ServiceUrl.QuatelorServerUrl = "https://api.service.example";
            model.ServiceUrl.QuatelorWebUrl = "http://local.app.example";
            model.ServiceUrl.AuthServerUrl = "https://console.service.example";
            model.ServiceUrl.CheckUpdateUrl = "https://updates.service.example/Y3DK/update.xml";
             
            return model;
        }
        static CacheAppConfigRoot GetTestAppConfig()
        {
            var model = new CacheAppConfigRoot();
            model.Env = "Test";
            model.ServiceUrl = new CacheSysUrlDto();
            model.ServiceUrl.LoginUrl = "https://sso.test-service.example/AppLogin?v=2";
            model.ServiceUrl.QuatelorServerUrl = "http://kftest2.test-service.example:5090";
            model.ServiceUrl.QuatelorWebUrl = "http://local.app.example";
            model.ServiceUrl.AuthServerUrl = "https://api.test-service.example/console";
            model.ServiceUrl.CheckUpdateUrl = "https://updates.service.example/Y3DK/update.xml"; 

            return model;
        }

        static CacheSysUrlDto _ServiceUrl { get; set; }
        /// <summary>
        /// The first access fixes the URLs for the process lifetime, so later changes to the
        /// variable or file are not seen.
        /// </summary>
        public static CacheSysUrlDto ServiceUrl => _ServiceUrl = _ServiceUrl ?? GetCache().ServiceUrl;
    }


    public class CacheAppConfigRoot
    {
        public string Env { get; set; }
        public CacheSysUrlDto ServiceUrl { get; set; }
    }

    public class CacheSysUrlDto
    {
        public string LoginUrl { get; set; }
        public string QuatelorServerUrl { get; set; }
        public string QuatelorWebUrl { get; set; }
        public string AuthServerUrl { get; set; }
        public string CheckUpdateUrl { get; set; }
    }
}
