/*
 * Declares the asynchronous backend calls the app makes: live, upcoming, history, favorite and
 * multi-check game lists, game details, infobox, push notifications, device registration, account
 * and password flows, purchase checks and dynamic configuration. Each call returns a Task of a
 * typed model.
 */
using JallaVio.Model;
using JallaVio.Model.REST;
using JallaVio.Model.REST.DynamicContent;
using JallaVio.Model.REST.Login;
using JallaVio.Model.REST.Purchase;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AlraRel.Models;

namespace JallaVio.Interfaces
{
    /// <summary>
    /// Interface for using the LivtipApi
    /// </summary>
    public interface IRESTService
    {
        Task<List<GameItem>> GetLiveGames();

        Task<UpcomingArrayModel> GetUpcomingGames();

        Task<List<GameItem>> GetHistoryGames();

        Task<GameDetailItem> GetGameDetail(string matchID);

        /// <summary>
        /// Favorite games are requested with a caller-built data string rather than a typed list of
        /// ids.
        /// </summary>
        Task<List<GameItem>> GetFavoritGames(string data);

        Task<InfoboxModel> GetInfobox();

        Task<PushNotificationModel> SendPushNotification(string matchID, string type, string domain);

        Task<List<GameItem>> GetMultiCheckGames();

        Task<MultiCheckCounterModel> GetMultiCheckCounter();

        /// <summary>
        /// Device information is read by uuid, created with POST and updated with PUT; the POST and
        /// PUT bodies are untyped objects.
        /// </summary>
        Task<DeviceIdModel> GetDeviceIdInformation(string deviceUuid);

        Task<DeviceIdModel> PostDeviceIdInformation(Object deviceData);

        Task<PutDeviceIdModel> PutDeviceIdInformation(Object deviceData);

        Task<CheckStatusModel> PostRegister(EvteFen.Model.Json.RegistrationModel registration);

        Task<CheckStatusModel> PostResendRegister();
        Task<CheckStatusModel> GetConfirmMail(string code);
        Task<CheckStatusModel> PostCheckPurchase(PurchaseRequestModel purchase);
        Task<CheckStatusModel> PostForgotPassword(ForgotPasswordRequestModel forgotPasswordRequest);
        Task<CheckStatusModel> PostConfirmPassword(ConfirmPasswordRequestModel confirmPasswordRequest);
        Task<DynamicConfigModel> GetDynamicConfig(string version);
    }
}
