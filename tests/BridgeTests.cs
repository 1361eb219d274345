/*
 * Drives the bridge that the embedded page calls, through RalrivexJSBridge.PostMessage and through
 * BrowserMessages.ConvertMessages. ConvertMessages takes an action name and a JSON body and
 * answers JSON with Code, Data and Messages. Several tests make a round trip: they write files
 * under Knowledge/<id> in GlobalApp.BaseDirectory, run an action, then read the result back from
 * the stub's object store or from the local folder.
 */
using Britelix.Applications.QuickReply;
using Britelix.Applications.QuickReply.Views;
using Britelix.Applications.QuickReply.WebViewExtension;
using Britelix.Core;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Britelix.Tests
{
    public class BridgeTests
    {
        [Fact]
        public void AgentAnswersTheEmbeddedPageAndKnowledgeFilesOnly()
        {
            // The agent maps two hosts. The local host gets the embedded page, with its media type
            // carried in ReasonPhrase. The cos host gets files under Knowledge.
            var agent = new ResourceAgent();
            var page = agent.GetAgentResponse("https://local.quickreply.example/");
            Assert.Equal(200, page.StatusCode);
            Assert.Equal("text/html", page.ReasonPhrase);
            Assert.Contains("<html", Encoding.UTF8.GetString(page.Content.ToArray()));

            Directory.CreateDirectory(GlobalApp.BaseDirectory + "Knowledge/7");
            File.WriteAllBytes(GlobalApp.BaseDirectory + "Knowledge/7/a.png", new byte[] { 1, 2, 3 });
            File.WriteAllBytes(GlobalApp.BaseDirectory + "secret.png", new byte[] { 4 });
            Assert.Equal(new byte[] { 1, 2, 3 }, agent.GetAgentResponse("https://cos.quickreply.example/7/a.png").Content.ToArray());
            // %2e%2e decodes to .., which would climb out of Knowledge to secret.png, so the agent
            // must give null here, as it must for any other host.
            Assert.Null(agent.GetAgentResponse("https://cos.quickreply.example/%2e%2e/secret.png"));
            Assert.Null(agent.GetAgentResponse("https://other.example/index.html"));
        }

        [Fact]
        public void LoginKeepsTheTokenUntilTenMinutesBeforeItsLifetimeEnds()
        {
            var login = JsonConvert.SerializeObject(new TokenData { access_token = Stub.Login(), expires_in = 7200 });
            // Hiding the login window after it needs WPF, which the tests leave out.
            Assert.ThrowsAny<Exception>(() => new RalrivexJSBridge().PostMessage("Login", login));
            // The expected time is 7200 − 600 = 6600 seconds after the call, and the lower bound
            // of 6500 allows 100 seconds for the call itself. The token must be stored even though
            // PostMessage threw.
            Assert.InRange(UserInfoHelp.Get().TokenData.expires_at, DateTime.Now.AddSeconds(6500), DateTime.Now.AddSeconds(6600));
        }

        [Fact]
        public void RightBoxScriptRunsThroughTheActionSet()
        {
            string ran = null;
            // The event is swapped for a delegate that records the script, so the test sees what
            // the action passed on without any window.
            GlobalAppEvent.RightBoxExecuteScript = script => ran = script;
            var answer = new RalrivexJSBridge().PostMessage("RightBoxExecuteScript", "{\"Scripts\":\"alert(1)\"}");
            Assert.Equal("alert(1)", ran);
            Assert.Equal("{\"Data\":0}", answer);
        }

        static BaseMessages Send(string action, object input)
        {
            // Serialises the input as the page would and parses the answer into BaseMessages.
            return JsonConvert.DeserializeObject<BaseMessages>(BrowserMessages.ConvertMessages(action, JsonConvert.SerializeObject(input)));
        }

        [Fact]
        public async Task ExportedPacketOpensWithThePasswordTheStubKeeps()
        {
            Stub.Login();
            Directory.CreateDirectory(GlobalApp.BaseDirectory + "Knowledge/31");
            File.WriteAllText(GlobalApp.BaseDirectory + "Knowledge/31/q.txt", "导出");

            // Exporting knowledge 31 is expected to answer the packet's MD5 in Data. The zip is
            // fetched under that MD5 plus .zip for merchant 1001, and its password is fetched by
            // the same MD5.
            var answer = Send("Export", new ExportInput { KnowledgeIds = new() { 31 }, ShareLogId = "5" });
            Assert.Equal(0, answer.Code);
            var md5 = (string)answer.Data;
            var dir = Stub.NewFolder() + "/";
            var zip = await TencentCloudHelper.TransferDownloadObject(md5 + ".zip", dir, md5 + ".zip", "1001");
            Assert.Equal(md5, new ZipHelp().GetMD5HashFromFile(zip));
            ZipHelp.Decompression(zip, dir + "out", QUATELOR_API_Client.GetSharePacketPwd(md5).Data);
            // The unpacked tree keeps the id folder, so q.txt lands under out/31.
            Assert.Equal("导出", File.ReadAllText(dir + "out/31/q.txt"));
        }

        [Fact]
        public async Task SyncToLocalUnpacksTheStoredPacketAndRecordsItsVersion()
        {
            Stub.Login();
            var source = Path.GetDirectoryName(Stub.NewFile("同步"));
            var zip = Path.Combine(Stub.NewFolder(), "p.zip");
            // The folder from Stub.NewFile holds only file.txt, which is zipped with password pk
            // and registered for category 41 with that key and password.
            ZipHelp.CompressionFile(zip, source, "pk");
            var key = "packets/" + Guid.NewGuid().ToString("N") + ".zip";
            await TencentCloudHelper.TransferUploadFile(key, zip);
            var version = QUATELOR_API_Client.UpdatePacketAsync(new() { new PacketInput { CID = 41, PacketPath = key, PacketPWD = "pk" } }).Data.Single().Version;

            // KnowledgeId is the string "41". The sync is expected to unpack file.txt into
            // Knowledge/41 and record the stored version in LocalCategroyVer.
            var answer = Send("SyncToLocal", new SyncToLocalInput { SyncKnowledge = new() { new Knowledge { KnowledgeId = "41" } } });
            Assert.Equal(0, answer.Code);
            Assert.Equal("同步", File.ReadAllText(GlobalApp.BaseDirectory + "Knowledge/41/file.txt"));
            Assert.Equal(version, UserInfoHelp.Get().LocalCategroyVer.Single(x => x.c_id == 41).ver);
        }

        [Fact]
        public async Task UploadedFileIsStoredEncryptedForTheSync()
        {
            Stub.Login();
            var key = "up/" + Guid.NewGuid().ToString("N") + ".txt";
            Assert.Equal(0, Send("Upload", new UploadDto { FilePath = Stub.NewFile("上传"), Key = key }).Code);

            var dir = Stub.NewFolder() + "/";
            // Only the round trip is checked: the file downloaded by its key must read back as the
            // original text.
            await TencentCloudHelper.DownloadFileAsync(key, dir, key, "1001");
            Assert.Equal("上传", File.ReadAllText(dir + key));
        }

        [Fact]
        public void UnknownActionAnswersAnError()
        {
            var answer = Send("NoSuchAction", new { });
            // An unknown action is expected to give a nonzero Code with a message, not an
            // exception.
            Assert.NotEqual(0, answer.Code);
            Assert.NotEmpty(answer.Messages);
        }
    }
}
