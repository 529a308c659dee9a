/*
 * Applies the app's colour theme by swapping the merged resource dictionaries of the running
 * application. LoadTheme reads the stored "AppTheme" value and then calls ChangeTheme.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace JallaVio.Themes
{
    public static class ThemeManager
    {
        /// <summary>
        /// Clears every merged dictionary before adding the single theme dictionary. Nothing
        /// changes when MergedDictionaries is null.
        /// </summary>
        public static void ChangeTheme(Themes theme)
        {
            ICollection<ResourceDictionary> mergedDictionaries = Application.Current.Resources.MergedDictionaries;
            if (mergedDictionaries != null)
            {
                mergedDictionaries.Clear();
                switch (theme)
                {
                    case Themes.Dark:
                        mergedDictionaries.Add(new DarkTheme());
                        break;
                    case Themes.Light:
                        mergedDictionaries.Add(new LightTheme());
                        break;
                    default:
                        mergedDictionaries.Add(new DarkTheme());
                        break;
                }
            }
        }

        public static void LoadTheme()
        {
            var database = FreshMvvm.FreshIOC.Container.Resolve<Interfaces.IDatabase>();

            string theme = database.ReadDBValue("AppTheme");

            // Only an exact "Light" selects Light. Otherwise the dictionary follows CurrentTheme,
            // while App.Theme and SelectedThemeString are set to their dark values.
            var appTheme = CurrentTheme;

            App.Theme = App.ThemeType.DarkTheme;

            Services.AppService.SelectedThemeString = "Dark";

            if (theme == "Light")
            {
                appTheme = Themes.Light;
                App.Theme = App.ThemeType.LightTheme;
                Services.AppService.SelectedThemeString = "Light";
            }
            ChangeTheme(appTheme);
        }

        public enum Themes
        {
            Dark,
            Light
        }
        public static Themes CurrentTheme;
    }
}
