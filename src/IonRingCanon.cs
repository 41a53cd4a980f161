/*
 * Plays the "SFX_BTL_MOAI1" and "SFX_BTL_MOAI2" 3D sounds at this object, each only while
 * EnableSound is true. SetEnableSound switches both, and sound starts enabled.
 */
using UnityEngine;

/// <summary>
/// ゲーム進行上の演出。サーバーからClientRPCで呼び出してもらいエフェクトを起こす。
/// </summary>
public class IonRingCanon : MonoBehaviour, IControlStageObjectSound
{
    //BattleGoalGetAttackから呼び出し
    public void SoundChargeEffect()
    {
        if (EnableSound)
        {
            UJKAudio.Play3DSfx("SFX_BTL_MOAI1", gameObject);
        }
    }

    //サーバーから呼び出し
    public void SoundShotEffect()
    {
        if (EnableSound)
        {
            UJKAudio.Play3DSfx("SFX_BTL_MOAI2", gameObject);
        }
    }

    public void SetEnableSound(bool enable)
    {
        EnableSound = enable;
    }

    public bool EnableSound {get; private set;} = true;
}
