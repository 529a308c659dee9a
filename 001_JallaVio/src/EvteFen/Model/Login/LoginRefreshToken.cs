/*
 * Body of the token refresh request, serialized as a refreshToken field.
 */
using Newtonsoft.Json;

namespace EvteFen.Model.Login
{
	public class LoginRefreshToken
	{
		[JsonProperty("refreshToken")]
		public string RefreshToken { get; set; }
	}
}
