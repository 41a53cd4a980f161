/*
 * Relays shutter and cut-scene signals to subscribed handlers through CallbackUtil.InvokeSafety,
 * and plays one of three configured sound labels through UJKAudio.PlaySfx. OnDestroy sets all four
 * events to null, so no handler stays attached after the object is destroyed.
 */
using System;
using UnityEngine;

/// <summary>役割変更アニメーションでShutterを開閉する時に使用する</summary>
public class RoleChangeAnimEvent : MonoBehaviour
{
    /// <summary>
    /// Label passed by PlayRoll1Sfx; the next two fields serve PlayRoll2Sfx and PlayRoll3Sfx the
    /// same way.
    /// </summary>
    [SerializeField]
    private string role1SfxLabel;

    [SerializeField]
    private string role2SfxLabel;

    [SerializeField]
    private string role3SfxLabel;

    public event Action OpenShutterEvent;
    public event Action CloseShutterEvent;
    public event Action ShutterClosedEvent;
    public event Action StartCutSceneEvent;

    /// <summary>シャッターを開ける通知を送る</summary>
    public void OpenShutter()
    {
        CallbackUtil.InvokeSafety(OpenShutterEvent);
    }

    /// <summary>シャッターを閉める通知を送る</summary>
    public void CloseShutter()
    {
        CallbackUtil.InvokeSafety(CloseShutterEvent);
    }

    /// <summary>シャッターが閉まり切ったことを通知する</summary>
    public void ShutterClosed()
    {
        CallbackUtil.InvokeSafety(ShutterClosedEvent);
    }

    public void StartCutScene()
    {
        CallbackUtil.InvokeSafety(StartCutSceneEvent);
    }

    private void OnDestroy()
    {
        OpenShutterEvent = null;
        CloseShutterEvent = null;
        ShutterClosedEvent = null;
        StartCutSceneEvent = null;
    }

    /// <summary>チュートリアル役割変更時に1回目に再生する効果音を再生する</summary>
    public void PlayRoll1Sfx()
    {
        UJKAudio.PlaySfx(role1SfxLabel);
    }

    /// <summary>チュートリアル役割変更時に2回目に再生する効果音を再生する</summary>
    public void PlayRoll2Sfx()
    {
        UJKAudio.PlaySfx(role2SfxLabel);
    }

    /// <summary>チュートリアル役割変更時に3回目に再生する効果音を再生する</summary>
    public void PlayRoll3Sfx()
    {
        UJKAudio.PlaySfx(role3SfxLabel);
    }
}
