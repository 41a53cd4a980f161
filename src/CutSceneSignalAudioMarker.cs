/*
 * Timeline marker that, when fired, hands receivers its id and an inspector-set label, which
 * CutSceneSignalReceiver plays as a sound effect.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;
using System.ComponentModel;


[System.Serializable]
[DisplayName("オーディオイベント")]
public class CutSceneSignalAudioMarker : UnityEngine.Timeline.Marker, INotification
{
    PropertyName INotification.id => new PropertyName("CutSceneSignalAudioMarker");

    [SerializeField]
    private string label;

    public string Label => label;
}
