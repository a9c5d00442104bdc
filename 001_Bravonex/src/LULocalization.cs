/*
 * Static localization helper: the chosen language code lives in ConfigCenter, and translations
 * come from an XML resource loaded on the first lookup. Init stores a language detected from the
 * system when none is stored yet. Get returns a key's entry in the current language, or the key
 * itself when no entry exists.
 */
using UnityEngine;
using NovelData;
using System;
using System.Linq;
using System.Xml.Linq;

public static class LULocalization {
    public readonly static string[] Langs = "ja,en,zh-CN,zh-TW,ko,fr".Split(',');
    static bool init = false;
    static XDocument translationDocument;
    public static string TranslationDocumentPath = "localization";

    public static void SetLanguage(string lang) {
        ConfigCenter.Instance.SetStringField(ConfigCenter.Language, lang);
    }

    public static string GetLanguage() {
        Init();
        return ConfigCenter.Instance.GetStringField(ConfigCenter.Language);
    }
    public static void Init() {

        if (!init) {
            // Set before GetLanguage, which calls Init itself; setting it any later would recurse
            // without end.
            init = true;
            string lang = GetLanguage();
            if (string.IsNullOrEmpty(lang)) {
                lang = DetectLanguage();
                SetLanguage(lang);
            }
            SetLanguage(lang);
        }
    }
    public static string Get(string key) {
        if (translationDocument == null) {
            // Loaded and parsed once; later calls reuse the cached document.
            var textAsset = Resources.Load<TextAsset>(TranslationDocumentPath);
            translationDocument = XDocument.Parse(textAsset.text);
        }
        var node = translationDocument.Descendants("translation").FirstOrDefault(item => item.Attribute("key").Value == key);
        if (node != null) {
            return node.LocalizedValue();
        }
        // A key with no translation entry is returned unchanged, so it still shows on screen.
        return key;
    }
    public static string Get(string key, params string[] args) {
        var result = Get(key);
        foreach (var arg in args.Select((str, i) => new { str, i })) {
            // Placeholders count from 1: with args "A" and "3", the text "#1 has #2" becomes "A
            // has 3".
            result = result.Replace("#" + (arg.i + 1).ToString(), arg.str);
        }
        return result;
    }
    public static string DetectLanguage() {

        switch (Application.systemLanguage) {
            case SystemLanguage.English: return "en";
            case SystemLanguage.Chinese: return "zh-CN";
            case SystemLanguage.ChineseSimplified: return "zh-CN";
            case SystemLanguage.ChineseTraditional: return "zh-TW";
            case SystemLanguage.Japanese: return "ja";
            case SystemLanguage.Korean: return "ko";
            case SystemLanguage.French: return "fr";
            // Unlisted languages fall back to English; Chinese without a variant maps to simplified.
            default: return "en";
        }
    }
}
