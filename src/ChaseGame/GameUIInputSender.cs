/*
 * Hands the battle input interface to the chat, skill switch and skill gauge widgets so their user
 * actions reach it. All three must be assigned in the inspector before SetInputUI is called.
 */
using UnityEngine;

namespace ChaseGame
{
    public class GameUIInputSender : MonoBehaviour
    {
        [SerializeField]
        private UIChat UIChat;
        [SerializeField]
        private UISkillSwitch UISkillSwitch;
        [SerializeField]
        private UISkillGauge UISkillGauge;

        void Awake()
        {

        }


        public void SetInputUI(IInputBattleUI input, IInputBattleShortCut iShortCut)
        {
            this.UIChat.InputBattleUI            = input;
            this.UISkillSwitch.InputBattleUI     = input;
            this.UISkillGauge.InputBattleUI        = input;
        }
    }
}
