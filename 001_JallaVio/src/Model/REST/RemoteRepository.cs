/*
 * Sends JSON requests to a REST backend and returns the response body as a string. Each method
 * builds its URL from the configured domain and a route key, attaches client-id, x-api-version and
 * a Bearer token read from stored properties, and runs one GET, POST or PUT on a client with the
 * configured timeout. App.NetworkError is shared state: it is cleared once a request goes ahead
 * and set true when an exception is caught. Failures do not throw; blank routes, missing bodies
 * and, except for login, a logged-out user give an empty string, while exceptions give "" or null
 * depending on the method.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using JallaVio.Helper;
using JallaVio.Interfaces;
using JallaVio.Model.REST.Config;
using JallaVio.Services;
using FreshMvvm;
using EvteFen.Services.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JallaVio.Model.REST
{
    /// <summary>
    /// Remote repository.
    /// </summary>
    public class RemoteRepository : IRemoteRepository
    {
        // Networking: each request builds its own handler and client, so requests running at the
        // same time share neither.
        readonly RestConfig restConfig = new RestConfig();

        // iOc
        readonly IPropertiesService propertiesService;

        /// <summary>
        /// Initializes a new instance of the <see cref = "RemoteRepository"/> class.
        /// </summary>
        public RemoteRepository(IPropertiesService iPropertiesService)
        {
            // The access token is read from this service on every call rather than cached, so a
            // token stored between calls is used by the next request.
            propertiesService = iPropertiesService;
        }

        /// <summary>
        /// Gets the http async.
        /// </summary>
        /// <param name="routeKey">Route key.</param>
        public async Task<string> GetHttpAsync(string routeKey, string data = "", bool post=false, string restXApiVersion=null)
        {
            try
            {
                // Only null falls back to the configured version; an empty string is sent as the
                // header value as it stands.
                if (restXApiVersion == null)
                    restXApiVersion = restConfig.XApiVersion;

                if (AppService.Userstate == AppService.UserStates.LoggedOut)
                    return "";

                // A null, empty or whitespace-only route returns "" without any request being
                // made.
                if (string.IsNullOrEmpty(routeKey) || string.IsNullOrWhiteSpace(routeKey))
                    return "";

                // This is cleared only after the guards pass, so an early return leaves the flag
                // from the previous call unchanged.
                App.NetworkError = false;

                // The route token "@@language@@" is replaced with the current language culture
                // before HTML entities are decoded, so a route holding "&amp;" becomes a literal
                // "&".
                string remoteServiceUrl = HttpUtility.HtmlDecode((restConfig.Domain + routeKey).Replace("@@language@@", TranslationTables.GetRouteURLLanguageCultureByLanguage()));
                string clientId = restConfig.ClientId;
                string accessToken = propertiesService.GetProperty("access_token");
                StringContent httpContent = null;
                // Whitespace-only data counts as no body here. A GET never sends the content, and
                // a POST with no content returns "" below.
                if (!string.IsNullOrWhiteSpace(data))
                {
                    httpContent = new StringContent(data, Encoding.UTF8, "application/json");
                }
                // The client is built on this handler, and disposing the client at the end of the
                // using block also disposes the handler.
                var clientHandler = new HttpClientHandler();

                using (var httpClient = new HttpClient(clientHandler))
                {
                    // HttpTimeout is in milliseconds, so 30000 gives 30 seconds. A request that
                    // runs past it throws, which the catch below turns into "".
                    httpClient.Timeout = TimeSpan.FromMilliseconds(restConfig.HttpTimeout);

                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(restConfig.ContentTypeJson));
                    httpClient.DefaultRequestHeaders.Add("client-id", clientId);
                    httpClient.DefaultRequestHeaders.Add("x-api-version", restXApiVersion);
                    httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    // The flag chooses POST over GET; a POST needs a non-blank body.
                    if (post == true)
                    {
                        if (httpContent == null)
                            return "";
                        var httpResponse = await httpClient.PostAsync(remoteServiceUrl, httpContent).ConfigureAwait(true);

                        // Only 401 is mapped to the literal string "401". Any other status, such
                        // as 500, falls through and its body is returned. Callers must therefore
                        // tell "401" apart from a real body.
                        if (httpResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                            return "401";

                        return await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(true);
                    }
                    else
                    {
                        // The GET path applies the same 401 mapping as the POST path.
                        var httpResponse = await httpClient.GetAsync(remoteServiceUrl);
                        if (httpResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                            return "401";
                        return await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(true);
                    }
                }
            }
            catch (Exception ex)
            {
                App.NetworkError = true;
                // The report is started but not awaited, so "" is returned at once and any failure
                // inside the report is not observed here.
                Task.Run(async () =>
                {
                    await AnalyticsService.Report(ex);
                });
                System.Console.WriteLine(ex.ToString());
                // This is the same "" the guards return, so only App.NetworkError shows that the
                // request itself failed.
                return "";
            }
        }

        /// <summary>
        /// Posts the http async.
        /// </summary>
        public async Task<string> PostHttpAsync(string routeKey, string data, string restXApiVersion=null)
        {
            try
            {
                if (restXApiVersion == null)
                    restXApiVersion = restConfig.XApiVersion;

                if (AppService.Userstate == AppService.UserStates.LoggedOut)
                    return "";
                
                // As in GetHttpAsync, a blank route sends nothing and returns "".
                if (string.IsNullOrEmpty(routeKey) || string.IsNullOrWhiteSpace(routeKey))
                    return "";

                App.NetworkError = false;

                // The URL is built the same way as in GetHttpAsync, with the same token
                // replacement and decoding.
                string remoteServiceUrl = HttpUtility.HtmlDecode((restConfig.Domain + routeKey).Replace("@@language@@", TranslationTables.GetRouteURLLanguageCultureByLanguage()));
                string clientId = restConfig.ClientId;
                string accessToken = propertiesService.GetProperty("access_token");
                StringContent httpContent = null;
                // Only null or empty data is rejected here. Unlike GetHttpAsync, whitespace-only
                // data is still sent as the body.
                if (data != null && !string.IsNullOrEmpty(data))
                {
                    httpContent = new StringContent(data, Encoding.UTF8, "application/json");
                }
                if (httpContent == null)
                    return "";

                var clientHandler = new HttpClientHandler();

                using (var httpClient = new HttpClient(clientHandler))
                {
                    httpClient.Timeout = TimeSpan.FromMilliseconds(restConfig.HttpTimeout);

                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(restConfig.ContentTypeJson));
                    httpClient.DefaultRequestHeaders.Add("client-id", clientId);
                    httpClient.DefaultRequestHeaders.Add("x-api-version", restXApiVersion);
                    httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    // No status is mapped here, so a 401 or any error status returns the server's
                    // body like a success.
                    var httpResponse = await httpClient.PostAsync(remoteServiceUrl, httpContent);
                    return await httpResponse.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                App.NetworkError = true;
                Task.Run(async () =>
                {
                    await AnalyticsService.Report(ex);
                });
                System.Console.WriteLine(ex.Message);
                // An exception gives null here, while the guards give "", so callers must check
                // for both values.
                return null;
            }
        }
        
        /// <summary>
        /// Posts the http async.
        /// </summary>
        public async Task<string> LoginPostHttpAsync(string routeKey, string data, string restXApiVersion = null)
        {
            try
            {
                if (restXApiVersion == null)
                    restXApiVersion = restConfig.XApiVersion;

                // There is no logged-out check, so this request goes out even while Userstate is
                // LoggedOut. The stored access token, if any, is still sent in the Authorization
                // header.
                if (string.IsNullOrEmpty(routeKey) || string.IsNullOrWhiteSpace(routeKey))
                    return "";

                App.NetworkError = false;

                string remoteServiceUrl = HttpUtility.HtmlDecode((restConfig.Domain + routeKey).Replace("@@language@@", TranslationTables.GetRouteURLLanguageCultureByLanguage()));
                string clientId = restConfig.ClientId;
                string accessToken = propertiesService.GetProperty("access_token");
                StringContent httpContent = null;
                // Null or empty data returns "" before any client is built.
                if (data != null && !string.IsNullOrEmpty(data))
                {
                    httpContent = new StringContent(data, Encoding.UTF8, "application/json");
                }
                if (httpContent == null)
                    return "";

                var clientHandler = new HttpClientHandler();

                using (var httpClient = new HttpClient(clientHandler))
                {
                    httpClient.Timeout = TimeSpan.FromMilliseconds(restConfig.HttpTimeout);

                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(restConfig.ContentTypeJson));
                    httpClient.DefaultRequestHeaders.Add("client-id", clientId);
                    httpClient.DefaultRequestHeaders.Add("x-api-version", restXApiVersion);
                    httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    // Every status is returned as its raw body; a failed login is not mapped to
                    // "401".
                    var httpResponse = await httpClient.PostAsync(remoteServiceUrl, httpContent);
                    return await httpResponse.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                App.NetworkError = true;
                Task.Run(async () =>
                {
                    await AnalyticsService.Report(ex);
                });
                System.Console.WriteLine(ex.Message);
                // As in PostHttpAsync, an exception gives null rather than "".
                return null;
            }
        }
        

        /// <summary>
        /// Puts the http async.
        /// </summary>
        public async Task<string> PutHttpAsync(string routeKey, string data, string restXApiVersion = null)
        {
            try
            {
                // Unlike the other methods, the flag is cleared before the guards, so even a
                // logged-out early return resets it.
                App.NetworkError = false;

                if (restXApiVersion == null)
                    restXApiVersion = restConfig.XApiVersion;

                if (AppService.Userstate == AppService.UserStates.LoggedOut)
                    return "";

                if (string.IsNullOrEmpty(routeKey) || string.IsNullOrWhiteSpace(routeKey))
                    return "";

                // This runs on every PUT that passes the guards, before the URL is built. An
                // exception thrown here is caught below and gives "".
                PurchaseHelper.CheckPurchaseSate();

                string remoteServiceUrl = HttpUtility.HtmlDecode((restConfig.Domain + routeKey).Replace("@@language@@", TranslationTables.GetRouteURLLanguageCultureByLanguage()));
                string clientId = restConfig.ClientId;
                string accessToken = propertiesService.GetProperty("access_token");
                StringContent httpContent = null;
                if (data != null && !string.IsNullOrEmpty(data))
                {
                    httpContent = new StringContent(data, Encoding.UTF8, "application/json");
                }

                // A PUT without a body returns "" and makes no request.
                if (httpContent == null)
                    return "";

                var clientHandler = new HttpClientHandler();

                using (var httpClient = new HttpClient(clientHandler))
                {
                    httpClient.Timeout = TimeSpan.FromMilliseconds(restConfig.HttpTimeout);

                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(restConfig.ContentTypeJson));
                    httpClient.DefaultRequestHeaders.Add("client-id", clientId);
                    httpClient.DefaultRequestHeaders.Add("x-api-version", restXApiVersion);
                    httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    // No 401 mapping is applied, so callers get the raw body for every status.
                    var httpResponse = await httpClient.PutAsync(remoteServiceUrl, httpContent);
                    return await httpResponse.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                App.NetworkError = true;
                Task.Run(async () =>
                {
                    await AnalyticsService.Report(ex);
                });
                Console.WriteLine(ex.ToString());
                // Exceptions give "" here, matching GetHttpAsync rather than the null of the POST
                // methods.
                return "";
            }
        }

    }
}
