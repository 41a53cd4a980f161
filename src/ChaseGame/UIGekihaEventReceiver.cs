/*
 * Connects the IGameUIEvent source to the KillUI panel for down and defeat notices, and to local
 * handlers that track the own team's role. SetEvent stores the source, which OnDownPlayer needs
 * for id lookups. ResetEvent removes exactly the handlers SetEvent adds and clears the stored
 * source, so the two methods must be changed together.
 */
using UnityEngine;

namespace ChaseGame
{
    /// <summary>
    /// 撃破UIイベント受取・描画クラス
    /// </summary>
    public class UIGekihaEventReceiver : MonoBehaviour, IUIReceiver
    {
        [SerializeField]
        KillUI uiKill;

		private IGameUIEvent gameuiEvent;
		private GameConstants.Role myTeamRole;

        public void SetEvent(IGameUIEvent e)
        {
			gameuiEvent = e;

			// InitializeCharacters gets two handlers: KillUI's own Init, and the local
			// InitializeCharacters below.
			e.InitializeCharacters += uiKill.Init;
			e.OnUiEnter += uiKill.UiEnter;

            //キャラチェンジのイベントを監視.
            e.OnPlayerSpecialEffect += uiKill.SetChangeCharaImage;

            //味方撃破/自撃破 イベント
            e.OnGekihaOwn += uiKill.PlayGekihaOwn;
            
            //敵:撃破 イベント
            e.OnGekihaOther += uiKill.PlayGekihaOther;

            //ダウンイベント 
            e.OnDown += uiKill.DownAnimation;

            e.OnChangeRole += RoleChange;

			// 残余表示更新用 (イベントの発火位置が違うようでので追加) 
			e.InitializeCharacters += InitializeCharacters;
			e.OnDownPlayer += OnDownPlayer;
            e.OnRecoveryPlayer += OnRecoveryPlayer;
		}

		public void ResetEvent(IGameUIEvent e)
        {
			e.InitializeCharacters -= uiKill.Init;
			e.OnUiEnter -= uiKill.UiEnter;
            e.OnPlayerSpecialEffect -= uiKill.SetChangeCharaImage;
            e.OnGekihaOwn -= uiKill.PlayGekihaOwn;
            e.OnGekihaOther -= uiKill.PlayGekihaOther;
            e.OnDown -= uiKill.DownAnimation;
			e.OnChangeRole -= RoleChange;

			e.InitializeCharacters -= InitializeCharacters;
			e.OnDownPlayer -= OnDownPlayer;
			e.OnRecoveryPlayer -= OnRecoveryPlayer;

			gameuiEvent = null;
		}

		private void InitializeCharacters(int PlayerInfoID, int _2, int _3, string _4, ShogoParam _5, GameConstants.Role role, int downRemain)
		{
			// Only the entry with info id 0 sets the stored role and the KillUI role display;
			// other characters are skipped.
			if (PlayerInfoID == 0)
			{
				this.myTeamRole = role;
				uiKill.RoleChange(role, downRemain);
			}
		}

		private void RoleChange(GameConstants.Role newRole, int downRemain)
		{
			// The stored role is replaced before both updates, so the log in UpdateChangeInfo
			// shows the new role.
			myTeamRole = newRole;

			uiKill.RoleChange(myTeamRole, downRemain);

			UpdateChangeInfo(downRemain);
		}

		private void OnDownPlayer(int downPlayerID, int killerPlayerId, int downRemain)
		{
			downPlayerID = gameuiEvent.GetPlayerInfoId(downPlayerID);
			killerPlayerId = gameuiEvent.GetPlayerInfoId(killerPlayerId);

			UpdateChangeInfo(downRemain);
		}

		private void OnRecoveryPlayer(int receivePlayerId, int sendPlayerId)
		{
			receivePlayerId = gameuiEvent.GetPlayerInfoId(receivePlayerId);
			sendPlayerId = gameuiEvent.GetPlayerInfoId(sendPlayerId);
		}

		private void UpdateChangeInfo(int aliveCount)
		{
			bool isHunter = myTeamRole == GameConstants.Role.Getter;

			// Logs the type name, whether the stored role is Getter, and the count; e.g. a Getter
			// with 3 left logs "ChaseGame.UIGekihaEventReceiver iH:True 3".
			Debug.Log(string.Format("{0} iH:{1} {2}", GetType(), isHunter, aliveCount));
		}

	}
}
