/*
 * Singleton that drives transition wipes on two screens, Main and Sub, each with its own
 * WipeLibrary and at most one current WipeBehaviour. Each public method walks the ScreenFlag
 * values and acts only on those set in its flag. WipeIn gets a wipe of the given type from the
 * library (handing it the current one) and plays it in; WipeOut plays the current one out and
 * starts CoEndWipeOut, which polls until it finishes, passes it to the library's DestroyWipe and
 * clears the slot. ForceWipeOut swaps in a WipeType.None wipe and schedules the same cleanup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ワイプ管理クラス
/// </summary>
public class WipeManager : SingletonBehaviour<WipeManager>
{
    /// <summary>
    /// スクリーン指定フラグ
    /// </summary>
    [Flags]
    public enum ScreenFlag
    {
        /// <summary>
        /// Single bits, so values combine; Enum.GetValues yields only Main and Sub, which is what
        /// the per-screen loops visit.
        /// </summary>
        Main = 1 << 0,
        Sub = 1 << 1
    }

    /// <summary>
    /// 制御対象が全画面であることを示す定数
    /// </summary>
    public const ScreenFlag ScreenAll = ScreenFlag.Main | ScreenFlag.Sub;


    [SerializeField] WipeLibrary m_LibraryMain;
    [SerializeField] WipeLibrary m_LibrarySub;

    /// <summary>
    /// Current wipe per screen; null when none, which IsEnd treats as finished.
    /// </summary>
    private WipeBehaviour m_CurMain;
    private WipeBehaviour m_CurSub;

    /// <summary>
    /// ワイプイン
    /// </summary>
    /// <param name="type">ワイプタイプ</param>
    /// <param name="flag">スクリーンの指定</param>
    /// <param name="immediate">アニメを省略してすぐに終わるか</param>
    public void WipeIn(WipeType type, ScreenFlag flag = ScreenAll, bool immediate = false)
    {
        foreach(var screen in Enum.GetValues(typeof(ScreenFlag)))
        {
            var sc = (ScreenFlag)screen;
            if (flag.HasFlag(sc))
            {
                var libraryCrr = GetLibrary(sc);
                if (libraryCrr == null) continue;

                // A new wipe-in cancels any pending end-of-wipe-out cleanup for this screen, so
                // that cleanup cannot destroy the wipe handed to the library below.
                if (m_CoWipeOut.ContainsKey(sc))
                {
                    if (m_CoWipeOut[sc] != null)
                    {
                        StopCoroutine(m_CoWipeOut[sc]);
                    }
                    m_CoWipeOut.Remove(sc);
                }

                var obj = libraryCrr.CreateWipe(type, GetCurrentBehaviour(sc));
                // Stored even when null, which empties the slot and makes the screen count as
                // finished.
                SetCurrentBehaviour(sc, obj);
                if (obj == null) continue;
                obj.WipeIn(libraryCrr.GetParam(type), immediate);
            }
        }
    }

    /// <summary>
    /// ワイプアウト
    /// </summary>
    /// <param name="flag">スクリーンの指定</param>
    public void WipeOut(ScreenFlag flag = ScreenAll)
    {
        foreach (var screen in Enum.GetValues(typeof(ScreenFlag)))
        {
            var sc = (ScreenFlag)screen;
            if (flag.HasFlag(sc))
            {
                var crr = GetCurrentBehaviour(sc);
                if (crr != null)
                {
                    crr.WipeOut();

                    // Replaces any earlier cleanup coroutine so at most one runs per screen.
                    if (m_CoWipeOut.ContainsKey(sc))
                    {
                        if (m_CoWipeOut[sc] != null)
                        {
                            StopCoroutine(m_CoWipeOut[sc]);
                        }
                        m_CoWipeOut.Remove(sc);
                    }
                    // If the wipe already reports finished, StartCoroutine runs CoEndWipeOut to
                    // completion, including its Remove, before this Add, leaving an entry for a
                    // finished coroutine; the next call for this screen stops and removes it.
                    m_CoWipeOut.Add(sc, StartCoroutine(CoEndWipeOut(sc)));
                }
            }
        }
    }

    /// <summary>
    /// ワイプが終わっているかどうか
    /// </summary>
    /// <param name="flag">スクリーンの指定</param>
    /// <returns></returns>
    public bool IsEnd(ScreenFlag flag = ScreenAll)
    {
        // Starts true, so an empty flag or screens without a current wipe report finished; with
        // ScreenAll, Main done and Sub still playing gives false.
        bool res = true;

        foreach (var screen in Enum.GetValues(typeof(ScreenFlag)))
        {
            var sc = (ScreenFlag)screen;
            if (flag.HasFlag(sc))
            {
                var crr = GetCurrentBehaviour(sc);
                if (crr != null && !crr.IsEnd())
                {
                    res = false;
                    break;
                }
            }
        }

        return res;
    }

    /// <summary>
    /// ワイプ再生を中断してワイプアウトを強制的に入る関数
    /// </summary>
    public void ForceWipeOut(ScreenFlag flag = ScreenAll)
    {
        foreach (var screen in Enum.GetValues(typeof(ScreenFlag)))
        {
            var sc = (ScreenFlag)screen;
            if (flag.HasFlag(sc))
            {
                var libraryCrr = GetLibrary(sc);
                if (libraryCrr == null) continue;

                // Replaces the current wipe without calling WipeIn or WipeOut on either; cleanup
                // is then scheduled as in WipeOut.
                var obj = libraryCrr.CreateWipe(WipeType.None, GetCurrentBehaviour(sc));
                SetCurrentBehaviour(sc, obj);

                if (m_CoWipeOut.ContainsKey(sc))
                {
                    if (m_CoWipeOut[sc] != null)
                    {
                        StopCoroutine(m_CoWipeOut[sc]);
                    }
                    m_CoWipeOut.Remove(sc);
                }
                m_CoWipeOut.Add(sc, StartCoroutine(CoEndWipeOut(sc)));
            }
        }
    }

    /// <summary>
    /// Pending end-of-wipe-out coroutine per screen; removed when it finishes or when another call
    /// cancels it.
    /// </summary>
    private Dictionary<ScreenFlag, Coroutine> m_CoWipeOut = new Dictionary<ScreenFlag, Coroutine>();
    private IEnumerator CoEndWipeOut(ScreenFlag v)
    {
        while (!IsEnd(v))
        {
            yield return null;
        }
        OnEndWipeOut(v);
        m_CoWipeOut.Remove(v);
    }

    private void OnEndWipeOut(ScreenFlag v)
    {
        var library = GetLibrary(v);
        // Hands the finished wipe to the library and empties the slot, so the next WipeIn passes
        // null as the current wipe.
        library.DestroyWipe(GetCurrentBehaviour(v));
        SetCurrentBehaviour(v, null);
    }

    public IEnumerator CoWaitForWipeEnd(ScreenFlag flag = ScreenFlag.Main | ScreenFlag.Sub)
    {
        yield return new WaitWhile(() => !IsEnd(flag));
    }

    private WipeLibrary GetLibrary(ScreenFlag v)
    {
        // Only single-bit values match; a combined flag such as ScreenAll returns null, which is
        // why callers loop per screen.
        switch (v)
        {
            case ScreenFlag.Main: return m_LibraryMain;
            case ScreenFlag.Sub: return m_LibrarySub;
            default: return null;
        }
    }

    private WipeBehaviour GetCurrentBehaviour(ScreenFlag v)
    {
        switch (v)
        {
            case ScreenFlag.Main: return m_CurMain;
            case ScreenFlag.Sub: return m_CurSub;
            default: return null;
        }
    }

    private void SetCurrentBehaviour(ScreenFlag v, WipeBehaviour obj)
    {
        switch (v)
        {
            case ScreenFlag.Main:
                m_CurMain = obj;
                break;
            case ScreenFlag.Sub:
                m_CurSub = obj;
                break;
        }
    }
}
