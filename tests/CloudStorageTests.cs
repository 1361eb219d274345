/*
 * Checks the storage helpers against the stub's object store: uploads, downloads by key or by full
 * address, and the background queue that pulls synced files into Knowledge. Uploads need a
 * signed-in token, because the write credentials come from GetCosWriteConfig.
 */
using Britelix.Applications.QuickReply;
using Britelix.Applications.QuickReply.FileManage;
using Britelix.Core;
using COSXML.CosException;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Britelix.Tests
{
    public class CloudStorageTests
    {
        [Fact]
        public async Task UploadedFileIsStoredAndItsSourceDeleted()
        {
            Stub.Login();
            var source = Stub.NewFile("内容");
            var key = "t/" + Guid.NewGuid().ToString("N") + ".txt";
            Assert.True(await TencentCloudHelper.TransferUploadFile(key, source));
            // A successful upload removes the local source file.
            Assert.False(File.Exists(source));

            var dir = Stub.NewFolder() + "/";
            var path = await TencentCloudHelper.TransferDownloadObject(key, dir, key, "1001");
            Assert.Equal("内容", File.ReadAllText(path));
            // The store answers 404 for a key that was never written, and this surfaces as
            // CosServerException.
            await Assert.ThrowsAsync<CosServerException>(() => TencentCloudHelper.TransferDownloadObject("t/missing.txt", dir, "t/missing.txt", "1001"));
        }

        [Fact]
        public async Task FailedUploadDoesNotHoldBackTheNext()
        {
            UserInfoHelp.SetToken(null);
            // With no token the write config is refused, and the upload returns false instead of
            // throwing.
            Assert.False(await TencentCloudHelper.TransferUploadFile("t/refused.txt", Stub.NewFile("拒绝")));

            Stub.Login();
            var next = TencentCloudHelper.TransferUploadFile("t/next.txt", Stub.NewFile("下一个"));
            // WaitAsync throws after 20 seconds, so the test fails if the refused upload left
            // anything blocking the next one.
            Assert.True(await next.WaitAsync(TimeSpan.FromSeconds(20)));
        }

        [Fact]
        public void DownloadObjectGivesThePathItWrote()
        {
            var key = "o/" + Guid.NewGuid().ToString("N") + ".txt";
            Stub.Upload(key, "对象");
            // DownloadObject takes the full key, including the Y3_1001/1001_1001/knowledge/ prefix
            // under which Stub.Upload stored the object.
            var path = TencentCloudHelper.DownloadObject("Y3_1001/1001_1001/knowledge/" + key, Guid.NewGuid().ToString("N") + ".txt");
            Assert.Equal("对象", File.ReadAllText(path));
        }

        [Fact]
        public void DownloadFileSavesTheBody()
        {
            var url = Stub.Upload("d/" + Guid.NewGuid().ToString("N") + ".txt", "正文");
            var target = Path.Combine(Stub.NewFolder(), "saved.txt");
            Y3FileHelp.DownloadFile(url, target);
            Assert.Equal("正文", File.ReadAllText(target));
        }

        [Fact]
        public async Task QueuedFilesLandDecryptedAndFailedTasksAreLoggedAndPassed()
        {
            var folder = Guid.NewGuid().ToString("N");
            Stub.Upload(folder + "/plain.txt", "未加密");
            var good = Stub.NewFile("同步内容");
            FileEncryptor.EncryptFile(good, good + ".cache", "cache");
            await TencentCloudHelper.TransferUploadFile(folder + "/good.txt", good + ".cache");

            // Split gives one more piece than there are matches, so comparing the counts before
            // and after measures the new failure lines.
            var failures = Stub.ReadLog("log").Split("文件同步失败").Length;
            SyncFilesBackground.TaskList.Enqueue(new SyncTaskDto { Files = new List<string> { "plain.txt" }, FolderId = folder, MerchantId = "1001" });
            SyncFilesBackground.TaskList.Enqueue(new SyncTaskDto { Files = new List<string> { "missing.txt" }, FolderId = folder, MerchantId = "1001" });
            // plain.txt was stored unencrypted and missing.txt was never stored. Both are queued
            // ahead of good.txt and are expected to be logged as failures without stopping the
            // queue.
            SyncFilesBackground.TaskList.Enqueue(new SyncTaskDto { Files = new List<string> { "good.txt" }, FolderId = folder, MerchantId = "1001" });
            _ = Task.Run(SyncFilesBackground.Run);

            var target = GlobalApp.BaseDirectory + "Knowledge/" + folder + "/good.txt";
            // Polls up to 400 × 100 ms = 40 s, until good.txt exists and no good.txt.cache remains
            // beside it.
            for (var i = 0; i < 400 && (!File.Exists(target) || File.Exists(target + ".cache")); i++) await Task.Delay(100);
            Assert.Equal("同步内容", File.ReadAllText(target));
            Assert.Equal(failures + 2, Stub.ReadLog("log").Split("文件同步失败").Length);
        }
    }
}
