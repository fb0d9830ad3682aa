using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using LoopCalc.Properties;

namespace LoopCalc
{
    /// <summary>
    /// Program start and language switching: the string dictionary of the chosen language is merged
    /// over the default (English) one, which stays underneath for any key a translation lacks.
    /// </summary>
    public partial class App : Application
    {
        private static readonly CultureInfo DefaultLanguage = new CultureInfo("en-GB");
        private static readonly Dictionary<string, string> LanguageDictionaries = new Dictionary<string, string>
        {
            { "en-GB", "Resources/lang.xaml" },
            { "cs-CZ", "Resources/lang.cs-CZ.xaml" },
        };
        private static ResourceDictionary languageDictionary;
        private static CultureInfo language = DefaultLanguage;

        public static event EventHandler LanguageChanged;

        public static IEnumerable<CultureInfo> Languages
        {
            get { return LanguageDictionaries.Keys.Select(name => new CultureInfo(name)); }
        }

        /// <summary>
        /// The language of the texts. Thread.CurrentCulture is left alone: the decimal separators
        /// are read from it once at start.
        /// </summary>
        public static CultureInfo Language
        {
            get { return language; }
            set
            {
                if (value == null || !LanguageDictionaries.ContainsKey(value.Name)) value = DefaultLanguage;
                var merged = Current.Resources.MergedDictionaries;
                if (languageDictionary != null) merged.Remove(languageDictionary);
                languageDictionary = null;
                if (!value.Equals(DefaultLanguage))
                {
                    languageDictionary = new ResourceDictionary { Source = new Uri(LanguageDictionaries[value.Name], UriKind.Relative) };
                    merged.Add(languageDictionary);
                }
                language = value;
                LanguageChanged?.Invoke(Current, EventArgs.Empty);
                Settings.Default.DefaultLanguage = value;
                Settings.Default.Save();
            }
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Language = Settings.Default.DefaultLanguage;
            // The splash shows while the main window is built. WPF makes the first window created
            // (the splash) the MainWindow; the views bind Application.Current.MainWindow, so the
            // main window takes its place before it is shown.
            var splash = new SplashScreenWindow();
            splash.Show();
            MainWindow = new MainWindow();
            MainWindow.Show();
            splash.Close();
        }
    }
}
