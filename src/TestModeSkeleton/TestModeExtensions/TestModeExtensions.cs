/*
 * Extension helpers for test-mode screens: localized text assignment, lookup of child objects and
 * components by name, and index-aware enumeration. The child searches walk the Transform hierarchy
 * depth first and never test the starting object itself. The named wrappers only fix the name
 * predicate and whether to recurse.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace TestModeSkeleton.TestModeExtensions
{
    public static class TestModeUITextExtensions
    {
        public static void SetLocalizedText(this Text uiText, string text)
        {
            // Falls back to the raw text when there is no localization instance or the lookup
            // yields null.
            uiText.text = TestModeLocalization.Instance?.GetTextFromTagText(text) ?? text;
        }
    }

    public static class TestModeGameObjectExtensions
    {
        /// <summary> 名前指定で子オブジェクトを取得 </summary>
		public static GameObject FindChild(this GameObject o, string name)
        {
            // Transform.Find looks under this object by name or slash-separated path; a miss
            // returns null instead of throwing.
            var transform = o.transform.Find(name);
            if (transform == null) { return null; }

            return transform.gameObject;
        }

        public static List<GameObject> FindChildGameObjects<ComponentType>(this GameObject gameObject, Predicate<string> predicate, bool isRecursive) where ComponentType : Component
        {
            var list = new List<GameObject>();

            // Visits children in order and, when recursing, descends into every child whether or
            // not it matched, so results come out in pre-order. With isRecursive false, only
            // direct children are checked.
            foreach (Transform transform in gameObject.transform)
            {
                var target = transform.GetComponent<ComponentType>();
                // Children without the component are skipped; the predicate gets the component's
                // name, which is its GameObject's name.
                if (target != null && predicate(target.name))
                {
                    list.Add(transform.gameObject);
                }

                if (isRecursive)
                {
                    list.AddRange(FindChildGameObjects<ComponentType>(transform.gameObject, predicate, true));
                }
            }

            return list;
        }

        public static List<ComponentType> FindChildComponents<ComponentType>(this GameObject gameObject, Predicate<string> predicate, bool isRecursive) where ComponentType : Component
        {
            var list = new List<ComponentType>();

            foreach (Transform transform in gameObject.transform)
            {
                var target = transform.GetComponent<ComponentType>();
                if (target != null && predicate(target.name))
                {
                    list.Add(target);
                }

                if (isRecursive)
                {
                    list.AddRange(FindChildComponents<ComponentType>(transform.gameObject, predicate, true));
                }
            }

            return list;
        }

        public static List<GameObject> FindChildGameObjectsRecursively<ComponentType>(this GameObject gameObject, System.Text.RegularExpressions.Regex regex) where ComponentType : Component
        {
            return FindChildGameObjects<ComponentType>(gameObject, s => regex.IsMatch(s), true);
        }

        public static List<ComponentType> FindChildComponentsRecursively<ComponentType>(this GameObject gameObject, String name) where ComponentType : Component
        {
            return FindChildComponents<ComponentType>(gameObject, s => s == name, true);
        }

        public static List<ComponentType> FindChildComponentsRecursively<ComponentType>(this GameObject gameObject) where ComponentType : Component
        {
            return FindChildComponents<ComponentType>(gameObject, s => true, true);
        }

        /// <summary>
        /// Unlike the Recursively variants, this regex overload checks only direct children.
        /// </summary>
        public static List<ComponentType> FindChildComponents<ComponentType>(this GameObject gameObject, System.Text.RegularExpressions.Regex regex) where ComponentType : Component
        {
            return FindChildComponents<ComponentType>(gameObject, s => regex.IsMatch(s), false);
        }
    }

    public static class TestModeEnumerableExtensions
    {
        /// <summary> 列挙できる要素のインデックス付きのシーケンスを返す </summary>
		public static IEnumerable<(T Item, int Index)> Indexed<T>(this IEnumerable<T> self)
        {
            // Lazy: indices start at 0 and are produced only as the source is enumerated.
            var i = 0;
            foreach (var item in self)
            {
                yield return (item, i);
                i += 1;
            }
        }
    }

    public static class TestModeReadOnlyListExtensions
    {
        /// <summary> 条件に合致したインデックスを返す </summary>
        public static int FindIndex<T>(this IReadOnlyList<T> self, Predicate<T> match)
        {
            // Thrown at once because this method is not an iterator. The method returns the first
            // matching index, or -1 when nothing matches.
            if (match == null) { throw new ArgumentNullException(nameof(match)); }

            foreach (var (item, i) in self.Indexed())
            {
                if (match(item)) { return i; }
            }

            return -1;
        }
    }
}
