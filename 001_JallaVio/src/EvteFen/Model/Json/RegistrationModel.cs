/*
 * Registration payload for Newtonsoft.Json, where email, password and confirmPassword map to
 * lower-case JSON names and UserSimpleApp starts filled with its default role.
 */
using Newtonsoft.Json;
using EvteFen.Model.Login;

namespace EvteFen.Model.Json
{
	public class RegistrationModel
	{
		[JsonProperty("email")]
		public string Email { get; set; }
		[JsonProperty("password")]
		public string Password { get; set; }
		[JsonProperty("confirmPassword")]
		public string ConfirmPassword { get; set; }

		public string lng { get; set; }

		public UserSimpleAppModel UserSimpleApp { get; set; } = new UserSimpleAppModel();


		[JsonProperty("DeviceToken")]
		public string DeviceToken { get; set; }
	}
}
