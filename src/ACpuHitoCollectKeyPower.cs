/*
 * Declares, on top of ACpuThinkAction, the four judgements a key-power-collecting CPU player must
 * answer: dash input, charging, closing a shutter and a crisis check.
 */
using UnityEngine;

public abstract class ACpuHitoCollectKeyPower : ACpuThinkAction
{
    public abstract bool IsHitoDashInput(float sqrDistance, CpuTargetAction cpuTargetAction, bool dashableInAction);
    public abstract bool IsHitoCharge(Vector3 currentPos, Vector3 target);
    public abstract bool IsCloseShutter(Vector3 currentPos, Vector3 target, int enemyEntryNumber);
    public abstract bool OnCrisis(IBattlePlayerUnit targetBPU);
}
