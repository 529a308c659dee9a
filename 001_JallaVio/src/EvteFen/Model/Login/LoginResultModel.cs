/*
 * Shapes the responses that LoginService deserializes after a login or token refresh: the user id,
 * names, role state, token set, purchase data and trial status. LoginService writes the token
 * fields into stored properties and copies Id, Purchase and TrialMode onto AppService.
 */
using JallaVio.Model.REST.Purchase;
using System;
using System.Collections.Generic;


namespace EvteFen.Model.Login
{
    public class LoginResultModel
	{
		public string Id { get; set; }

		public UsersModel User { get; set; }

		public UserSimpleAppModel UserSimpleApp { get; set; }

		public TokenModel Token { get; set; }

		public Purchase Purchase { get; set; }

		public TrialMode TrialMode { get; set; }
	}


	public class TokenModel
	{
		public string accessToken { get; set; }

		public string refreshToken { get; set; }

		/// <summary>
		/// This is the only numeric token field, and LoginService stores it with ToString; the
		/// expiry dates stay strings until IsLoggedIn parses them.
		/// </summary>
		public int accessTokenExpiresIn { get; set; }

		public string refreshTokenExpiresIn { get; set; }

		public string accessTokenExpiresAt { get; set; }

		public string refreshTokenExpiresAt { get; set; }

		public string tokenType { get; set; }
	}

	public class UsersModel
	{
		public string Firstname { get; set; }

		public string Lastname { get; set; }
	}

	public class UserSimpleAppModel
	{
		[Newtonsoft.Json.JsonProperty("state")]
		public UserStateModel State { get; set; }

		[Newtonsoft.Json.JsonProperty("role")]
		public string Role { get; set; } = "user";
	}

	public class Purchase
	{
		public DateTime PurchaseDateExpired { get; set; }

		public List<PurchaseModel> PurchaseHistory { get; set; } = new List<PurchaseModel>();
	}

	public class TrialMode
	{
		public DateTime TrialDateExpired { get; set; }

		public bool IsTrial { get; set; }
	}
}
