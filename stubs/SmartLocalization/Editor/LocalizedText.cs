// Replacement for the SmartLocalization library, written for this project (CoinsRunner without Unity).
// A component that shows the text of localizedKey in textObject and follows language changes.
using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization.Editor {
    public class LocalizedText : MonoBehaviour {
        public string localizedKey;
        public Text textObject;

        void Start() {
            LanguageManager.Instance.OnChangeLanguage += ShowText;
            ShowText();
        }

        void OnDestroy() {
            LanguageManager.Instance.OnChangeLanguage -= ShowText;
        }

        void ShowText() {
            if (textObject == null) {
                return;
            }
            string value = LanguageManager.Instance.GetTextValue(localizedKey);
            if (value != null) {
                textObject.text = value;
            }
        }
    }
}
