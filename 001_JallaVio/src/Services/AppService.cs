/*
 * Holds app-wide static state: user and purchase status, platform, build and device strings, the
 * REST configuration, the dynamic config model and the selected theme. Other code reads and writes
 * these members directly, so every value is shared across the whole process. LoadSelectedTheme
 * turns SelectedThemeString into a theme and hands it to ThemeManager to apply. ThemeManager may
 * then overwrite SelectedThemeString from the stored setting.
 */
using System;
using EvteFen.Model.Login;

namespace JallaVio.Services
{
    public class AppService
    {
        public enum UserStates
        {
            NoRegistration,
            Registered,
            RegisterConfirmed,
            LoggedIn,
            LoggedOut
        }
        public static UserStates Userstate { get; set; } = UserStates.NoRegistration;

        public static string UserId { get; set; } = "";

        public static bool NaviIsActive { get; set; } = false;

        public enum PurchaseStates
        {
            Light,
            TrialMode,
            Premium
        }
        public static PurchaseStates PurchaseSate { get; set; } = PurchaseStates.Light;
        public static Purchase Purchase { get; set; }
        public static TrialMode TrialMode { get; set; }
        public static bool IsAdmin { get; set; } = false;

        public enum PlatformType
        {
            iOS,
            Android
        }

        public static PlatformType Platform;

        /// <summary>
        /// Created once with the type and exposed through a getter only, so callers can change its
        /// members but cannot replace the instance.
        /// </summary>
        private static Model.REST.Config.RestConfig _RestConfig = new Model.REST.Config.RestConfig();
        public static Model.REST.Config.RestConfig RestConfig
        {
            get { return _RestConfig; }
        }
        public static string BuildNumber = "";
        public static string AppVersion = "";
        public static string DeviceUuid = "";
        public static string GameDetailStatus = "";
        public static string StoreUrl = "";
        public static Themes.AppTheme SelectedTheme = new Themes.AppTheme() { ThemeId = Themes.ThemeManager.Themes.Dark };
        public static string SelectedThemeString = "Dark";
        public static string BundleIdentifier = "";
        public static string Client_Id2 = "";
        public static string Client_Secret = "";
        private static AppService currentAppService;

        /// <summary>
        /// Creates a single instance on first access and returns that same instance on every later
        /// access.
        /// </summary>
        public static AppService CurrentAppService
        {
            get
            {
                if (currentAppService == null)
                {
                    currentAppService = new AppService();
                }
                return currentAppService;
            }
        }

        public static Model.REST.DynamicContent.DynamicConfigModel DynamicConfig
        {
            get; set;
        }

        /// <summary>
        /// Matches the string case-insensitively through ToUpper, so "light" and "LIGHT" both pick
        /// Light. Null and any unrecognised value fall back to Dark.
        /// </summary>
        public static void LoadSelectedTheme()
        {
            if (SelectedThemeString != null)
            {
                switch (SelectedThemeString.ToUpper())
                {
                    case "DARK":
                        SelectedTheme = new Themes.AppTheme() { ThemeId = Themes.ThemeManager.Themes.Dark };
                        break;
                    case "LIGHT":
                        SelectedTheme = new Themes.AppTheme() { ThemeId = Themes.ThemeManager.Themes.Light };
                        break;
                    default:
                        SelectedTheme = new Themes.AppTheme() { ThemeId = Themes.ThemeManager.Themes.Dark };
                        break;
                }
            }
            else
            {
                SelectedTheme = new Themes.AppTheme() { ThemeId = Themes.ThemeManager.Themes.Dark };
            }
            // CurrentTheme must be set before LoadTheme runs, because LoadTheme applies it
            // whenever the stored AppTheme value is not "Light".
            Themes.ThemeManager.CurrentTheme = SelectedTheme.ThemeId;
            Themes.ThemeManager.LoadTheme();
        }
    }
}
