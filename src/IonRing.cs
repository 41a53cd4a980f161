/*
 * Each frame, the ring is moved along local z to positionRate times VenishDistanceInGoalAttack,
 * and the Animator's State integer is set to show or hide it. The ring is hidden at rate 0 or at
 * 0.9 and above. Outside the goal-attack phase it is also hidden from the chase ratio upward.
 * SetInAttackGoalPhase switches that phase.
 */
using UnityEngine;

/// <summary>
/// ゲーム中のイオンリングの移動などの制御
/// </summary>
public class IonRing : MonoBehaviour
{
    [SerializeField]
    private float VenishDistanceInChase = 27f;

    [SerializeField]
    private float VenishDistanceInGoalAttack = 35f;

    [HideInInspector]
    public float positionRate = 0;

    [SerializeField]
    private Animator animator;

    //表示状態を操作するstate用の変数
    private int stateHash = Animator.StringToHash("State");

    private enum State: int
    {
        Disable = 0x00,
        Enable = 0x01,
    }

    private bool inAttackGoalPhase = false;

    private void Update()
    {
        if (positionRate == 0 
                /* Spawn時にまだセットされていないから */
            || 
            positionRate >= 0.9f 
                /* Goal手前でイオンリングが大きくなりボトムネックが危険なため */
        )
        {
            animator.SetInteger(stateHash, (int)State.Disable);
        }
        else
        {
            // リザルトまでは消えたり出たり
            if (positionRate >= VenishDistanceInChase / VenishDistanceInGoalAttack - 0.1f && !inAttackGoalPhase)
            {
                // With the defaults the threshold is 27 / 35 - 0.1 ≈ 0.671, so outside the
                // goal-attack phase the ring is hidden from rate 0.671 upward.
                animator.SetInteger(stateHash, (int)State.Disable);
            }
            else
            {
                animator.SetInteger(stateHash, (int)State.Enable);
            }                            
        }

        // 押し出しは常に行う。
        Vector3 pos = transform.localPosition;
        // Runs regardless of visibility; with the default of 35, rate 0.5 puts the ring at z =
        // 17.5.
        pos.z = positionRate * VenishDistanceInGoalAttack;
        transform.localPosition = pos;

    }

    public void SetInAttackGoalPhase(bool isAttackGoal)
    {
        inAttackGoalPhase = isAttackGoal;
    }
}
