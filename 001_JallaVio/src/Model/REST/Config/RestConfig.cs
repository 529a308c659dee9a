/*
 * Gathers the backend constants for the REST layer. Every web address is built by appending a path
 * to Domain. The two client header values are read live from AppService rather than stored. Routes
 * are relative to Domain; RESTService adds an id or version to the detail, device and config
 * routes.
 */
using System;
using JallaVio.Services;

namespace JallaVio.Model.REST.Config
{
    /// <summary>
    /// Addresses, routes, headers and timings of the backend. Domain names the backend of this
    /// machine unless the environment variable JALLAVIO_DOMAIN points elsewhere.
    /// </summary>
    public class RestConfig
    {
        /// <summary>
        /// Read once, when each RestConfig is created. The addresses below append paths directly,
        /// so a Domain taken from the variable needs a trailing slash, as the default has.
        /// </summary>
        public string Domain { get; } = Environment.GetEnvironmentVariable("JALLAVIO_DOMAIN") ?? "http://127.0.0.1:5080/";
        public string PushDomain { get; } = "jallavio";
        public string ImagePath => Domain + "images/teams/";
        public string DefaultTeamLogoImage { get; } = "DefaultTeamLogo.png";
        public string ImprintUrl => Domain + "imprint";
        public string PrivacyUrl => Domain + "privacy";
        public string TermsUrl => Domain + "terms";

        // Headers
        public string ClientId { get; } = "jallavio-app";
        /// <summary>
        /// Expression-bodied, so each read returns the current AppService value instead of one
        /// captured at construction.
        /// </summary>
        public string ClientId2 => AppService.Client_Id2;
        public string ClientSecret => AppService.Client_Secret;
        public string ContentTypeJson { get; } = "application/json";
        public string XApiVersion { get; } = "1.0";
        public string XApiVersionLogin { get; } = "1.0";
        /// <summary>Milliseconds.</summary>
        public int HttpTimeout { get; } = 30000;

        // Routes; @@language@@ becomes the language of the app
        public string RouteLogin { get; } = "api/auth/login";
        public string RouteRefreshToken { get; } = "api/auth/refresh";
        public string RouteRegister { get; } = "api/auth/register";
        public string RouteResendRegister { get; } = "api/auth/resend";
        public string RouteConfirmMail { get; } = "api/auth/confirm";
        public string RouteForgotPassword { get; } = "api/auth/forgot";
        public string RouteConfirmPassword { get; } = "api/auth/reset";
        /// <summary>
        /// Ends in a slash because GetDynamicConfig appends the version to it.
        /// </summary>
        public string RouteDynamicConfig { get; } = "api/config/";
        public string RouteCheckPurchase { get; } = "api/purchase/check";
        public string RouteInfobox { get; } = "api/@@language@@/infobox";
        public string RouteLiveGames { get; } = "api/@@language@@/games/live";
        public string RouteUpcomingGames { get; } = "api/@@language@@/games/upcoming";
        public string RouteHistoryGames { get; } = "api/@@language@@/games/history";
        public string RouteMultiCheckGames { get; } = "api/@@language@@/games/multicheck";
        /// <summary>
        /// Unlike the routes around it, this one has no language placeholder.
        /// </summary>
        public string RouteMultiCheckCounter { get; } = "api/games/multicheck/counter";
        public string RouteFavoritGames { get; } = "api/@@language@@/games/favorites";
        public string RouteGameDetail { get; } = "api/@@language@@/games/";
        public string RoutePushNotification { get; } = "api/push";
        /// <summary>
        /// Ends in a slash because the GET appends the device uuid; POST and PUT use the route as
        /// it is.
        /// </summary>
        public string RouteDeviceId { get; } = "api/device/";

        // Store products
        public string AboNameAndroid { get; } = "jallavio.subscription.month";
        public string AboNameIOS { get; } = "jallavio.subscription.month.ios";
        public bool UseMockStoreData { get; } = false;

        public bool ReadLocalDynamicConfig { get; } = false;
        public bool HideSplashScreen { get; } = false;

        // Seconds
        public int RefreshIntervall { get; } = 30;
        public int RefreshDetailIntervall { get; } = 30;
        public int BadgeRefreshIntervall { get; } = 60;
        public int CacheTimeLiveGames { get; } = 10;
        public int CacheTimeUpcomingGames { get; } = 60;
        public int CacheTimeHistoryGames { get; } = 60;
    }
}
