/*
 * Maps each backend call to a RestConfig route and deserializes the answer text into a model. Most
 * calls go through Get, which picks GET or POST depending on whether there is a body. When the
 * answer is exactly "401" and IsLoggedIn(true) returns true, Get sends the request once more.
 * Account calls go through Anonymous instead, which has no such repeat. The device POST and PUT
 * calls use the repository directly. Every answer ends in Parse.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AlraRel.Models;
using EvteFen.Model.Json;
using EvteFen.Services.Interfaces;
using JallaVio.Interfaces;
using JallaVio.Model.REST;
using JallaVio.Model.REST.Config;
using JallaVio.Model.REST.DynamicContent;
using JallaVio.Model.REST.Login;
using JallaVio.Model.REST.Purchase;
using Newtonsoft.Json;

namespace JallaVio.Services
{
    /// <summary>
    /// The backend's calls over the remote repository. Calls for users who are not logged in yet
    /// go through its login post; an expired access token is renewed once by the refresh token.
    /// A call that yields nothing usable returns null.
    /// </summary>
    public class RESTService : IRESTService
    {
        readonly IRemoteRepository remoteRepository;
        readonly ILoginService loginService;
        readonly RestConfig restConfig = new RestConfig();

        public RESTService(IRemoteRepository remoteRepository, ILoginService loginService)
        {
            this.remoteRepository = remoteRepository;
            this.loginService = loginService;
        }

        /// <summary>
        /// Text that is blank, or the literal 401 (which is what a second 401 after the repeat in
        /// Get ends as), gives null. JSON that fails to deserialize is reported in a background
        /// task that is not awaited, and also gives null. Other exception types are not caught
        /// here.
        /// </summary>
        static T Parse<T>(string json) where T : class
        {
            if (string.IsNullOrWhiteSpace(json) || json == "401")
                return null;
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonException ex)
            {
                Task.Run(() => AnalyticsService.Report(ex));
                return null;
            }
        }

        /// <summary>GET, or POST when there is data to send.</summary>
        async Task<T> Get<T>(string route, string data = "") where T : class
        {
            // An empty data string means GET. For example, GetFavoritGames("") is sent as a GET,
            // and any other text is sent as a POST body.
            bool post = data != "";
            string json = await remoteRepository.GetHttpAsync(route, data, post);
            // The single repeat happens only when the login service answers true; whatever the
            // second answer is goes to Parse unchanged.
            if (json == "401" && await loginService.IsLoggedIn(true))
                json = await remoteRepository.GetHttpAsync(route, data, post);
            return Parse<T>(json);
        }

        /// <summary>
        /// Serializes the body to JSON and posts it via LoginPostHttpAsync, without the 401 repeat.
        /// </summary>
        async Task<CheckStatusModel> Anonymous(string route, object body)
            => Parse<CheckStatusModel>(await remoteRepository.LoginPostHttpAsync(route, JsonConvert.SerializeObject(body)));

        public Task<List<GameItem>> GetLiveGames() => Get<List<GameItem>>(restConfig.RouteLiveGames);

        public Task<UpcomingArrayModel> GetUpcomingGames() => Get<UpcomingArrayModel>(restConfig.RouteUpcomingGames);

        public Task<List<GameItem>> GetHistoryGames() => Get<List<GameItem>>(restConfig.RouteHistoryGames);

        public Task<GameDetailItem> GetGameDetail(string matchID) => Get<GameDetailItem>(restConfig.RouteGameDetail + matchID);

        public Task<List<GameItem>> GetFavoritGames(string data) => Get<List<GameItem>>(restConfig.RouteFavoritGames, data);

        public Task<InfoboxModel> GetInfobox() => Get<InfoboxModel>(restConfig.RouteInfobox);

        /// <summary>
        /// Always a POST, since the serialized object is never an empty string.
        /// </summary>
        public Task<PushNotificationModel> SendPushNotification(string matchID, string type, string domain)
            => Get<PushNotificationModel>(restConfig.RoutePushNotification, JsonConvert.SerializeObject(new { MatchId = matchID, Type = type, Domain = domain }));

        public Task<List<GameItem>> GetMultiCheckGames() => Get<List<GameItem>>(restConfig.RouteMultiCheckGames);

        public Task<MultiCheckCounterModel> GetMultiCheckCounter() => Get<MultiCheckCounterModel>(restConfig.RouteMultiCheckCounter);

        public Task<DeviceIdModel> GetDeviceIdInformation(string deviceUuid) => Get<DeviceIdModel>(restConfig.RouteDeviceId + deviceUuid);

        /// <summary>
        /// Calls PostHttpAsync directly, so a 401 is not repeated and Parse turns it into null.
        /// </summary>
        public async Task<DeviceIdModel> PostDeviceIdInformation(Object deviceData)
            => Parse<DeviceIdModel>(await remoteRepository.PostHttpAsync(restConfig.RouteDeviceId, JsonConvert.SerializeObject(deviceData)));

        /// <summary>
        /// Works like the POST above, but through PutHttpAsync.
        /// </summary>
        public async Task<PutDeviceIdModel> PutDeviceIdInformation(Object deviceData)
            => Parse<PutDeviceIdModel>(await remoteRepository.PutHttpAsync(restConfig.RouteDeviceId, JsonConvert.SerializeObject(deviceData)));

        public Task<CheckStatusModel> PostRegister(RegistrationModel registration) => Anonymous(restConfig.RouteRegister, registration);

        /// <summary>The user is the one the registration answered with.</summary>
        public Task<CheckStatusModel> PostResendRegister() => Anonymous(restConfig.RouteResendRegister, new { Id = AppService.UserId });

        /// <summary>
        /// Sends the code as a posted JSON body through Anonymous.
        /// </summary>
        public Task<CheckStatusModel> GetConfirmMail(string code) => Anonymous(restConfig.RouteConfirmMail, new { Code = code });

        /// <summary>
        /// Unlike the other account calls, this goes through Get, so it is a POST that gets the 401
        /// repeat.
        /// </summary>
        public Task<CheckStatusModel> PostCheckPurchase(PurchaseRequestModel purchase) => Get<CheckStatusModel>(restConfig.RouteCheckPurchase, JsonConvert.SerializeObject(purchase));

        public Task<CheckStatusModel> PostForgotPassword(ForgotPasswordRequestModel forgotPasswordRequest)
            => Anonymous(restConfig.RouteForgotPassword, forgotPasswordRequest);

        public Task<CheckStatusModel> PostConfirmPassword(ConfirmPasswordRequestModel confirmPasswordRequest)
            => Anonymous(restConfig.RouteConfirmPassword, confirmPasswordRequest);

        /// <summary>
        /// The version is appended to a route that ends in a slash.
        /// </summary>
        public Task<DynamicConfigModel> GetDynamicConfig(string version) => Get<DynamicConfigModel>(restConfig.RouteDynamicConfig + version);
    }
}
