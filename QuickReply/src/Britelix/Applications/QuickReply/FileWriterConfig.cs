namespace Britelix.Applications.QuickReply
{
	/// <summary>
	/// 文件管理配置。
	/// </summary>
	public class FileWriterConfig
	{
		/// <summary>
		/// 单个日志文件的最大大小
		/// </summary>
		public long MaxFileSizeInBytes { get; set; }
		/// <summary>
		/// 日志文件的最大文件个数
		/// </summary>
		public int MaxFileCount { get; set; }
		/// <summary>
		/// 写日志文件名前缀
		/// </summary>
		public string DefaultFileNamePrefix { get; set; }
		/// <summary>
		/// 日志存放路径
		/// </summary>
		public string RootDirectory { get; set; }
	}
}
