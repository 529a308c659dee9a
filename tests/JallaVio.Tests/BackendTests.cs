/*
 * Calls the app's LoginService and RESTService directly against a Backend process, without the UI.
 * xUnit makes a new instance for each test, so properties is fresh each time, while the static
 * user state of AppService is reset in the constructor. Start has to run before the services are
 * built, since it sets the backend address they read. Tests whose login raises an alert answer it
 * through FormsPlatform.Answer.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using EvteFen.Model.Json;
using EvteFen.Services;
using JallaVio.Model.REST;
using JallaVio.Services;
using Xunit;

namespace JallaVio.Tests
{
    /// <summary>
    /// The app's REST layer and login against the backend stand-in.
    /// </summary>
    public class BackendTests
    {
        readonly PropertiesService properties = new PropertiesService();
        /// <summary>
        /// Set by Start, so null until a test calls it.
        /// </summary>
        LoginService login;
        RESTService rest;

        public BackendTests()
        {
            FormsPlatform.Ensure();
            // Static state shared by all tests, reset so that an earlier login does not carry
            // over.
            AppService.Userstate = AppService.UserStates.NoRegistration;
        }

        /// <summary>The backend for the test; the services are made afterwards, as the app reads its address.</summary>
        Backend Start(params string[] settings)
        {
            var backend = new Backend(settings);
            login = new LoginService(properties);
            rest = new RESTService(new RemoteRepository(properties), login);
            return backend;
        }

        [Fact]
        public async Task A_registered_and_confirmed_user_logs_in_and_gets_the_live_games()
        {
            using var backend = Start();
            var email = Accounts.NewEmail();
            await Accounts.Confirmed(backend, email);

            await login.SetLoginData(email, "Secret1");
            Assert.True(await login.Login());

            // A successful login sets the user state to LoggedIn and, for an account without
            // premium, the purchase state to Light.
            Assert.Equal(AppService.UserStates.LoggedIn, AppService.Userstate);
            Assert.Equal(AppService.PurchaseStates.Light, AppService.PurchaseSate);
            var games = await rest.GetLiveGames();
            Assert.NotEmpty(games);
            Assert.All(games, g => Assert.Equal("1", g.Time_Status));
        }

        [Fact]
        public async Task A_wrong_password_is_refused_with_an_alert_and_logs_out()
        {
            using var backend = Start();
            var email = Accounts.NewEmail();
            await Accounts.Confirmed(backend, email);

            await login.SetLoginData(email, "Wrong1");
            // Not awaited yet: the login waits on its alert, which has to be answered first;
            // Answer returns the alert text.
            var loggingIn = login.Login();
            Assert.Contains("Incorrect e-mail or password.", FormsPlatform.Answer("OK"));

            Assert.False(await loggingIn);
            Assert.Equal(AppService.UserStates.LoggedOut, AppService.Userstate);
            // After the failed login the REST call gives null instead of games.
            Assert.Null(await rest.GetLiveGames());
        }

        [Fact]
        public async Task A_wrong_code_does_not_confirm_the_account()
        {
            using var backend = Start();
            var email = Accounts.NewEmail();
            // Registered but never confirmed.
            var registered = await rest.PostRegister(new RegistrationModel { Email = email, Password = "Secret1", ConfirmPassword = "Secret1", lng = "en" });
            var code = backend.MailedCode(email, "register");

            // A code that differs from the mailed one.
            var refused = await rest.GetConfirmMail(code == "AAAAAA" ? "BBBBBB" : "AAAAAA");

            Assert.False(refused.Ok);
            Assert.Equal("F03", refused.Code);
            await login.SetLoginData(email, "Secret1");
            var loggingIn = login.Login();
            // The failed login raises an alert that must be answered before its task can finish.
            FormsPlatform.Answer("OK");
            Assert.False(await loggingIn);
        }

        [Fact]
        public async Task An_expired_access_token_is_renewed_by_the_refresh_token()
        {
            // On this backend access tokens last 2 seconds.
            using var backend = Start("--AccessTokenSeconds", "2");
            var email = Accounts.NewEmail();
            await Accounts.Confirmed(backend, email);
            await login.SetLoginData(email, "Secret1");
            Assert.True(await login.Login());
            var firstToken = properties.GetProperty("access_token");

            // 3 seconds exceed the 2-second lifetime, so the next call meets an expired token;
            // games still arrive and the stored access token has changed, so it was renewed.
            Thread.Sleep(3000);
            var games = await rest.GetLiveGames();

            Assert.NotEmpty(games);
            Assert.NotEqual(firstToken, properties.GetProperty("access_token"));
        }
    }
}
