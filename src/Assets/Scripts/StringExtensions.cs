/*
 * Lets any string be used as a key for SmartLocalization's text lookup.
 */
using UnityEngine;

public static class StringExtensions
{
    public static string Localize(this string key) => SmartLocalization.LanguageManager.Instance.GetTextValue(key);
}
