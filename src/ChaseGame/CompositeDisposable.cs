using System;
using System.Collections.Generic;

namespace ChaseGame
{
    /// <summary>
    /// 自身が Dispose された時、登録された一連の IDisposable オブジェクトを Dispose する機能を持ったオブジェクト。
    /// </summary>
    public class CompositeDisposable : IDisposable
    {
        /// <summary>
        /// 登録 IDisposable オブジェクトリスト。
        /// </summary>
        readonly List<IDisposable> m_disposables = new List<IDisposable>();

        // その他 //

        /// <summary>
        /// IDisposable オブジェクトを登録する。
        /// </summary>
        public void Add(IDisposable disposable)
        {
            // Null entries are ignored here, so Dispose sees only what was really added.
            if (disposable == null) { return; }
            m_disposables.Add(disposable);
        }

        /// <summary>
        /// IDisposable の実装メソッド。
        /// </summary>
        public void Dispose()
        {
            // RemoveAll with an always-true predicate disposes every entry and empties the list in
            // one pass, so a second Dispose does nothing.
            m_disposables.RemoveAll(element => {
                if (element != null) { element.Dispose(); }
                return true;
            });
        }
    }

    /// <summary>
    /// <see cref="CompositeDisposable">CompositeDisposable</see> へのオブジェクト登録機能を提供するメソッド。
    /// </summary>
    /// <remarks>
    /// ジェネリックを利用するための静的クラス。
    /// </remarks>
    public static class CompositeDisposableSupport
    {
        /// <summary>
        /// IDisposable オブジェクトを、<see cref="CompositeDisposable">CompositeDisposable</see> へ登録する。
        /// </summary>
        public static IDisposable BindTo(this IDisposable disposable, CompositeDisposable composite)
        {
            // Unlike Add, binding null throws, so a missing disposable is reported at the call
            // site.
            if (disposable == null) { throw new ArgumentNullException(); }
            if (composite == null) { throw new ArgumentNullException(); }
            composite.Add(disposable);
            // Returns the same object so a call can be chained onto its creation.
            return disposable;
        }
    }

}
