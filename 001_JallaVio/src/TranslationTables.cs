/*
 * Translates UI text from semicolon-separated CSV tables, one table per supported language.
 * InitStaticValues must run first. It settles App.Language from the stored database value or the
 * device locale, then loads every language file into one static dictionary. L10n.Localize and the
 * XAML TranslateExtension both end in Translate, which prefixes the key with the current culture
 * name. Missing entries yield a visible marker string instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvteFen.Services;
using FreshMvvm;
using JallaVio.Interfaces;


namespace JallaVio
{
    public class L10n
    {
        /// <summary>
        /// Both locale calls go to the platform's registered ILocale implementation through
        /// DependencyService.
        /// </summary>
        public static void SetLocale() => DependencyService.Get<ILocale>().SetLocale();
        
        public static string Locale() => DependencyService.Get<ILocale>().GetCurrent();
       
        /// <summary>
        /// The comment argument is ignored. Only the key and the current App.Language decide the
        /// result.
        /// </summary>
        public static string Localize(string key, string comment)
        {
            return TranslationTables.Translate(key);
        }
    }

    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }
        
        /// <summary>
        /// A null Text yields null. Any other Text is used as the key, so an unknown key shows the
        /// not-found marker in the UI.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return null;
            return L10n.Localize(Text, Text);
        }
    }

    public class TranslationTables
    {
        /// <summary>
        /// Keys combine culture and element, for example "de-DE#LiveGameTabPageTitle", so one table
        /// holds all languages at once.
        /// </summary>
        static Dictionary<string, string> TranslationTable = new Dictionary<string, string>();

        static List<string> LanguagesToImport = new List<string>()
        {
            "languages.de-DE.csv",
            "languages.en-US.csv",
            "languages.tr-TR.csv",
            "languages.zh-CN.csv",
            "languages.it-IT.csv",
            "languages.sr-RS.csv"
        };

        /// <summary>
        /// For German and "LiveGameTabPageTitle", the lookup key is "de-DE#LiveGameTabPageTitle". A
        /// miss returns "&lt;TranslationNotFound for LiveGameTabPageTitle&gt;". Before LoadCsv has
        /// run, the table is empty, so every call misses.
        /// </summary>
        public static string Translate(string elementName)
        {
            string notFoundString = "<TranslationNotFound for " + elementName + ">";

            string cultureNameWithLanguageCode = getCultureFromAppLanguage();

            if (TranslationTable.ContainsKey(cultureNameWithLanguageCode + "#" + elementName))
            {
                return TranslationTable[cultureNameWithLanguageCode + "#" + elementName];
            }
            else
            {
                return notFoundString;
            }
        }

        static void LoadCsv()
        {
            // Clearing first allows a reload, but the Add calls below still throw on a key
            // repeated within or across the files, and that exception leaves this method.
            TranslationTable.Clear();


            LocalStorageService LocalFileIO = new LocalStorageService();

            foreach (var language in LanguagesToImport)
            {
                // The split accepts Windows, old Mac and Unix line endings in the same file.
                foreach (var line in Regex.Split(LocalFileIO.Load(language), "\r\n|\r|\n"))
                {
                    // The first column is taken as the full key, so it must already carry the
                    // "culture#" prefix. A line with a semicolon in its value has more than two
                    // fields and is dropped, and so are blank lines.
                    string[] v = line.Split(';');
                    if (v.Length == 2) {
                        // Literal backslash-n and backslash-r sequences in the file become real
                        // line breaks.
                        string replValue = v[1].Replace("\\n", "\n").Replace("\\r", "\r");
                        TranslationTable.Add(v[0], replValue); //Load columns into the translation table
                    }

                }
            }

        }
       
        /// <summary>
        /// The language is settled first, then all six tables are loaded whatever the language.
        /// </summary>
        public static void InitStaticValues() {
            SetAppLanguageOnDeviceUILanguageORLocalDBLanguageValue();
            LoadCsv();
        }

        public static string GetRouteURLLanguageCultureByLanguage()
        {
            // Two-letter codes for route URLs. English and any value not listed fall back to "en".
            var languageCulture = "en";
            switch (App.Language)
            {
                
                case App.LanguageType.German :
                    languageCulture = "de";
                    break;
                case App.LanguageType.English :
                    languageCulture = "en";
                    break;
                case App.LanguageType.Turkish :
                    languageCulture = "tr";
                    break;
                case App.LanguageType.Chinese:
                    languageCulture = "zh";
                    break;
                case App.LanguageType.Italian :
                    languageCulture = "it";
                    break;
                case App.LanguageType.Serbian :
                    languageCulture = "sr";
                    break;
                default:
                    languageCulture = "en";
                    break;
            }
            return languageCulture;
        }
         
        static string getCultureFromAppLanguage()
        {
            // English and any unlisted value map to en-US, matching the en-US CSV file.
            string cultureName = "en-US";
            if (App.Language == App.LanguageType.German) { cultureName = "de-DE"; }
            if (App.Language == App.LanguageType.Turkish) { cultureName = "tr-TR"; }
            if (App.Language == App.LanguageType.Chinese) { cultureName = "zh-CN"; }
            if (App.Language == App.LanguageType.Italian) { cultureName = "it-IT"; }
            if (App.Language == App.LanguageType.Serbian) { cultureName = "sr-RS"; }
            return cultureName;
        }

        static void SetAppLanguageOnDeviceUILanguageORLocalDBLanguageValue() {

            try { 

                // A failed resolve or database read ends in the outer catch, which logs the error
                // and leaves App.Language unchanged.
                var dataBase = FreshIOC.Container.Resolve<IDatabase>();

                string dblanguage = dataBase.ReadDBValue("AppLanguage");


                if (dblanguage == "English") { App.Language = App.LanguageType.English; }
                if (dblanguage == "German") { App.Language = App.LanguageType.German; }
                if (dblanguage == "Turkish") { App.Language = App.LanguageType.Turkish; }
                if (dblanguage == "Chinese") { App.Language = App.LanguageType.Chinese; }
                if (dblanguage == "Italian") { App.Language = App.LanguageType.Italian; }
                if (dblanguage == "Serbian") { App.Language = App.LanguageType.Serbian; }

                // The locale is consulted whenever App.Language still equals the enum's default
                // value. That happens when no stored name matched, or when the stored name maps to
                // that default value.
                if (App.Language == default(App.LanguageType))
                {
                    string locale = "";
                    try { 
                        // If the platform call throws, locale stays empty and the else branch
                        // picks English. If it returns null, ToUpper throws into the outer catch
                        // and nothing is stored.
                        locale = L10n.Locale();
                    }
                    catch (Exception e) { Console.WriteLine("Error L10n.Locale {0}", e.Message); };

                    // The case-insensitive prefix matches any German region, such as "de-AT" or
                    // "de-CH". Every other locale becomes English, and the choice is saved so
                    // later launches skip this check.
                    if (locale.ToUpper().StartsWith("DE-"))
                    {
                        App.Language = App.LanguageType.German;
                        dataBase.UpdateDBValue("AppLanguage", "German");
                    }
                    else
                    {
                        App.Language = App.LanguageType.English;
                        dataBase.UpdateDBValue("AppLanguage", "English");
                    }
                }
            }
            catch (Exception e) {
                Console.WriteLine("SetAppLanguageOnDeviceUILanguageORLocalDBLanguageValue {0}", e.Message);
            }
        }
    }
}
