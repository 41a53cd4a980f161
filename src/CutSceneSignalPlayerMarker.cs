/*
 * Timeline marker carrying a player index, an event name and flags choosing animation, voice or
 * both; CutSceneSignalReceiver forwards all three to its subscribers.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;
using System.ComponentModel;
using System;


[System.Serializable]
[DisplayName("キャラクターイベント")]
public class CutSceneSignalPlayerMarker: UnityEngine.Timeline.Marker, INotification
{
    PropertyName INotification.id => new PropertyName("CutSceneSignalPlayerMarker");

    [SerializeField]
    private int index;
    public int PlayerIndex => index;

    [SerializeField]
    private string eventName;
    public string EventName => eventName;

    /// <summary>
    /// Bit values so the targets combine; the default Animation | Voice is 0x1 | 0x2 = 3, meaning
    /// both.
    /// </summary>
    [Flags]
    public enum TargetFlag{
        Animation = 0x1,
        Voice = 0x2,
    }

    [SerializeField]
    private TargetFlag target = TargetFlag.Animation | TargetFlag.Voice;

    public TargetFlag Flag => target;
}
