/*
 * Extension methods over sequences: pairing elements with their positions, finding the first
 * matching index, collecting every element tied for the smallest or largest key, and turning small
 * same-typed tuples into sequences. FindFirstIndex is built on Enumerate, and MinBy and MaxBy
 * share one single-pass helper that differs only in the direction of the strict comparison. Null
 * checks in FindFirstIndex and Enumerate throw at call time, while Enumerate's pairing and
 * Generate's yields are deferred until enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ChaseGame
{
    public static class LinqExtension
    {
        /// <summary>
        /// 列挙可能なコレクションから、条件に一致する要素の最初のインデックスを取得する
        /// </summary>
        /// <typeparam name="T">コレクションの型</typeparam>
        /// <param name="sources">コレクション</param>
        /// <param name="predict">一致の条件判定</param>
        /// <returns>最初に一致した要素のインデックス。一致する要素がない場合はnull</returns>
        public static int? FindFirstIndex<T>(this IEnumerable<T> sources, Func<T, bool> predict)
        {
            // Checked before enumeration, so a null source throws here even if the caller never
            // iterates.
            if (sources == null)
            {
                throw new ArgumentNullException();
            }

            // Enumerate yields (index, element) pairs; the loop stops at the first element the
            // predicate accepts.
            foreach (var element in sources.Enumerate())
            {
                if (predict(element.Item2))
                {
                    // Item1 is the zero-based position; e.g. {3, 8, 5} with x > 4 returns 1.
                    return element.Item1;
                }
            }
            // Null rather than -1 marks no match, which also covers an empty sequence.
            return null;
        }

        /// <summary>
        /// 列挙可能なコレクションから、インデックスを伴った列挙可能なシーケンスを取得する
        /// </summary>
        /// <typeparam name="T">コレクションの型</typeparam>
        /// <param name="sources">コレクション</param>
        /// <returns>インデックスを伴った列挙可能なシーケンス</returns>
        public static IEnumerable<(int, T)> Enumerate<T>(this IEnumerable<T> sources)
        {
            if (sources == null)
            {
                throw new ArgumentNullException();
            }
            // Select's index overload supplies the position; the tuple is built as (index,
            // element), so Item1 is the index and Item2 the element.
            return sources.Select((e, i) => (i, e));
        }

        /// <summary>
        /// 列挙可能なコレクションから、指定した値が最小の要素を全て取得
        /// </summary>
        /// <typeparam name="T">コレクションに含まれる要素の型</typeparam>
        /// <typeparam name="U">比較に使用する値の型</typeparam>
        /// <param name="source">比較をおこなうコレクション</param>
        /// <param name="selector">比較に使用する値の指定</param>
        /// <returns>指定した値が最小の要素</returns>
        public static IEnumerable<T> MinBy<T, U>(this IEnumerable<T> source, Func<T, U> selector)
        {
            // Only a strictly smaller key replaces the candidates; equal keys are appended by
            // SelectBy, so all ties come back, e.g. keys 3, 1, 1, 2 return both elements keyed 1.
            return SelectBy(source, selector, (a, b) => Comparer<U>.Default.Compare(a, b) < 0);
        }

        /// <summary>
        /// 列挙可能なコレクションから、指定した値が最大の要素を全て取得
        /// </summary>
        /// <typeparam name="T">コレクションに含まれる要素の型</typeparam>
        /// <typeparam name="U">比較に使用する値の型</typeparam>
        /// <param name="source">比較をおこなうコレクション</param>
        /// <param name="selector">比較に使用する値の指定</param>
        /// <returns>指定した値が最大の要素</returns>
        public static IEnumerable<T> MaxBy<T, U>(this IEnumerable<T> source, Func<T, U> selector)
        {
            // Mirror of MinBy: a strictly larger key replaces the candidates and equal keys are
            // kept.
            return SelectBy(source, selector, (a, b) => Comparer<U>.Default.Compare(a, b) > 0);
        }

        /// <summary>
        /// Runs eagerly in a single pass and returns the candidate list itself; an empty source
        /// gives an empty list.
        /// </summary>
        static IEnumerable<T> SelectBy<T, U>(IEnumerable<T> source, Func<T, U> selector, Func<U, U, bool> comparer)
        {
            var candidates = new LinkedList<T>();
            // current holds the best key so far; its default value is never compared, because the
            // empty-candidates test runs first and short-circuits.
            var current = default(U);

            foreach (var element in source)
            {
                var value = selector(element);

                // Trace for MinBy with keys 5, 2, 2, 7: 5 is taken as first, 2 beats 5 and
                // replaces it, the second 2 ties and is appended, 7 is skipped; result is both
                // elements keyed 2.
                if (candidates.Count() == 0 || comparer(value, current)) // 候補がない または 最大・最小の条件を満たす場合
                {
                    // Clearing drops earlier ties once a strictly better key appears.
                    candidates.Clear();
                    candidates.AddLast(element);
                    current = value;
                }
                else if (Comparer<U>.Default.Compare(value, current) == 0) // （上記以外で）valueがcurrentと等しい場合
                {
                    // Ties are checked with the default comparer, independent of the passed
                    // comparer, and keep source order.
                    candidates.AddLast(element);
                }
            }

            return candidates;
        }

        /// <summary>
        /// ２ピース分の要素を持ったシーケンスを生成
        /// </summary>
        /// <typeparam name="T">元の値の型</typeparam>
        /// <param name="pack">元の値</param>
        /// <returns></returns>
        public static IEnumerable<T> Generate<T>(this (T, T) pack)
        {
            // The tuple is copied into the iterator as a value, and items are yielded lazily in
            // order Item1, Item2.
            yield return pack.Item1;
            yield return pack.Item2;
        }

        /// <summary>
        /// ３ピース分の要素を持ったシーケンスを生成
        /// </summary>
        /// <typeparam name="T">元の値の型</typeparam>
        /// <param name="pack">元の値</param>
        /// <returns></returns>
        public static IEnumerable<T> Generate<T>(this (T, T, T) pack)
        {
            yield return pack.Item1;
            yield return pack.Item2;
            yield return pack.Item3;
        }

        /// <summary>
        /// ４ピース分の要素を持ったシーケンスを生成
        /// </summary>
        /// <typeparam name="T">元の値の型</typeparam>
        /// <param name="pack">元の値</param>
        /// <returns></returns>
        public static IEnumerable<T> Generate<T>(this (T, T, T, T) pack)
        {
            yield return pack.Item1;
            yield return pack.Item2;
            yield return pack.Item3;
            yield return pack.Item4;
        }
    }
}
