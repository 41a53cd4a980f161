/*
 * Translates UI text marked with <l>…</l> tags into the test-mode language chosen in the cabinet
 * settings. Each tagged span is looked up as a key in the serialized localization asset. The key
 * itself is kept when it is missing or when the language is neither Japanese nor English.
 * SetTagTexts rewrites every Text under a GameObject and returns the untranslated source of the
 * tagged ones, and the overload taking that dictionary can replay it later to translate them
 * again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TestModeSkeleton.TestModeExtensions;
using CabinetDef = TestModeSkeleton.CabinetDef;

namespace TestModeSkeleton
{
    public class TestModeLocalization : SingletonBehaviour<TestModeLocalization>
    {
        [SerializeField]
        private TestModeLocalizationAsset localization;
        /// <summary>
        /// The lazy match replaces each &lt;l&gt;…&lt;/l&gt; pair on its own, so
        /// "&lt;l&gt;YES&lt;/l&gt; / &lt;l&gt;NO&lt;/l&gt;" gives two lookups, and Singleline lets
        /// a tag span line breaks.
        /// </summary>
        private readonly System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"<l>(.*?)</l>",
            System.Text.RegularExpressions.RegexOptions.Singleline
        );

        public string GetTextFromKey(string key)
        {
            if (localization.ContainsKey(key) == false) { return key; }
            switch (CabinetManager.Lang.Data.TestModeLanguage)
            {
                case CabinetDef.LanguageOptionsDef.TestMode.Japanese:
                    return localization.Japanese(key);
                case CabinetDef.LanguageOptionsDef.TestMode.English:
                    return localization.English(key);
                default:
                    return key;
            }
        }
        public string GetTextFromTagText(string text)
        {
            string result = regex.Replace
            (text, m => GetTextFromKey(m.Groups[1].Value));
            return result;
        }
        public Dictionary<Text, string> SetTagTexts(GameObject gameObject)
        {
            List<Text> ts = gameObject.FindChildComponentsRecursively<Text>();
            // The tagged source is saved before the loop below overwrites t.text, because the tags
            // would otherwise be lost.
            Dictionary<Text, string> result =
                ts
                .Where(t => regex.IsMatch(t.text))
                .ToDictionary
                (
                    key => key,
                    value => value.text
                )
                ;
            ts.ForEach(t =>
            {
                t.text = GetTextFromTagText(t.text);
            });
            return result;
        }
        public void SetTagTexts(Dictionary<Text, string> texts)
        {
            if (texts == null) { return; }
            texts.ToList().ForEach(p =>
            {
                p.Key.text = GetTextFromTagText(p.Value);
            });
        }
    }
}
