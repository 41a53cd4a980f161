/*
 * Forwards AcFrameRoot's two mode-change events to every component that implements
 * AcCommonInterface, on this object and on all of its descendants. It subscribes in Start and
 * unsubscribes in OnDestroy, and DontDestroyOnLoad keeps the object alive across scene loads so
 * the subscriptions stay valid. This class implements the interface itself, so it receives its own
 * callbacks; the only one it acts on is leaving Test mode, which clears GameOverReserve.
 */
using System;
using UnityEngine;

/// <summary>
/// システム全体の共通イベント管理
/// </summary>
public class AcCommon : MonoBehaviour, AcCommonInterface
{
    void Start()
    {
		DontDestroyOnLoad(gameObject);

		AcFrameRoot.modePreChange += this.ModePreChangeEvent;
        AcFrameRoot.modeChanged += this.ModeChangedEvent;
    }

    private void OnDestroy()
    {
        AcFrameRoot.modePreChange -= this.ModePreChangeEvent;
        AcFrameRoot.modeChanged -= this.ModeChangedEvent;
    }

    void Update()
    {
        
    }

    /* ---------- システム共通イベント ---------- */

    public void ModePreChangeEvent(AcSceneMode now, AcSceneMode next)
    {
        // The event's (now, next) pair becomes OnModePreChange's (pre, now), so inside the
        // handlers "pre" is the current mode and "now" is the mode about to start.
        CallEvent(this.transform, (acif) => { acif.OnModePreChange(now, next); });
    }    

    public void ModeChangedEvent(AcSceneMode prev, AcSceneMode now)
    {
        CallEvent(this.transform, (acif) => { acif.OnModeChanged(prev, now); });
    }

    /// <summary>
    /// GameObjectに設定されているAcCommonInterfaceを継承したコンポーネントのコールバックメソッドを実行する
    /// </summary>
    private void CallEvent(Transform t, Action<AcCommonInterface> callback)
    {
        // Components on this object are called first and then children in index order, depth
        // first. An exception from one handler is logged and does not stop the rest.
        foreach (var c in t.gameObject.GetComponents<Component>())
        {
            if (c is AcCommonInterface)
            {
                try
                {
                    callback(c as AcCommonInterface);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        for (var i = 0; i < t.childCount; i++) CallEvent(t.GetChild(i), callback);
    }

    public void OnModePreChange(AcSceneMode pre, AcSceneMode now)
    {
        // Fires only when the mode being left is Test and the next mode is not Test. For example,
        // Test to Test does nothing.
        if ((now != AcSceneMode.Test) && (pre == AcSceneMode.Test))
        {
            GameOverReserve.Clear();
        }
    }

    public void OnModeChanged(AcSceneMode pre, AcSceneMode now)
    {
    }
}
