/*
 * Passes the battle input interface to the lobby chat, near chat, skill switch and skill gauge
 * widgets of the matching screen. Each of the four serialized references must be set, or
 * SetInputUI throws at the first missing one.
 */
using UnityEngine;

namespace ChaseGame
{
    public class MatchingUIInputSender : MonoBehaviour
    {
        [SerializeField]
        private UIChat UILobbyChat;

        [SerializeField]
        private UIChat UINearChat;

        [SerializeField]
        private UISkillSwitch UISkillSwitch;

        [SerializeField]
        private UISkillGauge UISkillGauge;

        void Awake()
        {

        }

        public void SetInputUI(IInputBattleUI input, IInputBattleShortCut iShortCut)
        {
            UILobbyChat.InputBattleUI        = input;
            this.UINearChat.InputBattleUI           = input;
            this.UISkillSwitch.InputBattleUI        = input;
            this.UISkillGauge.InputBattleUI         = input;
        }
    }
}
