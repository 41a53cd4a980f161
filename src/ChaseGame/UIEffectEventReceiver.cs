/*
 * Routes game UI events from an IGameUIEvent source to animations on a serialized EffectUI.
 * ResetEvent mirrors SetEvent, detaching each handler it attached.
 */
using UnityEngine;

namespace ChaseGame
{
    public class UIEffectEventReceiver : MonoBehaviour, IUIReceiver
    {
        [SerializeField]
        private EffectUI uiEffect;

        public void SetEvent(IGameUIEvent e)
        {
            e.OnGameEnd += uiEffect.PlayGameEndEffect;
            e.OnGameStartReady += uiEffect.PlayReadyEffect;
            e.OnGameStartGo += uiEffect.PlayGoEffect;
            // These events pass a Role, so they go through the wrappers below rather than binding
            // the parameterless effects directly.
            e.OnRoleChangeStartReady += PlayRoleChangeReadyEffect;
            e.OnRoleChangeStartGo += PlayRoleChangeGoEffect;
            e.OnFeverEnable += uiEffect.PlayFeverOKAnim;
            e.PlayStageName += uiEffect.PlayStageNameAnim;
            e.OnGoalCutScene += uiEffect.PlayGoalAnim;
        }

        public void ResetEvent(IGameUIEvent e)
        {
            // Removal matches target and method, so uiEffect must still be the instance used in
            // SetEvent.
            e.OnGameEnd -= uiEffect.PlayGameEndEffect;
            e.OnGameStartReady -= uiEffect.PlayReadyEffect;
            e.OnGameStartGo -= uiEffect.PlayGoEffect;
            e.OnRoleChangeStartReady -= PlayRoleChangeReadyEffect;
            e.OnRoleChangeStartGo -= PlayRoleChangeGoEffect;
            e.OnFeverEnable -= uiEffect.PlayFeverOKAnim;
            e.PlayStageName -= uiEffect.PlayStageNameAnim;
            e.OnGoalCutScene -= uiEffect.PlayGoalAnim;
        }

        /// <summary>
        /// The new role is ignored; a role change replays the game-start ready and go cues.
        /// </summary>
        public void PlayRoleChangeReadyEffect(GameConstants.Role newRole)
        {
            uiEffect.PlayReadyEffect();
        }

        public void PlayRoleChangeGoEffect(GameConstants.Role newRole)
        {
            uiEffect.PlayGoEffect();
        }
    }
}
