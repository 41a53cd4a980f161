/*
 * Forwards recovery events from IGameUIEvent to the gauge. Enable and progress go straight
 * through, a start shows the gauge reset to 0, and an end hides it whatever reason code arrives.
 * ResetEvent removes the same four handlers.
 */
using ChaseGame;
using UnityEngine;

namespace ChaseGame
{
    /// <summary>
    /// 復帰ゲージUIを更新するためのイベントを受け取る
    /// </summary>
    public class UIRecoveryGaugeEventReceiver : MonoBehaviour, IUIReceiver
    {
        [SerializeField]
        RecoveryGaugeUI recoveryGaugeUI;

        public void SetEvent(IGameUIEvent e)
        {
            e.OnRecoveryEnable += recoveryGaugeUI.SetEnable;

            e.OnRecoveryStart += OnRecoveryStart;
            e.OnRecoveryEnd += OnRecoveryEnd;
            e.OnRecoveryProgress += recoveryGaugeUI.SetProgress;
        }

        public void ResetEvent(IGameUIEvent e)
        {
            e.OnRecoveryEnable -= recoveryGaugeUI.SetEnable;

            e.OnRecoveryStart -= OnRecoveryStart;
            e.OnRecoveryEnd -= OnRecoveryEnd;
            e.OnRecoveryProgress -= recoveryGaugeUI.SetProgress;
        }

        void OnRecoveryStart()
        {
            // Progress is set to 0 so a new recovery does not begin from the previous fill.
            recoveryGaugeUI.SetEnable(true);
            recoveryGaugeUI.SetProgress(0);
        }

        void OnRecoveryEnd(int reson)
        {
            recoveryGaugeUI.SetEnable(false);
        }
    }
}
