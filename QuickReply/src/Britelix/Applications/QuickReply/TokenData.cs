/*
 * Carries an access token, a refresh token, a lifetime value and an absolute expiry time.
 */
using System;

namespace Britelix.Applications.QuickReply
{
	public class TokenData
	{
		public string access_token { get; set; }
		public int expires_in { get; set; }
		public string refresh_token { get; set; }
		public DateTime expires_at { get; set; }
	}
}
