/*
 * Runs the launch animation and then swaps the whole app over to the tabbed main screen. Each time
 * the page appears, OnAppearing starts ScaleIcon, which reads RestConfig.HideSplashScreen and
 * either skips straight to ShowPage or plays a chain of icon and logo animations first. ShowPage
 * calls the static SetupPages, which builds the tab container, makes it
 * Application.Current.MainPage, styles it from app resources and stores it in
 * App.TabbedNavigation. A handler on that container sets App.CurrentGamePage and sends
 * MessagingCenter messages whenever the selected tab changes.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using JallaVio.FreshMVVMPageColor;
using JallaVio.Model.REST.Config;
using JallaVio.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Application = Xamarin.Forms.Application;

namespace JallaVio
{
    public partial class SplashPage : ContentPage
    {
        public SplashPage()
        {
            this.InitializeComponent();
            // Hides the bar that a surrounding NavigationPage would otherwise draw above the
            // splash content.
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // ScaleIcon is async void and is not awaited, so OnAppearing returns at once and any
            // exception inside the animation chain cannot be caught here.
            ScaleIcon();
        }

        async void ScaleIcon()
        {
            RestConfig restConfig = new RestConfig();

            if (restConfig.HideSplashScreen)
            {
                await ShowPage();
            }
            else
            {
                // When the splash is shown, the steps run in sequence: 200 + 500 + 700 + 700 + 500
                // ms, about 2.6 seconds before ShowPage.
                await Task.Delay(200);

                await SplashIcon.ScaleTo(0.5, 500, Easing.CubicInOut);
                // The three animations run in parallel. The logo fades in while the icon grows
                // 100-fold and fades out, so the logo appears to emerge from the icon.
                await Task.WhenAll(
                    SplashLogo.FadeTo(1, 700, Easing.CubicInOut),
                    SplashIcon.ScaleTo(100, 700, Easing.CubicInOut),
                    SplashIcon.FadeTo(0, 700, Easing.CubicInOut)
                );
                await Task.Delay(700);
                await Task.WhenAll(
                    SplashLogo.ScaleTo(100, 500, Easing.CubicInOut),
                    SplashLogo.FadeTo(0, 500, Easing.CubicInOut)
                );
                await ShowPage();
            }
        }

        private async Task ShowPage()
        {
            // SetupPages replaces MainPage before the pop, so the pop only empties the splash
            // page's own stack, without animation.
            SetupPages(0);
            await Navigation.PopToRootAsync(false);
        }

        /// <summary>
        /// tabpage indexes Children after the tabs are added. Only one tab is added, so only 0 is
        /// valid. Any other value throws inside the try, is logged, and skips the colours,
        /// App.TabbedNavigation and the handler, although MainPage has already been replaced.
        /// </summary>
        public static void SetupPages(int tabpage)
        {
            FreshMVVMPageColor.SpecialTabbedNavigationContainer tabbeds = new FreshMVVMPageColor.SpecialTabbedNavigationContainer();

            var androidPlatformTabbed = tabbeds.On<Xamarin.Forms.PlatformConfiguration.Android>();
            // Moves the Android tab bar to the bottom; other platforms ignore this setting.
            androidPlatformTabbed.SetToolbarPlacement(ToolbarPlacement.Bottom);

            // The theme is loaded before the colour resources below are read, so those lookups see
            // the selected theme.
            AppService.LoadSelectedTheme();

            try
            {

                // The Android title overrides this default. The handler below still accepts either
                // title for the multicheck tab.
                string MultiCheckTabeName = L10n.Localize("ComboTipTabPageTitle", "ComboTip");
                if (Device.RuntimePlatform == Device.Android)
                {
                    MultiCheckTabeName = L10n.Localize("ComboTipTabPageTitle_Android", "Multicheck");

                }

                // Setup Tabs 
                tabbeds.AddTab<SetupPageModel>(L10n.Localize("LiveGameTabPageTitle", "Livespiele"), "LiveTabIcon.png", null);

                Application.Current.MainPage = tabbeds;
                tabbeds.SelectedItem = tabbeds.Children[tabpage];

                // Each lookup throws if the resource key is missing, which ends setup in the catch
                // block below.
                tabbeds.BarTextColor = (Color)Application.Current.Resources["NavigationBarActiveTextColor"];
                tabbeds.BarBackgroundColor = (Color)Application.Current.Resources["NavigationBarColor"];
                tabbeds.SelectedTabColor = (Color)Application.Current.Resources["NavigationBarActiveTextColor"];
                tabbeds.UnselectedTabColor = (Color)Application.Current.Resources["NavigationBarTextColor"];

                App.TabbedNavigation = tabbeds;

                // Tabs are recognised by comparing the current page title with localized strings,
                // so a tab title must match its translation exactly. The checks are independent
                // ifs, not else-ifs, so every matching branch runs.
                tabbeds.CurrentPageChanged += (object sender, EventArgs e) =>
                {
                    SpecialTabbedNavigationContainer p = Application.Current.MainPage as SpecialTabbedNavigationContainer;
                    if (p != null)
                    {
                        if (p.CurrentPage.Title == L10n.Localize("LiveGameTabPageTitle", "Livespiele"))
                        {
                            App.CurrentGamePage = App.CurrentPageForTemplateSelectorType.LiveGamePage;
                        }
                        if (p.CurrentPage.Title == L10n.Localize("TipHistoryTabPageTitle", "Beobachtete Wetten"))
                        {
                            App.CurrentGamePage = App.CurrentPageForTemplateSelectorType.HistoryGamePage;
                            // Subscribers listen for these message names with the Application as
                            // sender and a string argument. The empty string carries no data.
                            Xamarin.Forms.MessagingCenter.Send<Xamarin.Forms.Application, string>(Xamarin.Forms.Application.Current, "LoadHistoryGames", "");
                        }
                        if ((p.CurrentPage.Title == MultiCheckTabeName) || (p.CurrentPage.Title == L10n.Localize("ComboTipTabPageTitle", "ComboTip")))
                        {
                            App.CurrentGamePage = App.CurrentPageForTemplateSelectorType.MultiCheck;
                            Xamarin.Forms.MessagingCenter.Send<Xamarin.Forms.Application, string>(Xamarin.Forms.Application.Current, "LoadMultiCheck", "");
                        }
                        if (p.CurrentPage.Title == L10n.Localize("FavoritTabPageTitle", "Favorit"))
                        {
                            App.CurrentGamePage = App.CurrentPageForTemplateSelectorType.Favorit;
                            Xamarin.Forms.MessagingCenter.Send<Xamarin.Forms.Application, string>(Xamarin.Forms.Application.Current, "LoadFavoritGames", "");
                        }

                        if (p.CurrentPage.Title == L10n.Localize("UpcomingEventsTabPageTitle", "Anstehend"))
                        {
                            App.CurrentGamePage = App.CurrentPageForTemplateSelectorType.Favorit;
                            Xamarin.Forms.MessagingCenter.Send<Xamarin.Forms.Application, string>(Xamarin.Forms.Application.Current, "LoadUpcomingEvents", "");
                        }

                    }
                };
            }
            catch (Exception e)
            {
                Console.WriteLine("Error creating Tab pages: " + e.Message);
            }
        }
    }
}
