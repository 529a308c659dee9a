/*
 * Starts the app on a splash page inside a navigation page, records the screen size in
 * device-independent units, registers the service singletons with FreshIOC, loads the translation
 * tables and wires up the Firebase push notification handlers. A set of public static fields acts
 * as app-wide state that other code can read and write. Incoming push payloads are copied into
 * PushNotificationObjectDict, and the "ShowDiagramBasedOnPushNotification" message is then sent so
 * that a subscriber can act on that dictionary. The lifecycle overrides only raise the check
 * flags.
 */
using JallaVio;
using JallaVio.Interfaces;
using JallaVio.Model.REST;
using static FreshMvvm.FreshIOC;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using EvteFen.Services;
using EvteFen.Services.Interfaces;
using JallaVio.Services;
using JallaVio.Services.Interfaces;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Xamarin.Essentials;
using JallaVio.FreshMVVMPageColor;
using System.Linq;

namespace JallaVio
{
    public partial class App : Application
    {
        /// <summary>
        /// Every value except NotSet maps to a two-letter topic tag in InitRegisterForTopic and
        /// GetLanguageSetting; NotSet falls through to the default "en".
        /// </summary>
        public enum LanguageType
        {
            NotSet,
            German,
            English,
            Turkish,
            Chinese,
            Italian,
            Serbian
        }

        public enum ThemeType
        {
            NotSet,
            DarkTheme,
            LightTheme
        }

        /// <summary>
        /// NotSet is the first member, so a default-initialized value of any of these enums is
        /// NotSet.
        /// </summary>
        public enum StatTimeLineType
        {
            NotSet,
            StartGame,
            EndGame,
            HalfTime,
            Goal,
            Substitution,
            YellowCard,
            YellowRedCard,
            RedCard,
            Corner
        }

        public enum StatTeamsComparisonType
        {
            NotSet,
            Absolute,
            Percent,
            Empty
        }

        public enum CurrentPageForTemplateSelectorType
        {
            NotSet,
            LiveGamePage,
            HistoryGamePage,
            MultiCheck,
            Favorit
        }

        /// <summary>
        /// Left at its default, NotSet, until assigned; the topic methods then treat it as English.
        /// </summary>
        public static LanguageType Language;

        public static ThemeType Theme;

        /// <summary>
        /// Holds the data of the latest push notification as string pairs, so it is filled before
        /// the "ShowDiagramBasedOnPushNotification" message is sent.
        /// </summary>
        public static Dictionary<string, string> PushNotificationObjectDict = new Dictionary<string, string>();

        public static bool SubscribedInternallyToPushNotification = false;

        /// <summary>
        /// Starts on LiveGamePage rather than NotSet.
        /// </summary>
        public static CurrentPageForTemplateSelectorType CurrentGamePage = CurrentPageForTemplateSelectorType.LiveGamePage;

        public static bool FirstInit = true;

        /// <summary>
        /// Read once in the constructor to decide whether language topics are subscribed.
        /// </summary>
        public static bool HasInAppPurchase = false;

        public static bool HasInAppPurchaseFromStore = true;

        public static bool IsFreeTrial = false;

        public static string IsFreeTrialDate = "";

        /// <summary>
        /// Set back to true by OnStart, OnSleep and OnResume.
        /// </summary>
        public static bool CheckFreeTrialStatus = true;

        public static string InAppBillingMessage = "";

        public static bool ShowPurchaseDialog = false;

        public static bool InitPurchaseDialog = true;

        public static bool ShowPurchase = false;

        /// <summary>
        /// Set to true by OnStart and OnResume.
        /// </summary>
        public static bool CheckSystemMessage = false;

        public static bool NetworkError = false;

        public static string LastMatchId = "";

        /// <summary>
        /// Set once in the constructor, in device-independent units rather than pixels.
        /// </summary>
        public static double ScreenWidth;

        public static double ScreenHeight;

        public static SpecialTabbedNavigationContainer TabbedNavigation { get; set; }

        public App()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            // The splash page is shown before the IoC container and translations are set up, so it
            // must not need those services while it is being built.
            MainPage = new NavigationPage(new SplashPage());

			// get screen dimensions
			ScreenWidth = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
            // Pixels divided by density give device-independent units. For example, a 1080-pixel
            // width at density 2.625 gives a ScreenWidth of about 411.4, and the height is worked
            // out the same way.
            ScreenHeight = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;

            // Registration comes before anything in this constructor that could resolve services
            // through the container.
            SetupIoC();

            // The translation tables are loaded before the push handlers are attached, because the
            // received handler translates its dialog texts.
            TranslationTables.InitStaticValues();

            // Language topics are subscribed here only if the purchase flag is already true at
            // construction.
            if (HasInAppPurchase)
            {
                InitRegisterForTopic();
            }

            HandlePushNotification();
        }

        /// <summary>
        /// Leaves at most one language topic subscribed. All six are first unsubscribed, so
        /// switching language does not keep the old topic active.
        /// </summary>
        public static void InitRegisterForTopic()
        {
            InitDregisterForTopic();

            switch (App.Language)
            {
                case App.LanguageType.German:
                    RegisterForTopic("de");
                    break;
                case App.LanguageType.English:
                    RegisterForTopic("en");
                    break;
                case App.LanguageType.Turkish:
                    RegisterForTopic("tr");
                    break;
                case App.LanguageType.Chinese:
                    RegisterForTopic("zh");
                    break;
                case App.LanguageType.Italian:
                    RegisterForTopic("it");
                    break;
                case App.LanguageType.Serbian:
                    RegisterForTopic("sr");
                    break;
                // NotSet, or any value without a case, subscribes to the English topic.
                default:
                    RegisterForTopic("en");
                    break;
            }
        }

        /// <summary>
        /// This returns the same two-letter tag that InitRegisterForTopic subscribes to, with "en"
        /// for NotSet.
        /// </summary>
        public static string GetLanguageSetting()
        {
            string tag = "en";
            switch (App.Language)
            {
                case App.LanguageType.German:
                    tag = "de";
                    break;
                case App.LanguageType.English:
                    tag = "en";
                    break;
                case App.LanguageType.Turkish:
                    tag = "tr";
                    break;
                case App.LanguageType.Chinese:
                    tag = "zh";
                    break;
                case App.LanguageType.Italian:
                    tag = "it";
                    break;
                case App.LanguageType.Serbian:
                    tag = "sr";
                    break;
                default:
                    tag = "en";
                    break;
            }

            return tag;
        }

        /// <summary>
        /// Unsubscribing from a topic the device never joined is still requested; each call goes
        /// through DeRegisterForTopic and its build check.
        /// </summary>
        public static void InitDregisterForTopic()
        {
            DeRegisterForTopic("de");
            DeRegisterForTopic("en");
            DeRegisterForTopic("tr");
            DeRegisterForTopic("zh");
            DeRegisterForTopic("it");
            DeRegisterForTopic("sr");
        }

        /// <summary>
        /// Each interface except IUserDialogs is registered as a singleton, so every resolve
        /// returns the same instance.
        /// </summary>
        private void SetupIoC()
        {
            // Database
            Container.Register<IDatabase, RealmDatabaseService>().AsSingleton();
            Container.Register<IRESTService, RESTService>().AsSingleton();
            // The existing UserDialogs.Instance object is registered directly instead of a type to
            // construct.
            Container.Register<IUserDialogs>(UserDialogs.Instance);
            Container.Register<IFavoritService, FavoritService>().AsSingleton();
            Container.Register<ILastGoalStatsService, LastGoalStatsService>().AsSingleton();
            Container.Register<IMinuteStatsService, MinuteStatsService>().AsSingleton();
            Container.Register<IPropertiesService, PropertiesService>().AsSingleton();
            Container.Register<ILoginService, LoginService>().AsSingleton();
            Container.Register<IRemoteRepository, RemoteRepository>().AsSingleton();
            Container.Register<ILocalStorageService, LocalStorageService>().AsSingleton();
            Container.Register<IDynamicConfigService, DynamicConfigService>().AsSingleton();
        }

        private void HandlePushNotification()
        {
            CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) =>
            {
            };

            // Fires when a notification arrives. After the user confirms a dialog, it sends the
            // show-diagram message.
            CrossFirebasePushNotification.Current.OnNotificationReceived += async (s, p) =>
            {

                try
                {
                    // Data from an earlier notification are dropped before the new payload is read;
                    // the last match id stays, so the same match is not opened twice in a row.
                    PushNotificationObjectDict.Clear();

                    // p.Data values are converted with ToString, so every payload value ends up
                    // stored as a string.
                    foreach (string key in p.Data.Keys)
                    {
                        string keyvalString = p.Data[key].ToString();
                        // The guard skips a key that is already present, so Add cannot throw on a
                        // duplicate.
                        if (!PushNotificationObjectDict.ContainsKey(key))
                        {
                            PushNotificationObjectDict.Add(key, keyvalString);
                        }
                    }

                    string message = String.Empty;
                    // On iOS the alert fields are read under the dotted "aps" keys, and on other
                    // platforms under plain keys. A missing key leaves the text empty rather than
                    // throwing.
                    string bodyKeyName = Device.RuntimePlatform == "iOS" ? "aps.alert.body" : "body";
                    if (false == PushNotificationObjectDict.ContainsKey(bodyKeyName))
                    {
                        message = String.Empty;
                    }
                    else
                    {
                        message = PushNotificationObjectDict[bodyKeyName];
                    }

                    string title = String.Empty;
                    string titleKeyName = Device.RuntimePlatform == "iOS" ? "aps.alert.title" : "title";
                    if (false == PushNotificationObjectDict.ContainsKey(titleKeyName))
                    {
                        title = String.Empty;
                    }
                    else
                    {
                        title = PushNotificationObjectDict[titleKeyName];
                    }

                    string matchId = String.Empty;
                    // The category value is treated as the match id; here it is only written to
                    // debug output.
                    string categoryKeyName = Device.RuntimePlatform == "iOS" ? "aps.category" : "category";
                    if (false == PushNotificationObjectDict.ContainsKey(categoryKeyName))
                    {
                        matchId = String.Empty;
                    }
                    else
                    {
                        matchId = PushNotificationObjectDict[categoryKeyName];
                    }

                    System.Diagnostics.Debug.WriteLine($"Message REC: {matchId}");

                    // Title and body are joined with a newline. If both are missing, the message
                    // is just the newline.
                    ConfirmConfig showStatConfirmConfig = new ConfirmConfig
                    {
                        Title = TranslationTables.Translate("ShowStatisticDialogTitle"),
                        Message = title + Environment.NewLine + message,
                        OkText = TranslationTables.Translate("ShowStatisticDialogOK"),
                        CancelText = TranslationTables.Translate("ShowStatisticDialogCancel")
                    };

                    // Waits for the user's choice. Cancelling leaves the dictionary filled but
                    // sends no message.
                    bool confirmed = await UserDialogs.Instance.ConfirmAsync(showStatConfirmConfig);

                    if (confirmed)
                    {
                        // Subscribers are expected to read PushNotificationObjectDict, which is
                        // already filled at this point.
                        MessagingCenter.Send<Application>(this, "ShowDiagramBasedOnPushNotification");
                    }
                }
                catch (Exception e)
                {
                    // The report runs on a background task that is not awaited, so the handler
                    // does not wait for it.
                    Task.Run(() => AnalyticsService.Report(e));
                    Console.WriteLine("Error creating Tab pages: " + e.Message);
                }
            };

            // A tapped notification skips the confirmation dialog and sends the show-diagram
            // message right after refilling the dictionary.
            CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
            {
                try
                {
                    PushNotificationObjectDict.Clear();

                    foreach (string key in p.Data.Keys)
                    {
                        string keyvalString = p.Data[key].ToString();
                        if (!PushNotificationObjectDict.ContainsKey(key))
                        {
                            PushNotificationObjectDict.Add(key, keyvalString);
                        }
                    }

                    MessagingCenter.Send<Application>(this, "ShowDiagramBasedOnPushNotification");
                }
                catch (Exception e)
                {
                    Task.Run(() => AnalyticsService.Report(e));
                    Console.WriteLine("Error creating Tab pages: " + e.Message);
                }
            };

            // Unlike the two handlers above, this one neither clears the shared dictionary nor
            // sends a message.
            CrossFirebasePushNotification.Current.OnNotificationAction += (s, p) =>
            {
                StringBuilder msg = new StringBuilder();

                // The debug dump of the payload happens only when an action identifier is present.
                if (!String.IsNullOrEmpty(p.Identifier))
                {
                    foreach (var data in p.Data)
                    {
                        System.Diagnostics.Debug.WriteLine($"{data.Key} : {data.Value}");
                    }
                }

                // Keys already in the dictionary keep their earlier values, because only new keys
                // are added from this payload.
                foreach (string key in p.Data.Keys)
                {
                    string keyvalString = p.Data[key].ToString();
                    msg.Append(key + ": " + keyvalString);
                    msg.Append(Environment.NewLine);

                    if (!PushNotificationObjectDict.ContainsKey(key))
                    {
                        PushNotificationObjectDict.Add(key, keyvalString);
                    }
                }
            };

            CrossFirebasePushNotification.Current.OnNotificationDeleted += (s, p) =>
            {
            };
        }

        /// <summary>
        /// The topic name gets the "/topics/" prefix, so "de" becomes "/topics/de".
        /// </summary>
        public static void RegisterForTopic(string topicName)
        {
            if (AppService.BundleIdentifier != "com.brilemex-software.1x2livetip-intern") // internal build - don't send push notifications
            {
                CrossFirebasePushNotification.Current.Subscribe("/topics/" + topicName);
            }
        }

        /// <summary>
        /// Mirrors RegisterForTopic with the same prefix and the same build check, so the two calls
        /// stay symmetric.
        /// </summary>
        public static void DeRegisterForTopic(string topicName)
        {
            if (AppService.BundleIdentifier != "com.brilemex-software.1x2livetip-intern") // internal build - don't send push notifications
            {
                CrossFirebasePushNotification.Current.Unsubscribe("/topics/" + topicName);
            }
        }

        /// <summary>
        /// Raises both flags, so a system-message check and a free-trial check are requested on
        /// every start.
        /// </summary>
        protected override void OnStart()
        {
            CheckSystemMessage = true;
            CheckFreeTrialStatus = true;
        }

        /// <summary>
        /// Only the free-trial flag is raised when the app goes to sleep; the system-message flag
        /// is left unchanged.
        /// </summary>
        protected override void OnSleep()
        {
            CheckFreeTrialStatus = true;
        }

        /// <summary>
        /// Resuming requests both checks again, just like a fresh start.
        /// </summary>
        protected override void OnResume()
        {
            CheckSystemMessage = true;
            CheckFreeTrialStatus = true;
        }

    }
}
