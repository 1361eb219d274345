/*
 * Exercises the API client and the JSON HTTP helpers against the stub server, signing in through
 * Stub.Login so the token the client holds belongs to a user the server knows. The token lives in
 * one shared slot in UserInfoHelp, so each test sets or clears it first instead of relying on an
 * earlier test.
 */
using Britelix.Applications.QuickReply;
using Britelix.Core;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Britelix.Tests
{
    public class ApiClientTests
    {
        [Fact]
        public void UserInfoNeedsATokenAndGivesTheSignedInName()
        {
            // With the token cleared the request goes out unsigned, and the test expects the
            // client to report code -1 instead of user data.
            UserInfoHelp.SetToken(null);
            Assert.Equal(-1, QUATELOR_API_Client.GetUserInfo().Code);

            Stub.Login("张三");
            Assert.Equal("张三", QUATELOR_API_Client.GetUserInfo().Data.k_name);
            // RefreshLoginName is expected to copy the signed-in k_name into GlobalApp.LoginName.
            QUATELOR_API_Client.RefreshLoginName();
            Assert.Equal("张三", GlobalApp.LoginName);
        }

        [Fact]
        public void SharePacketPasswordComesBackByItsMd5()
        {
            Stub.Login();
            var md5 = Guid.NewGuid().ToString("N");
            QUATELOR_API_Client.SaveSharePacket(new SaveSharePacketInput { PacketMd5 = md5, PacketPwd = "口令", ShareLogId = 7 });
            Assert.Equal("口令", QUATELOR_API_Client.GetSharePacketPwd(md5).Data);
        }

        [Fact]
        public void UpdatedPacketIsListedWithItsNewVersion()
        {
            Stub.Login();
            var first = QUATELOR_API_Client.UpdatePacketAsync(new List<PacketInput> { new PacketInput { CID = 901, PacketPath = "a.zip" } }).Data.Single();
            var second = QUATELOR_API_Client.UpdatePacketAsync(new List<PacketInput> { new PacketInput { CID = 901, PacketPath = "b.zip" } }).Data.Single();
            // The stub gives each store of a category the previous version plus one, so the check
            // stays relative and does not assume the first store is version 1.
            Assert.Equal(first.Version + 1, second.Version);

            // Listing category 901 must show b.zip, the second path, because the later store
            // replaced the earlier one.
            var stored = QUATELOR_API_Client.GetCategoryPacketInfo(new List<int> { 901 }).Data.Single();
            Assert.Equal("b.zip", stored.PacketPath);
            Assert.Equal(second.Version, stored.Version);
        }

        [Fact]
        public void CosWriteConfigPointsAtTheStub()
        {
            Stub.Login();
            var cos = QUATELOR_API_Client.GetCosWriteConfig().Data;
            Assert.StartsWith(Stub.Url, cos.config.region);
            Assert.StartsWith(Stub.Url, cos.config.readDomain);
            // Stub.Login sends no merchant, so the stub falls back to 1001 and builds
            // Y3_{merchant}/1001_{merchant}/knowledge, which gives Y3_1001/1001_1001/knowledge.
            Assert.Equal("Y3_1001/1001_1001/knowledge", cos.businessList.Single(x => x.businessId == "knowledge").fullPathPrefix);
        }

        /// <summary>
        /// One factory, built from a bare service collection, serves every factory-based helper
        /// call below.
        /// </summary>
        static readonly IHttpClientFactory factory = new ServiceCollection().AddHttpClient().BuildServiceProvider().GetRequiredService<IHttpClientFactory>();

        [Fact]
        public async Task JsonRequestsGiveTheDeserialisedBody()
        {
            var headers = new Dictionary<string, string> { { "authorization", "Bearer " + Stub.Login("李四") } };
            var url = Stub.Url + "/knowledge/users/GetUserInfo";
            // The header name is lower case, but HTTP header names are case-insensitive, so the
            // stub's Bearer check still finds it.
            Assert.Equal("李四", new HttpClient().PostJson<BaseApiResult<UserInfo>>(url, null, headers).Data.k_name);
            Assert.Equal("李四", (await new HttpClient().PostJsonAsync<BaseApiResult<UserInfo>>(url, null, headers)).Data.k_name);

            var json = Stub.Upload("json/" + Guid.NewGuid().ToString("N") + ".json", "{\"k_name\":\"王五\"}");
            // The uploaded object is bare JSON, not wrapped in BaseApiResult, so it deserialises
            // straight into UserInfo.
            Assert.Equal("王五", (await factory.GetJsonAsync<UserInfo>(json)).k_name);
        }

        [Fact]
        public async Task ErrorStatusThrowsWithStatusAndBodyButGetStringGivesTheBody()
        {
            var missing = Stub.Url + "/cos/knowledge/missing.json";
            // A missing object gives 404 with the body NoSuchKey, and the helper is expected to
            // throw with both in its message.
            var error = await Assert.ThrowsAsync<Exception>(() => factory.GetJsonAsync<UserInfo>(missing));
            Assert.Contains("404", error.Message);
            Assert.Contains("NoSuchKey", error.Message);
            // No authorization header is sent, so the stub's endpoint filter answers 401.
            error = await Assert.ThrowsAsync<Exception>(() => factory.PostJsonAsync<UserInfo>(Stub.Url + "/knowledge/users/GetUserInfo", null));
            Assert.Contains("401", error.Message);

            // GetStringAsync is expected to hand back the error body instead of throwing.
            Assert.Equal("NoSuchKey", await factory.GetStringAsync<UserInfo>(missing));
        }
    }
}
