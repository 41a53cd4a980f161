/*
 * Keeps an editor-filled list of key, English and Japanese rows and rebuilds a lookup dictionary
 * from it each time Unity deserializes the asset. The dictionary itself is not serialized, so
 * OnAfterDeserialize is the only place it is built. ContainsKey and Count treat a missing
 * dictionary as empty, while the English and Japanese accessors throw in that case. Dump, compiled
 * only in DEBUG builds, logs the entry count and every entry sorted by key.
 */
using CYNEBEX;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UEO = UnityEngine.Object;
using Logger = CYNEBEX.Logger;

namespace TestModeSkeleton
{
    [CreateAssetMenu(fileName = "localization", menuName="CYNEBEX/TestMode/localization")]
    public class TestModeLocalizationAsset : ScriptableObject, ISerializationCallbackReceiver
    {
        [Serializable]
        public class Texts
        {
            [TextArea]
            [SerializeField]
            private string key = default;
            public string Key { get => key; }

            [TextArea]
            [SerializeField]
            private string english = default;
            public string Englisth { get => english; }

            [TextArea]
            [SerializeField]
            private string japanese = default;

            public string Japanese { get => japanese; }

            public Texts(string key, string english, string japanese)
            {
                this.key = key;
                this.english = english;
                this.japanese = japanese;
            }
        }
        [SerializeField]
        private List<Texts> list;

        Dictionary<string, (string English, string Japanese)> dictionary;

        public void OnBeforeSerialize()
        {
        }
        public void OnAfterDeserialize()
        {
            // A null list or a row with a null key makes ToDictionary throw ArgumentNullException,
            // which is swallowed and leaves the dictionary unchanged. Keys must be unique, because
            // a duplicate throws ArgumentException, which is not caught here.
            try
            {
                dictionary = list.ToDictionary
                (
                    key => key.Key,
                    value => (value.Englisth, value.Japanese)
                );
            }
            catch (ArgumentNullException)
            {
            }
        }
        public bool ContainsKey(string key)
        {
            return dictionary?.ContainsKey(key) ?? false;
        }
        public int Count
        {
            get => dictionary?.Count ?? 0;
        }
        public string English(string key)
        {
            // KeyNotFoundException comes from the indexer when the key is absent, and from the ??
            // branch when the dictionary or the stored text is null.
            string text = dictionary?[key].English ?? throw new KeyNotFoundException();
            return text;
        }
        public string Japanese(string key)
        {
            string text = dictionary?[key].Japanese ?? throw new KeyNotFoundException();
            return text;
        }

        [System.Diagnostics.Conditional("DEBUG")]
        public void Dump(int displayLength = -1)
        {
            // Cuts each string to displayLength characters when displayLength is non-negative, so
            // 4 turns "PLEASE WAIT" into "PLEA", while null gives "" and -1 keeps the whole
            // string.
            string F(string str)
            {
                if (string.IsNullOrEmpty(str)) { return ""; }
                if (displayLength < 0) { return str; }
                int n = Mathf.Min(str.Length, displayLength);
                return str.Substring(0, n);
            };

            Logger.Log($"登録数:{Count}");

            dictionary?.OrderBy(p => p.Key).ToList().ForEach(p =>
            {
                Logger.Log($"[{F(p.Key)}]=>[{F(p.Value.English)}][{F(p.Value.Japanese)}]");
            });
        }
    }
}
