/*
 * Draws players and charge points as icons on a 2D map image, turning world X and Z offsets from a
 * stage center into map coordinates. InitializeCharacters builds one marker per player, keyed by
 * player id. UI slot 0 gets a camera image and a character icon; every other slot gets a direction
 * arrow and a role icon. SetStageStatus must run before any position is converted, since the
 * conversion divides by the stage size. Role changes and recoveries swap role sprites. SetVisible
 * stores flags that LateUpdate applies every frame, and OnDestroy releases the sprite loaders.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace ChaseGame
{
	public class UIMiniMap : MonoBehaviour
	{
		/// <summary>
		/// プレイヤー用ステータス
		/// </summary>
		private class PlayerStatus
		{
			/// <summary>
			/// UI slot of the player; slot 0 gets the camera and character images, and slots 0 to 2
			/// count as the own team.
			/// </summary>
			public int playerInfoId;
			/// <summary>
			/// Key in playerStatus; lookups with an id that was never added throw.
			/// </summary>
			public int playerId;
			public int charaId;

			/// <summary>
			/// Parent of the marker images; position is set on it, and rotation on its child
			/// images.
			/// </summary>
			public Transform root;
			public Image camera;
			public Image dir;
			public Image chara;
			public Image role;

			/// <summary>
			/// Visibility flag that LateUpdate copies onto root.
			/// </summary>
			public bool active;
		}

		// ステージサイズ
		private float stageSize;
		// ステージ中央の座標
		private Vector3 stageCenter;

		// 自分チームがオニ？ハト？
		private GameConstants.Role myTeamRole;

		[SerializeField]
		private Image imgMapBase;
		[SerializeField]
		private Image imgSakasamaSeal;
		[SerializeField]
		private Sprite chargePointSprite;
		[SerializeField]
		private Sprite checkPointSprite;
		[SerializeField]
		private Sprite cameraSprite;
		[SerializeField]
		private Material cameraMaterial;
		[SerializeField]
		private Sprite playerDirSprite;

		[SerializeField]
		private Sprite oniBlueIconSprite;
		[SerializeField]
		private Sprite oniPinkIconSprite;
		[SerializeField]
		private Sprite hitoBlueIconSprite;
		[SerializeField]
		private Sprite hitoPinkIconSprite;

		[SerializeField]
		private Transform playerRoot;
		[SerializeField]
		private Transform objectsRoot;

		private ContentsAssetLoadOperator<Sprite> m_CharaIconAsset;
		private ContentsAssetLoadOperator<Sprite> m_StageNameAop;

		private List<Image> checkPoints = new List<Image>();
		/// <summary>
		/// Markers by player id, filled only by InitializeCharacters.
		/// </summary>
		private Dictionary<int, PlayerStatus> playerStatus = new Dictionary<int, PlayerStatus>();

		/// <summary>
		/// 逆さまルールによってミニマップの無効化
		/// </summary>
		public void SakasamaRuleDisableMinimap(int type, float rate, ISakasamaDataStore.RULE_STATUS status)
		{
			// Only rule type 13 affects the map. While it is ACTIVE, every child of the map base
			// is hidden and the seal is shown; any other status restores the children and hides
			// the seal.
			if (13 == type)
			{
				// ミニマップの非表示
				for (int i = 0; i < imgMapBase.transform.childCount; i++)
				{
					imgMapBase.transform.GetChild(i).gameObject.SetActive(status != ISakasamaDataStore.RULE_STATUS.ACTIVE);
				}

				// ルールシールの表示
				imgSakasamaSeal.enabled = status == ISakasamaDataStore.RULE_STATUS.ACTIVE;
			}
		}

		/// <summary>
		/// Slots 0, 1 and 2 are the own team; any higher slot is the opposing team.
		/// </summary>
		private bool isMyTeamUIID(int uiid)
		{
			return uiid < 3;
		}


		/// <summary>
		/// Adding the same playerId twice throws, because Dictionary.Add rejects duplicate keys.
		/// </summary>
		public void InitializeCharacters(int playerInfoId, int playerId, int charaId, string playerName, ShogoParam playerTitle, GameConstants.Role role, int downRemain)
		{
			var player = new PlayerStatus();
			player.playerId = playerId;
			player.playerInfoId = playerInfoId;
			player.charaId = charaId;

			player.root = new GameObject(string.Format("Player{0}", playerInfoId)).transform;
			player.root.SetParent(playerRoot);
			player.root.localScale = Vector3.one;

			var isMyTeam = isMyTeamUIID(playerInfoId);
			if (playerInfoId == 0)
			{
				// Slot 0's role becomes the team role that OnRoleChange later replaces.
				myTeamRole = role;

				var cameraObj = new GameObject("camera", typeof(Image));
				cameraObj.transform.SetParent(player.root);

				var rTfm = cameraObj.GetComponent<RectTransform>();
				rTfm.localScale = Vector3.one / 2.0f;
				// With the pivot at the bottom center, the camera image rotates around the
				// player's point.
				rTfm.pivot = new Vector2(0.5f, 0.0f);

				player.camera = cameraObj.GetComponent<Image>();
				cameraObj.transform.localPosition = new Vector3(0, 0, 0);
				player.camera.sprite = cameraSprite;
				player.camera.material = cameraMaterial;


				var charaObj = new GameObject("chara", typeof(Image));
				charaObj.transform.SetParent(player.root);
				charaObj.transform.localScale = Vector3.one / 2.0f;

				player.chara = charaObj.GetComponent<Image>();
				// The character sprite arrives later, through the shared loader.
				SetRoleMyIconSprite(role, player);

				player.chara.color = Color.white;

			}
			else
			{
				var dirObj = new GameObject("dir", typeof(Image));
				dirObj.transform.SetParent(player.root);

				player.dir = dirObj.GetComponent<Image>();
				player.dir.sprite = playerDirSprite;
				dirObj.transform.localScale = Vector3.one / 2.0f;
				// The arrow tint tells the own team from the opposing team.
				player.dir.color = isMyTeam ? new Color(2.0f / 255, 194f / 255, 252.0f / 255) : new Color(1.0f, 62f / 255, 159.0f / 255);
				var dirRTfm = dirObj.GetComponent<RectTransform>();
				// The arrow and role images take their sprites' pixel sizes, then half scale.
				dirRTfm.sizeDelta = new Vector2(playerDirSprite.rect.width, playerDirSprite.rect.height);

				var roleObj = new GameObject("role", typeof(Image));
				roleObj.transform.SetParent(player.root);

				player.role = roleObj.GetComponent<Image>();
				player.role.sprite = GetRoleIconSprite(isMyTeam, role);
				roleObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f) / 2.0f;
				var roleRTfm = roleObj.GetComponent<RectTransform>();
				roleRTfm.sizeDelta = new Vector2(player.role.sprite.rect.width, player.role.sprite.rect.height);

				player.camera = null;
				player.chara = null;
			}

			player.active = true;
			playerStatus.Add(playerId, player);
		}

		public void SetStageStatus(float size, Vector3 center)
		{
			stageSize = size;
			stageCenter = center;
		}

		public void InitStage(string stageId)
		{
			var path = "Textures/MiniMapStage/ui_map_" + stageId.ToLower() + ".png";
			m_StageNameAop = ContentsAssetLoader.LoadUIAsset<Sprite>("GameUI", path);
			m_StageNameAop.completed += (CallbackReceiver<object, Sprite> _res) =>
			{
				imgMapBase.sprite = _res.result2;
			};
		}

		public void InitChargePoint(Transform trf)
		{
			// World X and Z become map X and Y. With size 100 and the center at the origin, a
			// point at x 50, z -20 lands at (75, -30).
			var pos = new Vector3(trf.position.x - stageCenter.x, trf.position.z - stageCenter.z, 0.0f) / stageSize * 150.0f;

			// The name index is the count before adding, which matches the index passed to
			// SetChargePointColor below.
			var obj = new GameObject(string.Format("ChargePoint{0}", checkPoints.Count));
			obj.transform.SetParent(objectsRoot);
			obj.transform.localPosition = pos;
			obj.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);

			var icon = obj.AddComponent<Image>();
			icon.sprite = chargePointSprite;
			checkPoints.Add(icon);
			SetChargePointColor(checkPoints.Count - 1, false);
		}

		public void SetChargePointColor(int checkPointID, bool isCharging)
		{
		}

		//ジャック予定なしのため

		public void InitCheckPoint(Transform trf)
		{
		}

		public void InitPlayer(Transform trf, bool isMyTeam, bool isMyPlayer, int charaId)
		{
		}

		public void SetCheckPointColor(int checkPointID, CheckPoint.Mode mode)
		{
		}

		public void SetPlayerPosition(int playerID, Transform trf, Transform rotation)
		{
			var pos = new Vector3(trf.position.x - stageCenter.x, trf.position.z - stageCenter.z, 0.0f) / stageSize * 150.0f;

			// The id must have been added by InitializeCharacters, or this lookup throws.
			var player = playerStatus[playerID];
			Quaternion rot;
			if (player.playerInfoId == 0)
			{
				// Slot 0 turns by the yaw of the separate rotation transform; the others turn by
				// their own transform's yaw, and a null transform gives 0. Yaw is negated because
				// a positive UI Z rotation turns counterclockwise on screen, while a positive
				// world Y rotation turns clockwise seen from above.
				rot = Quaternion.Euler(0, 0, -(rotation?.eulerAngles.y ?? 0));
			}
			else
			{
				rot = Quaternion.Euler(0, 0, -(trf?.eulerAngles.y ?? 0));
			}

			player.root.localPosition = pos;
			if (player.camera != null)
			{
				// World rotation is set, so the image ignores any rotation of its parents.
				player.camera.transform.rotation = rot;
			}
			if (player.dir != null)
			{
				player.dir.transform.rotation = rot;
			}

		}

		public void SetVisible(int playerID, bool isVisible)
		{
			// Only stored here; LateUpdate applies it to the marker.
			playerStatus[playerID].active = isVisible;
		}

		public void OnRoleChange(GameConstants.Role role, int downRemain)
		{
			// Example: turning Chaser gives own-team markers the oni icon and opposing markers the
			// hito icon.
			myTeamRole = role;

			foreach (var kvp in playerStatus)
			{
				// Only slot 0 has a chara image, so the character icon is reloaded for it alone.
				if (kvp.Value.chara != null)
				{
					SetRoleMyIconSprite(role, kvp.Value);
				}
				if (kvp.Value.role != null)
				{
					var isMyTeam = isMyTeamUIID(kvp.Value.playerInfoId);
					GameConstants.Role tRole;

					// 自分チームなら自分のロール
					// 相手チームなら反対のロールを表示
					if (isMyTeam)
					{
						tRole = role;
					}
					else if (role == GameConstants.Role.Chaser)
					{
						tRole = GameConstants.Role.Getter;
					}
					else
					{
						tRole = GameConstants.Role.Chaser;
					}

					kvp.Value.role.sprite = GetRoleIconSprite(isMyTeam, tRole);
				}
			}
		}

		public void OnGameStartGo()
		{
		}

		public void OnRoleChangeEnd(GameConstants.Role role)
		{
		}

		public void OnDownPlayer(int downPlayerID, int killerPlayerId, int downRemain)
		{
			var player = playerStatus[downPlayerID];
		}

		public void OnRecoveryPlayer(int receivePlayerId, int sendPlayerId)
		{
			var player = playerStatus[receivePlayerId];
			var isMyTeam = isMyTeamUIID(player.playerInfoId);

			// 足元のロール表示を変更
			if (player.role != null)
			{
				// Recovery shows the Getter icon in the colour of the receiver's team.
				player.role.sprite = GetRoleIconSprite(isMyTeam, GameConstants.Role.Getter);
			}
		}


		/// <summary>
		/// アイコンのスプライトを取得
		/// </summary>
		/// <param name="isMyTeam">対象が自分のチームならTrue 敵チームならFalse</param>
		/// <param name="role">対象のロール</param>
		/// <returns>対象のアイコンスプライト</returns>
		private Sprite GetRoleIconSprite(bool isMyTeam, GameConstants.Role role)
		{
			// Getter maps to the hito sprites and any other role to the oni sprites; the own team
			// uses the blue set and the other team the pink set.
			if (isMyTeam)//自分チーム
			{
				if (role == GameConstants.Role.Getter)
				{
					return hitoBlueIconSprite;
				}
				else
				{
					return oniBlueIconSprite;
				}
			}
			else//相手チーム
			{
				if (role == GameConstants.Role.Getter)
				{
					return hitoPinkIconSprite;
				}
				else
				{
					return oniPinkIconSprite;
				}
			}
		}

		private void SetRoleMyIconSprite(GameConstants.Role role,PlayerStatus player)
		{
			// The character id is zero-padded to three digits, so 7 gives _007.png, with the oni
			// or hito prefix chosen by role.
			var path = string.Format(role == GameConstants.Role.Chaser ?
				"Textures/CharaIcon/ui_chara_icon_oni_{0:D3}.png" :
				"Textures/CharaIcon/ui_chara_icon_hito_{0:D3}.png",
				player.charaId);

			// A single loader is kept, and any earlier request is released before a new one
			// starts.
			if (m_CharaIconAsset != null)
			{
				m_CharaIconAsset.Release();
				m_CharaIconAsset = null;
			}

			m_CharaIconAsset = ContentsAssetLoader.LoadUIAsset<Sprite>("GetCharacter", path);
			m_CharaIconAsset.completed += (CallbackReceiver<object, Sprite> _obj) =>
			{
				// Writes to the player captured when the request was made.
				player.chara.sprite = _obj.result2;
			};
		}

		private void OnDestroy()
		{
			// Drops references to the marker images; the GameObjects themselves are not destroyed
			// here.
			foreach (var kvp in playerStatus)
			{
				kvp.Value.root = null;
				kvp.Value.camera = null;
				kvp.Value.dir = null;
				kvp.Value.chara = null;
				kvp.Value.role = null;
			}

			if (m_CharaIconAsset != null)
			{
				m_CharaIconAsset.Release();
				m_CharaIconAsset = null;
			}

			if (m_StageNameAop != null)
			{
				m_StageNameAop.Release();
				m_StageNameAop = null;
			}
		}

		/// <summary>
		/// LateUpdate runs after all Update calls, so the last SetVisible value in a frame is the
		/// one shown.
		/// </summary>
		private void LateUpdate()
		{
			foreach (var kvp in playerStatus)
			{
				var player = kvp.Value;
				if (player.playerInfoId >= 3)
				{
					var active = player.active;
					player.root.gameObject.SetActive(active);
				}
				else
				{
					player.root.gameObject.SetActive(player.active);
				}
			}
		}
	}
}
