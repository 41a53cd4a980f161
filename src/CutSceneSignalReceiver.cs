/*
 * Routes Timeline notifications by marker type. Player markers go to the subscribers of
 * cbPlayerAnimatorTrigger, and audio markers play their label through UJKAudio.PlaySfx. Any other
 * notification is ignored.
 */
using UnityEngine;
using UnityEngine.Playables;
using Cinemachine;


public class CutSceneSignalReceiver : MonoBehaviour, INotificationReceiver
{
    public void OnNotify(Playable origin, INotification notification, object context)
    {
        if (notification is CutSceneSignalPlayerMarker)
        {
            CutSceneSignalPlayerMarker marker = notification as CutSceneSignalPlayerMarker;
            // Index, flag and event name are passed unchanged, together with the event's delegate,
            // to CallbackUtil.InvokeSafety.
            CallbackUtil.InvokeSafety(cbPlayerAnimatorTrigger, marker.PlayerIndex, marker.Flag, marker.EventName);
        }
        else if (notification is CutSceneSignalAudioMarker)
        {
            CutSceneSignalAudioMarker marker = notification as CutSceneSignalAudioMarker;
            UJKAudio.PlaySfx(marker.Label);
        }
    }

    private void OnDestroy()
    {
        // Drops every subscriber so that this destroyed receiver no longer keeps references to
        // listener objects.
        cbPlayerAnimatorTrigger = null;
    }

    public event System.Action<int, CutSceneSignalPlayerMarker.TargetFlag, string> cbPlayerAnimatorTrigger;


}
