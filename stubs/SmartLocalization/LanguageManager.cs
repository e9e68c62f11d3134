// Replacement for the SmartLocalization library, written for this project (CoinsRunner without Unity).
// Only the members the game's scripts use: LanguageManager.Instance, ChangeLanguage, GetTextValue.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SmartLocalization {
    /// <summary>
    /// Holds the texts of the current language. Texts are read from
    /// <c>Localization/&lt;code&gt;.txt</c> beside the build output, one <c>KEY=text</c> a line.
    /// </summary>
    public class LanguageManager {
        static LanguageManager instance;

        /// <summary>The single manager, made on first use.</summary>
        public static LanguageManager Instance {
            get {
                if (instance == null) {
                    instance = new LanguageManager();
                }
                return instance;
            }
        }

        readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        /// <summary>Raised after a language has been loaded; LocalizedText listens to it.</summary>
        internal event Action OnChangeLanguage;

        LanguageManager() {
        }

        /// <summary>
        /// Loads Localization/&lt;languageCode&gt;.txt, replaces the current texts with it and tells the listeners.
        /// If the file does not exist the current texts stay and nobody is told.
        /// </summary>
        public void ChangeLanguage(string languageCode) {
            string path = Path.Combine(AppContext.BaseDirectory, "Localization", languageCode + ".txt");
            if (!File.Exists(path)) {
                Console.Error.WriteLine("SmartLocalization: language file not found: " + path);
                return;
            }

            texts.Clear();
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8)) {
                int eq = line.IndexOf('=');
                if (eq > 0) {
                    texts[line.Substring(0, eq)] = line.Substring(eq + 1);
                }
            }

            Action listeners = OnChangeLanguage;
            if (listeners != null) {
                listeners();
            }
        }

        /// <summary>The text of <paramref name="key"/> in the current language, or null if there is none.</summary>
        public string GetTextValue(string key) {
            if (key == null) {
                return null;
            }
            string value;
            return texts.TryGetValue(key, out value) ? value : null;
        }
    }
}
