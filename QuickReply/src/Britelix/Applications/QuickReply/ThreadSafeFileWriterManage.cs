using Britelix.Core;
using System.IO;

namespace Britelix.Applications.QuickReply
{
    /// <summary>
    /// 文件写入管理
    /// </summary>
    public static class ThreadSafeFileWriterManage
    {
        public static FileWriterConfig Config { get; private set; }

        /// <summary>
        /// Files go under GlobalApp.BaseDirectory + directory, named with the prefix; the folder is
        /// created here.
        /// </summary>
        public static void Initialize(string directory, string fileNamePrefix)
        {
            Config = new FileWriterConfig
            {
                RootDirectory = GlobalApp.BaseDirectory + directory,
                DefaultFileNamePrefix = fileNamePrefix,
                MaxFileSizeInBytes = 1024 * 1024 * 1024,
                MaxFileCount = 7
            };
            Directory.CreateDirectory(Config.RootDirectory);
        }
    }
}
