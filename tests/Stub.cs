using Britelix.Applications.QuickReply;
using Britelix.Core;
using Britelix.Main;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Britelix.Tests
{
    /// <summary>
    /// Once a run: a fresh GlobalApp.BaseDirectory and logging as the program starts them, and the
    /// stub server on 127.0.0.1 with AppConfig's cached addresses pointed at it.
    /// </summary>
    public static class Stub
    {
        public static readonly string Url;
        static readonly HttpClient http = new HttpClient();

        static Stub()
        {
            GlobalApp.BaseDirectory = NewFolder() + "/";
            SerilogHelper.InitLog();

            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "KuaiHuiZhuShou.slnx"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            var configuration = typeof(Stub).Assembly.GetCustomAttribute<AssemblyConfigurationAttribute>().Configuration;
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = Process.Start(new ProcessStartInfo("dotnet", $"\"{root}/stubs/StubServer/bin/{configuration}/net10.0/StubServer.dll\" --urls {Url}") { RedirectStandardOutput = true });
            // Its request log is read and dropped, so a full pipe never stalls the server.
            server.BeginOutputReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Kill(true);
            for (var i = 0; !Answers(); i++)
            {
                if (i == 100) throw new Exception("stub server did not start");
                Thread.Sleep(200);
            }

            var urls = new CacheSysUrlDto { LoginUrl = Url + "/login", QuatelorServerUrl = Url, AuthServerUrl = Url, CheckUpdateUrl = Url + "/update.xml" };
            typeof(AppConfig).GetProperty("_ServiceUrl", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, urls);
        }

        /// <summary>
        /// Runs the set-up above before the first test.
        /// </summary>
        [ModuleInitializer]
        internal static void Start()
        {
        }

        static bool Answers()
        {
            try { return http.GetAsync(Url + "/update.xml").Result.IsSuccessStatusCode; }
            catch (AggregateException) { return false; }
        }

        /// <summary>
        /// Signs in on the stub as the sign-in page does and keeps the token as the bridge's Login does.
        /// </summary>
        public static string Login(string name = "测试用户")
        {
            var body = new StringContent(JsonConvert.SerializeObject(new { name }), Encoding.UTF8, "application/json");
            var token = JsonConvert.DeserializeObject<TokenData>(http.PostAsync(Url + "/token", body).Result.Content.ReadAsStringAsync().Result);
            UserInfoHelp.SetToken(token);
            return token.access_token;
        }

        /// <summary>
        /// Uploads the text under the knowledge prefix and gives its read address.
        /// </summary>
        public static string Upload(string key, string text)
        {
            Login();
            Assert.True(TencentCloudHelper.TransferUploadFile(key, NewFile(text)).Result);
            return TencentCloudHelper.cdnReadDomain + "/Y3_1001/1001_1001/knowledge/" + key;
        }

        public static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "kuaihui-tests", Guid.NewGuid().ToString("N"))).FullName;
        }

        public static string NewFile(string text)
        {
            var path = Path.Combine(NewFolder(), "file.txt");
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// The log files whose names start so, read while the logger holds them open.
        /// </summary>
        public static string ReadLog(string prefix)
        {
            return string.Concat(Directory.GetFiles(GlobalApp.BaseDirectory + "logs", prefix + "*.txt").Select(file =>
            {
                using var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                return reader.ReadToEnd();
            }));
        }
    }
}
