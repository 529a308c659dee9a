/*
 * Signs a user in against a REST login route and keeps the session alive. SetLoginData or the
 * GetLoginData prompt stores the username and holds the password in memory, and Login posts both.
 * SaveResponseLoginData then writes the returned tokens and expiry dates through
 * IPropertiesService and sets admin, user id, purchase and trial state on AppService. IsLoggedIn
 * later reads those stored dates: it trusts the in-memory flag while the access token is
 * unexpired, or else refreshes while the refresh token's date lies ahead. LoginIsNeeded emits true
 * when credentials are missing.
 */
using Acr.UserDialogs;
using JallaVio;
using JallaVio.Model.REST.Config;
using JallaVio.Services;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Reactive.Subjects;
using System.Text;
using System.Threading.Tasks;
using EvteFen.Model.Login;
using EvteFen.Services.Interfaces;


namespace EvteFen.Services
{
	public class LoginService:ILoginService
	{
		/// <summary>
		/// Holds the username, tokens, expiry dates, UserState, UserId and DeviceUuid; values set
		/// here reach disk only after Save.
		/// </summary>
		private readonly IPropertiesService propertiesService;

		/// <summary>
		/// Emits true when Login fails with no password held, or when CheckUserAndPasswordData
		/// finds the username or password empty.
		/// </summary>
		public ISubject<bool> LoginIsNeeded { get; } = new Subject<bool>();
		/// <summary>
		/// In this class these flags are only ever cleared, by Logout and DisableLogin;
		/// CheckUserIsAdmin reads them.
		/// </summary>
		public bool LoginAsAdmin { get; set; }

		public bool LoginAsSuperAdmin { get; set; }


		/// <summary>
		/// Becomes true only after a successful login or refresh. Because IsLoggedIn needs it for
		/// its fast path, a new instance with a still-valid stored access token must still pass
		/// through RefreshToken.
		/// </summary>
		private bool isLoggedIn = false;
		// The password typed for the next login; it is kept in memory only, never in the stored properties.
		private string password;
		/// <summary>
		/// Replaced by Login and RefreshToken on every call and handed to that call's own
		/// HttpClient.
		/// </summary>
		private HttpClientHandler clientHandler = new HttpClientHandler();

		RestConfig restConfig = new RestConfig();
		HttpClient httpClient = new HttpClient();

		public LoginService(IPropertiesService propertiesService)
		{
			this.propertiesService = propertiesService;
		}

		/// <summary>
		/// Returns true only when the server answers with a success status and the body is saved.
		/// On a failure status it either signals LoginIsNeeded or shows the invalid-login alert.
		/// </summary>
		public async Task<bool> Login()
		{
			bool isOk = false;
			try
			{
				this.isLoggedIn = false;
				clientHandler = new HttpClientHandler();
				using HttpClient httpClient = new HttpClient(clientHandler);

				// HtmlDecode turns any HTML entities in the configured domain and route into plain
				// characters before the request is sent.
				string requestUrl = System.Web.HttpUtility.HtmlDecode(restConfig.Domain + restConfig.RouteLogin);
				httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue(restConfig.ContentTypeJson));
				// RefreshToken sends the same four headers, so a change here should be made there
				// too.
				httpClient.DefaultRequestHeaders.Add("client_id", restConfig.ClientId2);
				httpClient.DefaultRequestHeaders.Add("client_secret", restConfig.ClientSecret);
				httpClient.DefaultRequestHeaders.Add("x-api-version", restConfig.XApiVersionLogin);
				
				// The username is read back from properties, so SetLoginData or GetLoginData must
				// run first. A missing key yields an empty username, and an unset password is
				// serialized as null.
				StringContent content = new StringContent(JsonConvert.SerializeObject(new LoginModel() {Username= propertiesService.GetProperty("username") ,Password= password }), Encoding.UTF8, "application/json");

				HttpResponseMessage response = await httpClient.PostAsync(requestUrl, content);

				if (response.IsSuccessStatusCode)
				{
					var res = await response.Content.ReadAsStringAsync();
					// Saving comes before the flags are set. If deserializing or saving throws,
					// the catch below leaves isOk false and the final state is LoggedOut.
					await SaveResponseLoginData(res);
					await this.UpdateUserState(AppService.UserStates.LoggedIn);
					// The password is held only until it is used once. A later Login without new
					// credentials posts null, and if that is rejected it takes the LoginIsNeeded
					// branch.
					password = null;

					this.isLoggedIn = true;
					isOk = true;
				}
				else
				{
					// A blank password means nothing was entered, so the code asks for credentials
					// instead of reporting them as wrong.
					if (string.IsNullOrWhiteSpace(password))
					{ 
						this.LoginIsNeeded.OnNext(true);
					}
					else
					{
						await UserDialogs.Instance.AlertAsync(TranslationTables.Translate("LoginDialogInvalidLogin"), "Info", "OK");
					}
				}
			}
			catch(OperationCanceledException)
			{
				// A cancelled request returns false at once and skips the LoggedOut update below.
				return isOk;
			}
			catch (Exception ex)
			{
				// Other failures are reported on a background task that is not awaited, and the
				// method falls through to record LoggedOut.
				Task.Run(() => AnalyticsService.Report(ex));
			}

			if (isOk)
			{
				await this.UpdateUserState(AppService.UserStates.LoggedIn);
				AppService.Userstate = AppService.UserStates.LoggedIn;
			}
			else
			{
				await this.UpdateUserState(AppService.UserStates.LoggedOut);
				AppService.Userstate = AppService.UserStates.LoggedOut;          
			}
			return isOk;
		}

		/// <summary>
		/// Clears the flags and token keys but keeps the username, UserState and UserId; any
		/// exception is swallowed.
		/// </summary>
		public async void Logout()
		{
			try
			{
				DisableLogin();
				LoginAsAdmin = false;
				LoginAsSuperAdmin = false;
				await this.RemoveLoginData();
			}
			catch(Exception)
			{

			}
		}

		/// <summary>
		/// Deletes the password and token keys only; ClearUserData removes the identity keys, and
		/// DeviceUuid is kept by both.
		/// </summary>
		public async Task RemoveLoginData()
		{
			propertiesService.RemoveProperty("Password");
			propertiesService.RemoveProperty("access_token");
			propertiesService.RemoveProperty("refresh_token");
			propertiesService.RemoveProperty("expires_in");
			propertiesService.RemoveProperty("expire_date");
			propertiesService.RemoveProperty("expire_access_token_date");
			await propertiesService.Save();
		}

		/// <summary>
		/// Shared by Login and RefreshToken. The response must contain Token, UserSimpleApp and
		/// Purchase, or a null access throws, and both callers turn that into false.
		/// </summary>
		private async Task SaveResponseLoginData(string responseStr)
		{
			
			LoginResultModel result = JsonConvert.DeserializeObject<LoginResultModel>(responseStr);

			// SetProperty ignores null or empty values, so a token field missing from the response
			// leaves the previously stored value in place.
			propertiesService.SetProperty("access_token", result.Token.accessToken);
			propertiesService.SetProperty("refresh_token", result.Token.refreshToken);
			propertiesService.SetProperty("expires_in", result.Token.accessTokenExpiresIn.ToString());
			propertiesService.SetProperty("expire_date", result.Token.refreshTokenExpiresAt);
			propertiesService.SetProperty("expire_access_token_date", result.Token.accessTokenExpiresAt);
			await propertiesService.Save();

			if (result.UserSimpleApp.Role == "admin" || result.UserSimpleApp.Role == "superadmin")
			{
				AppService.IsAdmin = true;
			}
			else
			{
				AppService.IsAdmin = false;
			}

			AppService.UserId = result.Id;
			AppService.Purchase = result.Purchase;
			AppService.TrialMode = result.TrialMode;
			// ToUniversalTime treats a date of Unspecified kind as local time. A past expiry
			// selects Light and unsubscribes from the "livetip" topic, while a future one selects
			// Premium and subscribes.
			if (AppService.Purchase.PurchaseDateExpired.ToUniversalTime() > DateTime.UtcNow)
			{
				AppService.PurchaseSate = AppService.PurchaseStates.Premium;
				App.RegisterForTopic("livetip");
			}
			else
			{
				AppService.PurchaseSate = AppService.PurchaseStates.Light;
				App.DeRegisterForTopic("livetip");
			}
		}
	

		/// <summary>
		/// Posts the stored refresh token. The flag is cleared first, so any failure status or
		/// exception leaves the session logged out and returns false without further notice.
		/// </summary>
		private async Task<bool> RefreshToken()
		{
			bool isOk = false;
			this.isLoggedIn = false;
			try
			{
				clientHandler = new HttpClientHandler();
				using HttpClient httpClient = new HttpClient(clientHandler);

				string requestUrl = System.Web.HttpUtility.HtmlDecode(restConfig.Domain + restConfig.RouteRefreshToken);
				httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue(restConfig.ContentTypeJson));
				httpClient.DefaultRequestHeaders.Add("client_id", restConfig.ClientId2);
				httpClient.DefaultRequestHeaders.Add("client_secret", restConfig.ClientSecret);
				httpClient.DefaultRequestHeaders.Add("x-api-version", restConfig.XApiVersionLogin);
				StringContent content = new StringContent(JsonConvert.SerializeObject(new LoginRefreshToken() { RefreshToken = propertiesService.GetProperty("refresh_token") }), Encoding.UTF8, "application/json");
				HttpResponseMessage response = await httpClient.PostAsync(requestUrl, content);

				if (response.IsSuccessStatusCode)
				{
					var res = await response.Content.ReadAsStringAsync();
					await SaveResponseLoginData(res);
					isOk = true;
					this.isLoggedIn = true;
				}
				return isOk;
			}
			catch (OperationCanceledException)
			{
				return isOk;
			}
			catch (Exception)
			{
				return isOk;
			}
		}

		/// <summary>
		/// Shows the login dialog prefilled with the saved username and proceeds only if OK was
		/// pressed and both fields are non-blank. The username is stored as typed, whereas
		/// SetLoginData lower-cases it.
		/// </summary>
		async Task<bool> GetLoginData()
		{
			bool isSucess = false;

			string savedUserName = propertiesService.GetProperty("username");

			LoginResult result = await UserDialogs.Instance.LoginAsync(new LoginConfig()
			{
				Title = TranslationTables.Translate("LoginDialogTitle"),
				OkText = TranslationTables.Translate("LoginDialogOKButtonText"),
				CancelText = TranslationTables.Translate("LoginDialogCancelButtonText"), 
				LoginValue = savedUserName,
				LoginPlaceholder = TranslationTables.Translate("LoginDialogUserNamePlaceholderText"),
				PasswordPlaceholder = TranslationTables.Translate("LoginDialogPwdPlaceholderText")
			});

			if (result.Ok && !string.IsNullOrWhiteSpace(result.LoginText) && !string.IsNullOrWhiteSpace(result.Password))
			{

				propertiesService.SetProperty("username", result.LoginText);
				password = result.Password;
				await propertiesService.Save();
				isSucess = await this.Login();
			}
			else
			{
				isSucess = false;
				this.isLoggedIn = false;
			}
			return isSucess;
		}


		/// <summary>
		/// Removes the identity keys and Password; the token and expiry keys remain until
		/// RemoveLoginData or DisableLogin runs.
		/// </summary>
		public async Task ClearUserData()
		{
			propertiesService.RemoveProperty("username");
			propertiesService.RemoveProperty("UserState");
			propertiesService.RemoveProperty("UserId");
			propertiesService.RemoveProperty("Password");
			await propertiesService.Save();
		}

		public bool CheckLoginData()
		{
			return this.CheckUserAndPasswordData();
		}

		/// <summary>
		/// With no stored state, NoRegistration is persisted. Otherwise the stored name is parsed
		/// back into the enum, and Enum.Parse throws for a name the enum lacks.
		/// </summary>
		public async Task LoadUserState()
		{
			string state = propertiesService.GetProperty("UserState");
			if(string.IsNullOrWhiteSpace(state))
			{
				await this.UpdateUserState(AppService.UserStates.NoRegistration);
			}
			else
			{
				AppService.Userstate = (AppService.UserStates)Enum.Parse(typeof(AppService.UserStates), state);
			}
			AppService.UserId = propertiesService.GetProperty("UserId");
		}

		/// <summary>
		/// The default empty userId leaves the stored and shared id untouched, so callers can
		/// change only the state.
		/// </summary>
		public async Task UpdateUserState(AppService.UserStates userState, string userId = "")
		{
			propertiesService.SetProperty("UserState", userState.ToString());
			AppService.Userstate = userState;
			if (!string.IsNullOrWhiteSpace(userId))
			{
				propertiesService.SetProperty("UserId", userId);
				AppService.UserId = userId;
			}
			await propertiesService.Save();
		}

		/// <summary>
		/// Missing keys come back as "", so the comparison also covers an absent username. Since
		/// Login clears the password after success, this returns false afterwards until credentials
		/// are set again.
		/// </summary>
		private bool CheckUserAndPasswordData()
		{
			bool returnValue = true;
			
			if(propertiesService.GetProperty("username") == ""  || string.IsNullOrEmpty(password))
			{
				returnValue = false;
				this.LoginIsNeeded.OnNext(true);
			}
			return returnValue;
		}

		/// <summary>
		/// For example, with an access expiry already past and a refresh expiry tomorrow, the fast
		/// path is skipped, both date checks pass and RefreshToken decides. Passing mustReloggedIn
		/// forces that path.
		/// </summary>
		public async Task<bool> IsLoggedIn(bool mustReloggedIn = false)
		{
			string expire_date_str = propertiesService.GetProperty("expire_date");
			string expire_access_token_date_str= propertiesService.GetProperty("expire_access_token_date");

			if(!string.IsNullOrWhiteSpace (expire_date_str)  && !string.IsNullOrWhiteSpace(expire_access_token_date_str) && !mustReloggedIn)
			{
				DateTime expireAccessTokenDate = DateTime.Parse(expire_access_token_date_str);
				// Both stored dates must be present for this fast path; DateTime.Parse throws on
				// text it cannot read.
				if (DateTime.UtcNow < expireAccessTokenDate.ToUniversalTime() && this.isLoggedIn)
				{
					AppService.Userstate = AppService.UserStates.LoggedIn;
					return this.isLoggedIn;
				}
			}

			if (string.IsNullOrWhiteSpace(expire_date_str))
			{
				this.isLoggedIn = false;
				return this.isLoggedIn;
			}

			DateTime expireDate = DateTime.Parse(expire_date_str);
			// Once the refresh token has expired, no request is made; a new Login with credentials
			// is the only way back in.
			if (DateTime.UtcNow >= expireDate.ToUniversalTime())
			{
				this.isLoggedIn = false;
				return this.isLoggedIn;
			}



			if (await this.RefreshToken() && this.isLoggedIn)
			{
				AppService.Userstate = AppService.UserStates.LoggedIn;
				return this.isLoggedIn;
			}

			this.isLoggedIn = false;
			return this.isLoggedIn;     
		}


		/// <summary>
		/// Clears the same keys as RemoveLoginData and also resets the in-memory flags.
		/// </summary>
		public async void DisableLogin()
		{
			this.isLoggedIn = false;
			LoginAsAdmin = false;
			LoginAsSuperAdmin = false;

			propertiesService.RemoveProperty("Password");
			propertiesService.RemoveProperty("access_token");
			propertiesService.RemoveProperty("refresh_token");
			propertiesService.RemoveProperty("expires_in");
			propertiesService.RemoveProperty("expire_date");
			propertiesService.RemoveProperty("expire_access_token_date");
			await propertiesService.Save();
		}

		/// <summary>
		/// The username is lower-cased, so it must not be null. The password stays in memory only,
		/// and the device id is ensured before the single Save.
		/// </summary>
		public async Task SetLoginData(string username, string password)
		{
			propertiesService.SetProperty("username", username.ToLower());
			this.password = password;
			await LoadOrGeneradeDeviceUuid();
			await propertiesService.Save();
		}

		public bool LoggedIn => isLoggedIn;

		/// <summary>
		/// A new GUID is created and saved only when none is stored, so the id stays the same for
		/// as long as the properties persist.
		/// </summary>
		public async Task LoadOrGeneradeDeviceUuid()
		{
			AppService.DeviceUuid = propertiesService.GetProperty("DeviceUuid");
			if (string.IsNullOrWhiteSpace(AppService.DeviceUuid))
			{
				AppService.DeviceUuid = Guid.NewGuid().ToString();
				propertiesService.SetProperty("DeviceUuid", AppService.DeviceUuid);
				await propertiesService.Save();
			}
		}

		/// <summary>
		/// Reads only the two local flags, not AppService.IsAdmin, which is set from the response
		/// role.
		/// </summary>
		public bool CheckUserIsAdmin()
		{
			if (LoginAsAdmin || LoginAsSuperAdmin)
			{
				return true;
			}
			return false;
		}
	}
}
