/*
 * Checks password-protected zipping, the MD5 helper and file encryption, each by a round trip
 * through temporary folders.
 */
using Britelix.Applications.QuickReply;
using Britelix.Applications.QuickReply.FileManage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Xunit;

namespace Britelix.Tests
{
    public class ZipHelpTests
    {
        [Fact]
        public void FolderComesBackWithItsPasswordLessTheFilteredFiles()
        {
            var dir = Stub.NewFolder();
            Directory.CreateDirectory(Path.Combine(dir, "src", "sub"));
            File.WriteAllText(Path.Combine(dir, "src", "a.txt"), "甲");
            File.WriteAllText(Path.Combine(dir, "src", "sub", "b.txt"), "乙");
            File.WriteAllText(Path.Combine(dir, "src", "skip.log"), "丙");
            var zip = Path.Combine(dir, "p.zip");

            // The extension filter drops skip.log, while the sub folder's structure survives into
            // out/sub.
            ZipHelp.CompressionFile(zip, Path.Combine(dir, "src"), "pwd", new List<string> { ".log" });
            ZipHelp.Decompression(zip, Path.Combine(dir, "out"), "pwd");

            Assert.Equal("甲", File.ReadAllText(Path.Combine(dir, "out", "a.txt")));
            Assert.Equal("乙", File.ReadAllText(Path.Combine(dir, "out", "sub", "b.txt")));
            Assert.False(File.Exists(Path.Combine(dir, "out", "skip.log")));
            // Unpacking with a different password must throw.
            Assert.ThrowsAny<Exception>(() => ZipHelp.Decompression(zip, Path.Combine(dir, "wrong"), "other"));
        }

        [Fact]
        public void Md5OfAKnownFile()
        {
            // File.WriteAllText writes UTF-8 without a byte order mark, so the file holds exactly
            // the three bytes abc, whose MD5 is the well-known hex value shown.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", new ZipHelp().GetMD5HashFromFile(Stub.NewFile("abc")));
        }

        [Fact]
        public void EncryptedFileDecryptsWithItsPasswordOnly()
        {
            var plain = Stub.NewFile("机密内容");
            FileEncryptor.EncryptFile(plain, plain + ".enc", "cache");
            Assert.NotEqual(File.ReadAllBytes(plain), File.ReadAllBytes(plain + ".enc"));

            FileEncryptor.DecryptFile(plain + ".enc", plain + ".dec", "cache");
            Assert.Equal("机密内容", File.ReadAllText(plain + ".dec"));
            // The encrypted file must differ from the plain one, and decrypting with the wrong
            // password is expected to throw CryptographicException.
            Assert.Throws<CryptographicException>(() => FileEncryptor.DecryptFile(plain + ".enc", plain + ".bad", "wrong"));
        }
    }
}
