/*
 * Holds cached session state: a token, per-category version entries with an update flag, a
 * first-load flag that starts true, user config, a handle, cache root and width.
 */
using System.Collections.Generic;

namespace Britelix.Applications.QuickReply
{
	/// <summary>
	/// 令牌缓存
	/// </summary>
	public class CacheData
	{
		public TokenData TokenData { get; set; }

		public List<CategroyVer> LocalCategroyVer { get; set; }

		public bool IsFristLoad { get; set; } = true;

		public string UserConfig { get; set; }

		public string MainHandle { get; set; }

		public string CacheRoot { get; set; }
		public int LeftBoxWidth { get; set; }
	}
	public class CategroyVer
	{
		public int c_id { get; set; }
		public int ver { get; set; }
		public bool needUpdate { get; set; }		
	}
}
