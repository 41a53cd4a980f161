/*
 * Three IChasePlayerAudio implementations route a chase character's voice and sound-effect
 * requests to UJKAudio. ChasePlayerAudioNop drops every request. ChasePlayerAudioSelfPlayer plays
 * voices on its slot and charaId and plays effects with no position. ChasePlayerAudioOtherPlayer
 * plays effects in 3D at its target GameObject. In the last two, SetMute stores a flag that the
 * play methods check before calling UJKAudio. Slot, charaId and target are passed through as they
 * stand, so they should be assigned before any play call.
 */
using UnityEngine;

public class ChasePlayerAudioNop : IChasePlayerAudio {
    public void PlayVox(bool isPlayer, string label, IChasePlayerAudio.Priority pri = IChasePlayerAudio.Priority.Normal) { }
    public void PlayVox(bool isPlayer, UJKAudio.CharaType type, string label, IChasePlayerAudio.Priority pri = IChasePlayerAudio.Priority.Normal) {}
    public void PlayDemoVox(string label, IChasePlayerAudio.Priority pri = IChasePlayerAudio.Priority.Normal) { }
    public void PlayDemoVox(UJKAudio.CharaType type, string label, IChasePlayerAudio.Priority pri = IChasePlayerAudio.Priority.Normal) { }
    /// <summary>
    /// Returns the same error instance id the other classes return for a refused sound, so a caller
    /// can treat the result as "no sound started".
    /// </summary>
    public int PlaySfx(bool isPlayer, string label) { return USnd.AudioDefine.INSTANCE_ID_ERROR; }
    public void SetMute(bool mute) { }
}

public class ChasePlayerAudioOtherPlayer : IChasePlayerAudio {
    public UJKAudio.SLOT slot { get; set; }
    public int charaId { get; set; }
    public GameObject target { get; set; }

    /// <summary>
    /// Changed only by SetMute; it starts false, so a new instance plays sounds.
    /// </summary>
    private bool mute = false;

    public void PlayVox(bool isPlayer, string label, IChasePlayerAudio.Priority pri = IChasePlayerAudio.Priority.Normal) {
        if (!isPlayer) {
            if (mute) { }
        }
    }

    public void PlayVox(bool isPlayer, UJKAudio.CharaType type, string label, IChasePlayerAudio.Priority pri = IChasePlayerAudio.Priority.Normal) {
        if (!isPlayer) {
            if (mute) { }
        }
    }

    public void PlayDemoVox(UJKAudio.CharaType type, string label, IChasePlayerAudio.Priority pri = IChasePlayerAudio.Priority.Normal) {
        if (mute) { return; }
        // The priority enum is cast to int, because UJKAudio takes the priority as a number.
        UJKAudio.PlayCharaVox(slot, charaId, type, label, ((int)pri));
    }

    public void PlayDemoVox(string label, IChasePlayerAudio.Priority pri = IChasePlayerAudio.Priority.Normal) {
        UJKAudio.PlayCharaVox(slot, charaId, label, ((int)pri));
    }

    public int PlaySfx(bool isPlayer, string label) {
        // Requests flagged as the player's own are refused, and so is any request while muted.
        // Otherwise the effect is placed at target in 3D space.
        if (isPlayer || mute) { return USnd.AudioDefine.INSTANCE_ID_ERROR; }
        return UJKAudio.Play3DSfx(label, target);
    }
    public void SetMute(bool mute) {
        this.mute = mute;
    }
}

public class ChasePlayerAudioSelfPlayer : IChasePlayerAudio {
    public UJKAudio.SLOT slot { get; set; }
    public int charaId { get; set; }

    private bool mute = false;

    /// <summary>
    /// isPlayer is not read here; only the mute flag decides whether the voice plays.
    /// </summary>
    public void PlayVox(bool isPlayer, string label, IChasePlayerAudio.Priority pri = IChasePlayerAudio.Priority.Normal) {
        if (mute) { return;}
        UJKAudio.PlayCharaVox(slot, charaId, label, ((int)pri));
    }

    public void PlayVox(bool isPlayer, UJKAudio.CharaType type, string label, IChasePlayerAudio.Priority pri = IChasePlayerAudio.Priority.Normal) {
        if (mute) { return; }
        UJKAudio.PlayCharaVox(slot, charaId, type, label, ((int)pri));
    }
    /// <summary>
    /// Neither demo-voice overload in this class checks mute, so they play even after
    /// SetMute(true).
    /// </summary>
    public void PlayDemoVox(UJKAudio.CharaType type, string label, IChasePlayerAudio.Priority pri = IChasePlayerAudio.Priority.Normal) {
        UJKAudio.PlayCharaVox(slot, charaId, type, label, ((int)pri));
    }

    public void PlayDemoVox(string label, IChasePlayerAudio.Priority pri = IChasePlayerAudio.Priority.Normal) {
        UJKAudio.PlayCharaVox(slot, charaId, label, ((int)pri));
    }

    public int PlaySfx(bool isPlayer, string label) {
        if (mute) { return USnd.AudioDefine.INSTANCE_ID_ERROR; }
        // Non-positional effect; isPlayer is ignored, so only mute can refuse it.
        return UJKAudio.PlaySfx(label);
    }

    public void SetMute(bool mute) {
        this.mute = mute;
    }
}
