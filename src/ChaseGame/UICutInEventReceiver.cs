/*
 * Routes skill cut-in and special-effect events from the game UI to the cut-in widget, and removes
 * the same two handlers on reset. uiCutIn must be assigned, because it is used without a null
 * check.
 */
using UnityEngine;

namespace ChaseGame
{
    public class UICutInEventReceiver : MonoBehaviour, IUIReceiver
    {
        [SerializeField]
        private SkillCutIn uiCutIn;

        public void SetEvent(IGameUIEvent e)
        {
            e.PlaySkillCutIn += uiCutIn.PlaySkillCutIn;
            e.OnPlayerSpecialEffect += this.uiCutIn.SetChangeCharaImage;
        }

        public void ResetEvent(IGameUIEvent e)
        {
            e.PlaySkillCutIn -= uiCutIn.PlaySkillCutIn;
            e.OnPlayerSpecialEffect -= this.uiCutIn.SetChangeCharaImage;
        }
    }
}
