/*
 * Holds a user's owned items as eleven named slots in m_userSlotDataList and offers getters and
 * setters for each category over them. The constructor fills every slot with an empty object and
 * grants master-data defaults through GiveDefaultItem. LoadData then replaces slots with migrated
 * saved objects, matched by runtime type, and runs GiveDefaultItem again so that defaults added to
 * master data reach existing saves. When an accessory, skill, ability, chat, title or BGM is first
 * acquired, a NEW marker is recorded in the shared NewList slot. IsItemNew, ReleaseItemNew and
 * AddItemNew manage those markers, and the default grants clear them again straight away. The
 * count methods combine ownership with master data to filter equipment by default flag, character
 * and role.
 */
using System.Collections.Generic;
using UnityEngine;
using JALTEDOR;
using static JALTEDOR.OblazaXrpcModuleTypes;
using ChaseGame.Utility;

namespace ChaseGame.UserData
{
	/// <summary>
	/// ユーザの所持データを管理するクラス
	/// </summary>
	public class UserPossessionData : BaseXrpcUseSlotData<PossessionDataBase>
	{
		/// <summary>
		/// Each slot accessor looks up its key and casts with as, so it yields null when the key is
		/// missing or holds another type. Only the Shop methods check for that; the others assume
		/// SetDefaultData or LoadData has filled the slot.
		/// </summary>
		PossessionData Basic { get { return m_userSlotDataList.ContainsKey("Basic") ? m_userSlotDataList["Basic"] as PossessionData : null; } }
		AccessaryPossessionData Accessary { get { return m_userSlotDataList.ContainsKey("Accessary") ? m_userSlotDataList["Accessary"] as AccessaryPossessionData : null; } }
		SkillPossessionData Skill { get { return m_userSlotDataList.ContainsKey("Skill") ? m_userSlotDataList["Skill"] as SkillPossessionData : null; } }
		AbilityPossessionData Ability { get { return m_userSlotDataList.ContainsKey("Ability") ? m_userSlotDataList["Ability"] as AbilityPossessionData : null; } }
		ChatPossessionData Chat { get { return m_userSlotDataList.ContainsKey("Chat") ? m_userSlotDataList["Chat"] as ChatPossessionData : null; } }
		ShogoPossessionData Shogo { get { return m_userSlotDataList.ContainsKey("Shogo") ? m_userSlotDataList["Shogo"] as ShogoPossessionData : null; } }
		EmotePossessionData Emote { get { return m_userSlotDataList.ContainsKey("Emote") ? m_userSlotDataList["Emote"] as EmotePossessionData : null; } }
		BGMPossessionData Bgm { get { return m_userSlotDataList.ContainsKey("BGM") ? m_userSlotDataList["BGM"] as BGMPossessionData : null; } }
		ShopPossessionData Shop { get { return m_userSlotDataList.ContainsKey("Shop") ? m_userSlotDataList["Shop"] as ShopPossessionData : null; } }
		NewListPossessionData NewList { get { return m_userSlotDataList.ContainsKey("NewList") ? m_userSlotDataList["NewList"] as NewListPossessionData : null; } }
		TrophyPossessionData Trophy { get { return m_userSlotDataList.ContainsKey("Trophy") ? m_userSlotDataList["Trophy"] as TrophyPossessionData : null; } }

		public override void SetDefaultData()
		{
			// Replaces the dictionary wholesale, discarding any slots already present. The keys
			// added here are the ones the accessor properties read.
			m_userSlotDataList = new Dictionary<string, PossessionDataBase>();
			m_userSlotDataList.Add("Basic", new PossessionData());
			m_userSlotDataList.Add("Accessary", new AccessaryPossessionData());
			m_userSlotDataList.Add("Skill", new SkillPossessionData());
			m_userSlotDataList.Add("Ability", new AbilityPossessionData());
			m_userSlotDataList.Add("Chat", new ChatPossessionData());
			m_userSlotDataList.Add("Shogo", new ShogoPossessionData());
			m_userSlotDataList.Add("Emote", new EmotePossessionData());
			m_userSlotDataList.Add("BGM", new BGMPossessionData());
			m_userSlotDataList.Add("Shop", new ShopPossessionData());
			m_userSlotDataList.Add("NewList", new NewListPossessionData());
			m_userSlotDataList.Add("Trophy", new TrophyPossessionData());

			// Runs after every slot exists, because the grant methods write into the Accessary,
			// Skill, Ability, Chat, Shogo, Emote, BGM and NewList slots. Skills are granted at
			// their master maxLv only when their level currently reads 0, so a skill the user has
			// already leveled keeps its level.
			GiveDefaultItem();
		}

		/// <summary>
		/// MDに定義されている初期データ（装備携帯品）を付与
		/// </summary>
		void GiveDefaultItem()
		{
			var masterData = MasterDataManager.GetInstance();

			// キャラクタのIDマスタを取得
			Dictionary<int, bool> idDict = new Dictionary<int, bool>();// ハンター所持用
			Dictionary<int, bool> stateDict = new Dictionary<int, bool>();// ハンター所持状態取得用

			// A repeated charaID in CharaData makes Dictionary.Add throw ArgumentException, which
			// aborts the whole grant pass.
			foreach (CharaDataParam param in masterData.CharaData.param)
			{
				// Every entry is stored as true, so the kvp.Value test in the equipment loops
				// always passes. Those loops therefore reduce to asking whether any character in
				// CharaData can equip the item's series.
				idDict.Add(param.charaID, true);
				stateDict.Add(param.charaID, true);
			}

			// 现在时刻取得
			ulong time = DateTimeUtil.GetTimestamp();// 所持データに加える時間

			// MDに定義されているデフォルトの「ヘッドアクセサリ」の所持
			var headAccEquipModel = masterData.CharaHeadAccEquip;
			// One timestamp, taken once above, is shared by every default grant in this pass. An
			// equipment entry is granted only when enable is set and at least one character can
			// equip its series; otherwise continue skips it.
			foreach (CharaHeadAccParam param in masterData.CharaHeadAcc.param)
			{
				// デフォルト判定を行う
				if (!param.enable)
				{
					continue;
				}
				else
				{
					bool found = false;

					foreach (var kvp in stateDict)
					{
						// 所持状態とIDをチェック
						if (kvp.Value == true && headAccEquipModel.Find(param.seriesId).isEquipChara(kvp.Key))
						{
							found = true;
							break;
						}
					}

					if (found == false)
						continue;
				}

				// SetAccessaryPossession ignores IDs already owned, so repeated passes after
				// LoadData keep the original acquisition times. The NEW release that follows still
				// runs for owned IDs, so a default item never keeps a NEW marker.
				SetAccessaryPossession(param.id, time);

				// NEWを解除する
				ReleaseAccessaryNew(param.id);
			}

			// MDに定義されているデフォルトの「体装備」の所持
			var charaBodyEquipModel = masterData.CharaBodyEquip;
			// Same rule as the head accessory loop, applied to body equipment. All five equipment
			// categories share the Accessary slot and its key space.
			foreach (CharaBodyParam param in masterData.CharaBody.param)
			{
				// デフォルト判定を行う
				if (!param.enable)
				{
					continue;
				}
				else
				{
					bool found = false;

					foreach (var kvp in stateDict)
					{
						// 所持状態とIDをチェック
						if (kvp.Value == true && charaBodyEquipModel.Find(param.seriesId).isEquipChara(kvp.Key))
						{
							found = true;
							break;
						}
					}

					if (found == false)
						continue;
				}

				SetAccessaryPossession(param.id, time);

				// NEWを解除する
				ReleaseAccessaryNew(param.id);
			}

			// MDに定義されているデフォルトの「足装備」の所持
			var charaFootEquipModel = masterData.CharaFootEquip;
			// Same rule again for foot equipment, granted into the Accessary slot.
			foreach (CharaFootParam param in masterData.CharaFoot.param)
			{
				// デフォルト判定を行う
				if (!param.enable)
				{
					continue;
				}
				else
				{
					bool found = false;

					foreach (var kvp in stateDict)
					{
						// 所持状態とIDをチェック
						if (kvp.Value == true && charaFootEquipModel.Find(param.seriesId).isEquipChara(kvp.Key))
						{
							found = true;
							break;
						}
					}

					if (found == false)
						continue;
				}

				SetAccessaryPossession(param.id, time);

				// NEWを解除する
				ReleaseAccessaryNew(param.id);
			}

			// MDに定義されているデフォルトの「その他装備」の所持
			var charaOthersEquipModel = masterData.CharaOthersEquip;
			// Same rule for the other-equipment table.
			foreach (CharaOthersParam param in masterData.CharaOthers.param)
			{
				// デフォルト判定を行う
				if (!param.enable)
				{
					continue;
				}
				else
				{
					bool found = false;

					foreach (var kvp in stateDict)
					{
						// 所持状態とIDをチェック
						if (kvp.Value == true && charaOthersEquipModel.Find(param.seriesId).isEquipChara(kvp.Key))
						{
							found = true;
							break;
						}
					}

					if (found == false)
						continue;
				}

				SetAccessaryPossession(param.id, time);

				// NEWを解除する
				ReleaseAccessaryNew(param.id);
			}

			// MDに定義されているデフォルトの「武器」の所持
			var charaWeaponEquipModel = masterData.CharaWeaponEquip;
			// Same rule for weapons; role is not considered here, only whether some character can
			// equip the series.
			foreach (CharaWeaponParam param in masterData.CharaWeapon.param)
			{
				// デフォルト判定を行う
				if (!param.enable)
				{
					continue;
				}
				else
				{
					bool found = false;

					foreach (var kvp in stateDict)
					{
						// 所持状態とIDをチェック
						if (kvp.Value == true && charaWeaponEquipModel.Find(param.seriesId).isEquipChara(kvp.Key))
						{
							found = true;
							break;
						}
					}

					if (found == false)
						continue;
				}

				SetAccessaryPossession(param.id, time);

				// NEWを解除する
				ReleaseAccessaryNew(param.id);
			}

			// MDに定義白されているデフォルトの「スキル」の取得
			foreach (SkillDataParam param in masterData.SkillData.param)
			{
				// スキルレベルが 0 の場合はデフォルトとして適用してしまう
				if (GetSkillLevel(param.skillID) == 0)
				{
					// スキルのレベルは最大にする
					SetSkillLevel(param.skillID, param.maxLv);

					// NEWを解除する
					ReleaseSkillNew(param.skillID);
				}
			}

			// MDに定義されているデフォルトの「アビリティ」の取得
			foreach( CharaDataParam charaParam in masterData.CharaData.param )
			{
				// An ability ID counts as unowned only when it is absent from the Ability slot,
				// because GetAbilityLevel reports maxLv, or 1, for any registered entry. The first
				// character listing an ID registers it at level 1, and later characters sharing
				// that ID skip it.
				foreach (int abilityID in charaParam.abilityIDs)
				{
					if (GetAbilityLevel(abilityID) == 0)
					{
						// アビリティは LV 1で付与する
						SetAbilityLevel(abilityID, 1);

						// NEWを解除する
						ReleaseAbilityNew(abilityID);
					}
				}
			}

			// MDに定義されているデフォルトの「会話集」の取得
			foreach (var param in masterData.ChatData.param)
			{
				// Every chat entry in master data is granted. Owned ones are left untouched, and
				// the release that follows clears the NEW marker set when the entry was new.
				SetChatPossession(param.chatID, time);

				ReleaseChatNew(param.chatID);
			}

			// MDに定義されているデフォルトの「肩書」の取得
			foreach (var param in masterData.Shogo.param)
			{
				// デフォルトは獲得ステータスを「取得済み」にして、Newフラグをたてない
				SetShogoPossession(param.id, time);

				// As with chat, every title is granted and its NEW marker is removed, so default
				// titles never show as new.
				ReleaseShogoNew(param.id);
			}

			// MDに定義されているデフォルトの「ジェスチャー」の取得
			foreach (var param in masterData.Emote.param)
			{
				// Emotes are granted without any NEW handling, because SetEmotePossession never
				// adds a marker.
				SetEmotePossession(param.id, time);
			}

			// MDに定義されているデフォルトの「BGM」の取得
			foreach (var masterBGM in masterData.Bgm.param)
			{
				// Every master BGM is granted here, whatever its category, and its NEW marker is
				// then cleared.
				SetBGMPossession(masterBGM.id, time);

				ReleaseBGMNew(masterBGM.id);
			}
		}

		#region アクセサリ

		/// <summary>
		/// アクセサリ所持状態取得
		/// </summary>
		public bool GetAccessaryPossession(string baseID)
		{
			// Ownership is presence of the ID in the Accessary slot; the stored time and index are
			// not checked.
			return Accessary.PossesionDic.ContainsKey(baseID);
		}

		/// <summary>
		/// 新規所持状態か取得
		/// </summary>
		/// <param name="baseID"></param>
		/// <returns></returns>
		public bool IsAccessaryNew(string baseID)
		{
			// Accessory NEW markers are stored under the raw baseID. Other categories build their
			// marker key with BaseID.MakeIdentifier from a category and an int ID.
			return IsItemNew(baseID);
		}

		/// <summary>
		/// 新規所持状態解除
		/// </summary>
		public void ReleaseAccessaryNew(string baseID)
		{
			ReleaseItemNew(baseID);
		}

		/// <summary>
		/// アクセサリ新規所持フラグ解除
		/// </summary>
		public void EndAccessaryNew(string baseID)
		{
			// Identical in effect to ReleaseAccessaryNew; both end in ReleaseItemNew.
			ReleaseAccessaryNew(baseID);
		}

		/// <summary>
		/// アクセサリ所持セット
		/// </summary>
		public void SetAccessaryPossession(string baseID, ulong timestamp = 0 )
		{
            // Only the first acquisition is recorded: an owned ID keeps its original time and gets
            // no new NEW marker. A timestamp of 0, the default, means now, so a call without a
            // timestamp stores DateTimeUtil.GetTimestamp().
            if ( false == Accessary.PossesionDic.ContainsKey(baseID) )
            {
                Accessary.Add(baseID, ((0 == timestamp) ? DateTimeUtil.GetTimestamp() : timestamp));

				AddItemNew(baseID);
            }
		}

		/// <summary>
		/// アクセサリー所持時間の取得
		/// </summary>
		public ulong GetAccessaryPossessionGetTime(string itemId)
		{
			if (Accessary.PossesionDic.ContainsKey(itemId))
			{
				return Accessary.PossesionDic[itemId].getTime;
			}

			return 0;
		}

		public int GetAccessaryPossessionIndex(string itemId)
		{
			if (Accessary.PossesionDic.ContainsKey(itemId))
			{
				// Both this lookup and the time lookup return 0 when the ID is not owned. For the
				// index, a stored 0 and an unowned ID therefore look the same; call
				// GetAccessaryPossession first when the difference matters.
				return Accessary.PossesionDic[itemId].index;
			}

			return 0;
		}
        #endregion

        /// <summary>
        /// 所持アクセサリー数を返します
        /// </summary>
        /// <returns></returns>
        public int GetAccessaryPossesionCount()
		{
			// Counts owned equipment except entries flagged isDefault in any of the five equipment
			// tables, then adds owned BGM outside the DEFAULT category. For example, owning four
			// accessories, one of them a default body item, plus three BGM of which two are
			// DEFAULT, gives 3 + 1 = 4. The filter uses isDefault, not the enable flag that
			// GiveDefaultItem grants by.
			var masterData = MasterDataManager.GetInstance();

			// 通常所持としてカウントされないもの
			HashSet<string> notAccessaryIDs = new HashSet<string>();

			// 今は「ヘッドアクセサリ」,「体装備」,「足装備」,「その他装備」,「武器」は除いてる
			foreach (var data in masterData.CharaHeadAcc.param)
			{
				if (data.isDefault == true)
				{
					notAccessaryIDs.Add(data.id);
				}
			}

			foreach (var data in masterData.CharaBody.param)
			{
				if (data.isDefault == true)
				{
					notAccessaryIDs.Add(data.id);
				}
			}

			foreach (var data in masterData.CharaFoot.param)
			{
				if (data.isDefault == true)
				{
					notAccessaryIDs.Add(data.id);
				}
			}

			foreach (var data in masterData.CharaWeapon.param)
			{
				if (data.isDefault == true)
				{
					notAccessaryIDs.Add(data.id);
				}
			}

			foreach (var data in masterData.CharaOthers.param)
			{
				if (data.isDefault == true)
				{
					notAccessaryIDs.Add(data.id);
				}
			}


			int possessionCount = 0;
			// Every owned ID not in the exclusion set counts once, including IDs that appear in
			// none of the five tables.
			foreach (var data in Accessary.PossesionDic)
			{
				if (notAccessaryIDs.Contains(data.Key) == false)
				{
					possessionCount += 1;
				}
			}

			// 音楽
			possessionCount += GetBGMPossessionNum();

			return possessionCount;
		}

		/// <summary>
		/// 指定キャラが所持している装備を返す
		/// </summary>
		/// <param name="role">所属陣営</param>
		/// <returns></returns>
		public int GetAccessaryPossesionCountSliceChara(int charaId, GameConstants.Role role)
		{
			// Counts owned equipment that the given character can use in the given role, then adds
			// every owned BGM with no default filter.
			var masterData = MasterDataManager.GetInstance();

			CharaBodyModel charaBodyModel = masterData.CharaBody;
			CharaBodyEquipModel charaBodyEquipModel = masterData.CharaBodyEquip;

			CharaHeadAccModel charaHeadAccModel = masterData.CharaHeadAcc;
			CharaHeadAccEquipModel charaHeadAccEquipModel = masterData.CharaHeadAccEquip;

			CharaFootModel charaFootModel = masterData.CharaFoot;
			CharaFootEquipModel charaFootEquipModel = masterData.CharaFootEquip;

			CharaOthersModel charaOthersModel = masterData.CharaOthers;
			CharaOthersEquipModel charaOthersEquipModel = masterData.CharaOthersEquip;

			CharaWeaponModel charaWeaponModel = masterData.CharaWeapon;
			CharaWeaponEquipModel charaWeaponEquipModel = masterData.CharaWeaponEquip;

			// Getter maps to Hito; every other Role value maps to Oni.
			CharaEquipRole oniOrGetter = (role == GameConstants.Role.Getter) ? CharaEquipRole.Hito : CharaEquipRole.Oni;

			int count = 0;
			foreach (var kvp in Accessary.PossesionDic)
			{
				string baseID = kvp.Key;

				// The category is derived from the ID by BaseID.GetCategory. IDs of other
				// categories match no case and fall through uncounted.
				var category = BaseID.GetCategory(baseID);
				switch (category)
				{
					case ItemCategory.CustomizeBody:
						{
							CharaBodyParam param = charaBodyModel.FindById(baseID);
							if (param == null)
							{
								// A missing master entry is logged, and the break leaves the
								// switch, so that ID is skipped rather than aborting the count.
								Debug.LogError(string.Format("[UserPossessionData] Not found {0} in master data {1}", baseID, category));
								break;
							}

							CharaBodyEquipParam equipParam = charaBodyEquipModel.Find(param.seriesId);
							if (equipParam == null)
							{
								Debug.LogError(string.Format("[UserPossessionData] Not found {0}({1}) in equip master data {2}", param.seriesId, baseID, category));
								break;
							}

							// 指定キャラが装備できる on !!
							if (equipParam.isEquipChara(charaId))
							{
								// An item counts when it is tagged for the current side or Common.
								// For example, role Getter counts Hito and Common body items but
								// not Oni ones.
								if (equipParam.hitoOni == oniOrGetter || equipParam.hitoOni == CharaEquipRole.Common)
								{
									// キャラに一致か共通の装備
									count += 1;
								}
							}
						}
						break;

					case ItemCategory.CustomizeHeadAcc:
						{
							CharaHeadAccParam param = charaHeadAccModel.FindById(baseID);
							if (param == null)
							{
								Debug.LogError(string.Format("[UserPossessionData] Not found {0} in master data {1}", baseID, category));
								break;
							}

							CharaHeadAccEquipParam equipParam = charaHeadAccEquipModel.Find(param.seriesId);
							if (equipParam == null)
							{
								Debug.LogError(string.Format("[UserPossessionData] Not found {0}({1}) in equip master data {2}", param.seriesId, baseID, category));
								break;
							}

							// 指定キャラが装備できる on !!
							if (equipParam.isEquipChara(charaId))
							{
								if (equipParam.hitoOni == oniOrGetter || equipParam.hitoOni == CharaEquipRole.Common)
								{
									// キャラに一致か共通の装備
									count += 1;
								}
							}
						}
						break;

					case ItemCategory.CustomizeShoes:
						{
							CharaFootParam param = charaFootModel.FindById(baseID);
							if (param == null)
							{
								Debug.LogError(string.Format("[UserPossessionData] Not found {0} in master data {1}", baseID, category));
								break;
							}

							CharaFootEquipParam equipParam = charaFootEquipModel.Find(param.seriesId);
							if (equipParam == null)
							{
								Debug.LogError(string.Format("[UserPossessionData] Not found {0}({1}) in equip master data {2}", param.seriesId, baseID, category));
								break;
							}

							// 指定キャラが装備できる on !!
							if (equipParam.isEquipChara(charaId))
							{
								if (equipParam.hitoOni == oniOrGetter || equipParam.hitoOni == CharaEquipRole.Common)
								{
									// キャラに一致か共通の装備
									count += 1;
								}
							}
						}
						break;

					case ItemCategory.CustomizeWeapon:
						{
							CharaWeaponParam param = charaWeaponModel.FindById(baseID);
							if (param == null)
							{
								Debug.LogError(string.Format("[UserPossessionData] Not found {0} in master data {1}", baseID, category));
								break;
							}

							CharaWeaponEquipParam equipParam = charaWeaponEquipModel.Find(param.seriesId);
							if (equipParam == null)
							{
								Debug.LogError(string.Format("[UserPossessionData] Not found {0}({1}) in equip master data {2}", param.seriesId, baseID, category));
								break;
							}

							// 指定キャラが装備できる on !!
							if (equipParam.isEquipChara(charaId))
							{
								// Weapons ignore hitoOni and count only for Oni, so a Getter call
								// never counts a weapon even when the character can equip it.
								if (oniOrGetter == CharaEquipRole.Oni)
								{
									// 武器は鬼のみ
									count += 1;
								}
							}
						}
						break;

					case ItemCategory.CustomizeOther:
						{
							CharaOthersParam param = charaOthersModel.FindById(baseID);
							if (param == null)
							{
								Debug.LogError(string.Format("[UserPossessionData] Not found {0} in master data {1}", baseID, category));
								break;
							}

							CharaOthersEquipParam equipParam = charaOthersEquipModel.Find(param.seriesId);
							if (equipParam == null)
							{
								Debug.LogError(string.Format("[UserPossessionData] Not found {0}({1}) in equip master data {2}", param.seriesId, baseID, category));
								break;
							}

							// 指定キャラが装備できる on !!
							if (equipParam.isEquipChara(charaId))
							{
								if (equipParam.hitoOni == oniOrGetter || equipParam.hitoOni == CharaEquipRole.Common)
								{
									// キャラに一致か共通の装備
									count += 1;
								}
							}
						}
						break;

					// 装備以外の所持品はカウントしない
				}
			}

			// 音楽
			count += GetBGMPossessionAllNum();

			// The BGM total comes from GetBGMPossessionAllNum, so DEFAULT BGM are included here,
			// unlike in GetAccessaryPossesionCount.
			return count;
		}

		#region 消費アイテム

		/// <summary>
		/// アイテム 所持数 ゲッター
		/// </summary>
		public int GetItemNum(string baseID)
		{
			// Consumable counts live in the Basic slot, keyed by string ID; an unknown ID reads as
			// 0.
			if (Basic.ItemPossetionDic.ContainsKey(baseID))
			{
				return Basic.ItemPossetionDic[baseID];
			}

			return 0;
		}

		/// <summary>
		/// アイテム 所持数 ゲッター
		/// </summary>
		public int GetItemNum(int consumeItemID)
		{
			// Builds the key as the digit 9 followed by the ID zero-padded to eight digits, so 42
			// becomes "900000042". IDs longer than eight digits are written in full.
			var baseID = string.Format("{0}{1:D8}", 9, consumeItemID);

			return GetItemNum(baseID);
		}

		/// <summary>
		/// アイテム 所持数 セッター
		/// </summary>
		public void SetItemNum(string baseID, int value)
		{
            // Overwrites or creates the count without any range check.
            if (Basic.ItemPossetionDic.ContainsKey(baseID))
			{
                Basic.ItemPossetionDic[baseID] = value;
			}
			else
			{
                Basic.ItemPossetionDic.Add(baseID, value);
			}
		}

		/// <summary>
		/// アイテム 所持数 増加
		/// </summary>
		public void IncreaseItemNum(string baseID, int value)
		{
            // Creates the entry with value when it is absent, so increasing an unknown item by 3
            // yields 3.
            if (Basic.ItemPossetionDic.ContainsKey(baseID))
			{
                Basic.ItemPossetionDic[baseID] += value;
			}
			else
			{
				Basic.ItemPossetionDic.Add(baseID, value);
			}
		}

		/// <summary>
		/// アイテム 所持数 減少
		/// </summary>
		public bool DecreaseItemNum(string baseID, int value)
		{
			// Fails without changing anything when the item is missing or the count is short. For
			// example, holding 2 and decreasing by 3 returns false and leaves 2; decreasing by 2
			// leaves 0 and keeps the key.
			if ((Basic.ItemPossetionDic.ContainsKey(baseID) && Basic.ItemPossetionDic[baseID] >= value))
			{
				Basic.ItemPossetionDic[baseID] -= value;

				return true;
			}
			else
			{
				return false;
			}
		}


        #endregion

        #region ジェム

        /// <summary>
        /// ジェムのItemIDを生成する
        /// </summary>
        static string makeGearId(GameConstants.Gear gearId)
		{
			const int digit = 8;

			// Produces "GEAR" followed by the enum's int value padded to eight digits, so value 3
			// gives "GEAR00000003". The enum overloads of GetGear, AddGear and ConsumeGear all go
			// through this, so enum and string keys match.
			return string.Format("{0}{1:D" + digit + "}", "GEAR", (int)gearId);
		}

		/// <summary>
		/// ジェムの所持数を返す
		/// </summary>
		public int GetGear(GameConstants.Gear gearId)
		{
			return GetGear(makeGearId(gearId));
		}

		/// <summary>
		/// ジェムの所持数を返す
		/// </summary>
		public int GetGear(string gearId)
		{
			// Gears live in Basic.GearPossetionDic; a missing key reads as 0.
			if (Basic.GearPossetionDic.ContainsKey(gearId))
			{
				return Basic.GearPossetionDic[gearId];
			}

			return 0;
		}

		/// <summary>
		/// ジェムの所持数を増やす
		/// </summary>
		public void AddGear(GameConstants.Gear gearId, int add)
		{
			AddGear(makeGearId(gearId), add);
		}

		/// <summary>
		/// ジェムの所持数を増やす
		/// </summary>
		public void AddGear(string gearId, int add)
		{
			// Zero or negative amounts throw ArgumentException before anything changes.
			if (0 >= add)
			{
				throw new global::System.ArgumentException(string.Format("{0} {1}", gearId, add));
			}

			if (Basic.GearPossetionDic.ContainsKey(gearId))
			{
				Basic.GearPossetionDic[gearId] += add;
			}
			else
			{
				Basic.GearPossetionDic.Add(gearId, add);
			}
		}

		public void ConsumeGear(GameConstants.Gear gearId, int price)
		{
			ConsumeGear(makeGearId(gearId), price);
		}

		public void ConsumeGear(string gearId, int price)
		{
			if (0 >= price)
			{
				throw new global::System.ArgumentException();
			}

			// Price is positive at this point, and haveCount must reach it. A passing check
			// therefore implies that the key exists, so the subtraction below never meets a
			// missing key.
			int haveCount = GetGear(gearId);
			if (haveCount < price)
			{
				// 所持数より高額の商品を購入した | サーバ権威ならビルボがおかしい
				throw new global::System.ArgumentException(string.Format("{0} < {1}", haveCount, price));
			}

			// Can leave the entry at 0; the key is not removed.
			Basic.GearPossetionDic[gearId] -= price;
		}

        #endregion

        #region スキル

        /// <summary>
        /// スキルレベルが最大か調べる
        /// </summary>
        /// <param name="skillId"></param>
        /// <returns>最大の場合true</returns>
        public bool IsSkillLevelMax(int skillId)
		{
			// Requires that skillId exists in SkillData, because the returned parameter is
			// dereferenced directly.
			SkillDataParam skillParam = MasterDataManager.GetInstance().SkillData.GetSkillData(skillId);
			int nowLevel = GetSkillLevel(skillId);

			// Also true when a level above maxLv was written through SetSkillLevel, which does not
			// clamp.
			return skillParam.maxLv <= nowLevel;
		}

		/// <summary>
		/// スキルレベルの増減値が適切な値かを調べる
		/// </summary>
		/// <param name="skillId"></param>
		/// <param name="gainlevel"></param>
		/// <returns></returns>
		private int AdjustmentSkillGainLevel(int skillId, int gainlevel)
		{
			// レベルがMaxならゲインなしで返す
			if (IsSkillLevelMax(skillId))
			{
				// Already at or above max, so the gain becomes 0. Callers then add nothing, though
				// an unregistered skill still gets an entry.
				Debug.LogError(string.Format("[UserPossessionData] This Skill({0}) is LvMax Aleady ", skillId));
				return 0;
			}

			SkillDataParam skillParam = MasterDataManager.GetInstance().SkillData.GetSkillData(skillId);
			int nowLevel = GetSkillLevel(skillId);

			// 足りないレベルと差し引かない
			if (nowLevel + gainlevel <= skillParam.maxLv)
			{
				// The whole gain fits under the cap.
				return gainlevel;
			}

			Debug.LogError(string.Format("[UserPossessionData] GainLevel is incorrent (SkillID:{0}). Adjust gainLv ({1} -> {2})", 
				skillId, gainlevel, skillParam.maxLv - nowLevel));

			// Otherwise clamps to the remaining room. For example, maxLv 5, level 3 and gain 4
			// logs an error and returns 2, ending at 5.
			return skillParam.maxLv - nowLevel;
		}

		/// <summary>
		/// スキル レベル ゲッター
		/// </summary>
		public int GetSkillLevel(int skillId)
		{
			// Unregistered skills read as level 0, which GiveDefaultItem treats as not owned.
			if (Skill.LevelDic.ContainsKey(skillId))
			{
				return Skill.LevelDic[skillId];
			}

			return 0;
		}

		/// <summary>
		/// スキル レベル セッター
		/// SkillIDが登録されていなければ新規追加
		/// </summary>
		public void SetSkillLevel(int skillId, int level)
		{
			// すでに登録されている場合は上書き
			if (Skill.LevelDic.ContainsKey(skillId))
			{
				// Overwrites without clamping to maxLv and without touching the NEW marker.
				Skill.LevelDic[skillId] = level;
			}
			else
			{
				// 未登録の場合は新規登録
				Skill.LevelDic.Add(skillId, level);

				// 新規所持時はNew
				var baseID = BaseID.MakeIdentifier(ItemCategory.Skill, skillId);
				// Only a first registration adds a NEW marker, keyed by BaseID.MakeIdentifier with
				// the Skill category.
				AddItemNew(baseID);
			}
		}

		/// <summary>
		/// スキル レベル 増加
		/// SkillIDが登録されていなければ新規追加
		/// </summary>
		public void IncreaseSkillLevel(int skillId, int gainlevel)
		{
			// すでに登録されている場合
			if( Skill.LevelDic.ContainsKey( skillId ) )
			{
					// The clamp is computed from the current level before the addition.
					Skill.LevelDic[ skillId ] += AdjustmentSkillGainLevel( skillId, gainlevel );
			}
			// 未登録の場合
			else
			{
					// For a new skill the clamp sees level 0, so gain 7 on a maxLv 5 skill stores
					// 5. The entry is added even when the adjusted gain is 0.
					Skill.LevelDic.Add( skillId, AdjustmentSkillGainLevel( skillId, gainlevel ) );

					// 新規所持時はNew
					var baseID = BaseID.MakeIdentifier( ItemCategory.Skill, skillId );
					AddItemNew( baseID );
			}
		}

		/// <summary>
		/// NEW状態か
		/// </summary>
		/// <param name="skillId"></param>
		/// <returns></returns>
		public bool IsSkillNew(int skillId)
		{
			// Skill markers share NewList with every other category and are told apart only by the
			// category in the identifier.
			var baseID = BaseID.MakeIdentifier(ItemCategory.Skill, skillId);
			return IsItemNew(baseID);
		}

		/// <summary>
		/// スキルのNEWを解除
		/// </summary>
		/// <param name="skillId"></param>
		public void ReleaseSkillNew(int skillId)
		{
			var baseID = BaseID.MakeIdentifier(ItemCategory.Skill, skillId);
			ReleaseItemNew(baseID);
		}

		#endregion

		#region アビリティ


		/// <summary>
		/// アビリティレベルが最大か調べる
		/// </summary>
		/// <param name="abilityId"></param>
		/// <returns>最大の場合true</returns>
		public bool IsAbilityLevelMax(int abilityId)
		{
			// GetAbilityLevel returns maxLv for any registered ability, so this is true for every
			// registered ability whose master entry exists. For an unregistered one it is false
			// unless maxLv is 0 or less.
			AbilityParam abilityParam = MasterDataManager.GetInstance().AbilityData.GetAbilityData(abilityId);
			int nowLevel = GetAbilityLevel(abilityId);

			return abilityParam.maxLv <= nowLevel;
		}

		/// <summary>
		/// アビリティレベルの増減値が適切な値かを調べる
		/// </summary>
		/// <param name="abilityId"></param>
		/// <param name="gainlevel"></param>
		/// <returns></returns>
		private int AdjustmentAbilityGainLevel(int abilityId, int gainlevel)
		{
			// レベルがMaxならゲインなしで返す
			if (IsAbilityLevelMax(abilityId))
			{
				// Every registered ability with a master entry takes this branch, so
				// IncreaseAbilityLevel adds 0 to an existing entry.
				Debug.LogError(string.Format("[UserPossessionData] This AbilityId({0}) is LvMax Aleady ", abilityId));
				return 0;
			}

			AbilityParam abilityParam = MasterDataManager.GetInstance().AbilityData.GetAbilityData(abilityId);
			int nowLevel = GetAbilityLevel(abilityId);

			// 足りないレベルと差し引かない
			if (nowLevel + gainlevel <= abilityParam.maxLv)
			{
				return gainlevel;
			}

			Debug.LogError(string.Format("[UserPossessionData] GainLevel is incorrent (AbilityIdID:{0}). Adjust gainLv ({1} -> {2})", 
				abilityId, gainlevel, abilityParam.maxLv - nowLevel));

			// Reached only for unregistered abilities, where nowLevel is 0. For example, maxLv 3
			// and gain 5 returns 3.
			return abilityParam.maxLv - nowLevel;
		}

		/// <summary>
		/// アビリティ レベル ゲッター
		/// </summary>
		public int GetAbilityLevel(int abilityId)
		{
			if( Ability.StatusDic.ContainsKey( abilityId ) )
			{
				// The stored level is not read. A registered ability reports its master maxLv, or
				// 1 when AbilityData has no entry for it, so an ability stored at level 1 with
				// maxLv 3 reads as 3.
				return MasterDataManager.GetInstance().AbilityData.GetAbilityData(abilityId)?.maxLv ?? 1;
			}

			return 0;
		}

		/// <summary>
		/// アビリティ レベル セッター
		/// AbilityIDが登録されていなければ新規追加
		/// </summary>
		public void SetAbilityLevel(int abilityId, int level)
		{
			// すでに登録されている場合は上書き
			if (Ability.StatusDic.ContainsKey(abilityId))
			{
				// Writes the stored level only; GetAbilityLevel still reports maxLv afterwards.
				Ability.StatusDic[abilityId].level = level;
			}
			else
			{
				// 未登録の場合は新規登録
				Ability.StatusDic.Add(abilityId, new AbilityStatus() {	level		= level,
																		master	= false	});

				// 新規所持時はNew
				var baseID = BaseID.MakeIdentifier(ItemCategory.Ability, abilityId);
				// A first registration adds a NEW marker under the Ability category; the master
				// flag starts false.
				AddItemNew(baseID);
			}
		}

		/// <summary>
		/// アビリティ レベル 増加
		/// AbilityIDが登録されていなければ新規追加
		/// </summary>
		public void IncreaseAbilityLevel(int abilityId, int gainlevel)
		{
			// すでに登録されている場合
			if( Ability.StatusDic.ContainsKey(abilityId) )
			{
				// The added amount is the clamp, which is 0 whenever GetAbilityLevel reports
				// maxLv.
				Ability.StatusDic[abilityId].level += AdjustmentAbilityGainLevel(abilityId, gainlevel);
			}
			// 未登録の場合
			else
			{
				// New entries take the clamped gain computed from level 0 and then get a NEW
				// marker.
				Ability.StatusDic.Add(abilityId, new AbilityStatus()
												 {	level	= AdjustmentAbilityGainLevel(abilityId, gainlevel),
													master	= false });

				// 新規所持時はNew
				var baseID = BaseID.MakeIdentifier(ItemCategory.Ability, abilityId);
				AddItemNew(baseID);
			}
		}

		/// <summary>
		/// アビリティ マスター
		/// </summary>
		public bool IsAbilityMaster(int abilityId)
		{
			// Returns true for any registered ability; the master flag written by SetAbilityMaster
			// is not consulted here.
			return Ability.StatusDic.ContainsKey(abilityId);
		}

		/// <summary>
		/// アビリティ マスター
		/// AbilityIDが登録されていなければ新規追加
		/// </summary>
		public void SetAbilityMaster(int abilityId)
		{
			// Does nothing for an unregistered ability, so the ability must be registered first.
			if( Ability.StatusDic.ContainsKey(abilityId) )
			{
				Ability.StatusDic[abilityId].master = true;
			}
		}

		/// <summary>
		/// NEW状態か
		/// </summary>
		/// <param name="abilityId"></param>
		/// <returns></returns>
		public bool IsAbilityNew(int abilityId)
		{
			var baseID = BaseID.MakeIdentifier(ItemCategory.Ability, abilityId);
			return IsItemNew(baseID);
		}

		/// <summary>
		/// アビリティのNEWを解除
		/// </summary>
		/// <param name="abilityId"></param>
		public void ReleaseAbilityNew(int abilityId)
		{
			var baseID = BaseID.MakeIdentifier(ItemCategory.Ability, abilityId);
			ReleaseItemNew(baseID);
		}

		#endregion

		#region チャット

		/// <summary>
		/// チャット 所持状態取得
		/// </summary>
		public bool GetChatPossession(int chatId)
		{
			// Chat ownership maps a chat ID to its acquisition time; presence alone means owned.
			return Chat.PossessionDic.ContainsKey(chatId);
		}

		/// <summary>
		/// チャット 所持状態セット
		/// </summary>
		public void SetChatPossession(int chatId, ulong timestamp = 0)
		{
			// Records the first acquisition only: it stores now when timestamp is 0 and adds a
			// Chat NEW marker. Repeat calls change nothing.
			if (Chat.PossessionDic.ContainsKey(chatId) == false)
			{
				Chat.PossessionDic.Add(chatId, (0 == timestamp) ? DateTimeUtil.GetTimestamp() : timestamp);

				var baseID = BaseID.MakeIdentifier(ItemCategory.Chat, chatId);
				AddItemNew(baseID);
			}
		}

		/// <summary>
		/// NEW状態か
		/// </summary>
		/// <param name="chatId"></param>
		/// <returns></returns>
		public bool IsChatNew(int chatId)
		{
			var baseID = BaseID.MakeIdentifier(ItemCategory.Chat, chatId);
			return IsItemNew(baseID);
		}

		/// <summary>
		/// 会話集のNEWを解除
		/// </summary>
		public void ReleaseChatNew(int chatId)
		{
			var baseID = BaseID.MakeIdentifier(ItemCategory.Chat, chatId);
			ReleaseItemNew(baseID);
		}

		#endregion

		#region 肩書

		/// <summary>
		/// 	肩書 所持状態取得
		/// </summary>
		public bool GetShogoPossession(int shogoId)
		{
			if (Shogo.PossessionDic.ContainsKey(shogoId))
			{
				return true;
			}
			else
            {
				return false;
            }
		}

		/// <summary>
		/// 肩書 所持状態セット
		/// </summary>
		public void SetShogoPossession(int shogoID, ulong timestamp = 0)
		{
			// Mirrors SetChatPossession, using the Shogo category for the NEW key.
			if (Shogo.PossessionDic.ContainsKey(shogoID) == false)
			{
				Shogo.PossessionDic.Add(shogoID, (0 == timestamp) ? DateTimeUtil.GetTimestamp() : timestamp);

				var baseID = BaseID.MakeIdentifier(ItemCategory.Shogo, shogoID);
				AddItemNew(baseID);
			}
		}

		/// <summary>
		/// NEW状態か
		/// </summary>
		/// <param name="shogoID"></param>
		/// <returns></returns>
		public bool IsShogoNew(int shogoID)
		{
			var baseID = BaseID.MakeIdentifier(ItemCategory.Shogo, shogoID);
			return IsItemNew(baseID);
		}

		/// <summary>
		/// 肩書のNEWを解除
		/// </summary>
		public void ReleaseShogoNew(int shogoID)
		{
			var baseID = BaseID.MakeIdentifier(ItemCategory.Shogo, shogoID);
			ReleaseItemNew(baseID);
		}

        #endregion

        #region ジェスチャー

		/// <summary>
		/// ジェスチャー 所持状態取得
		/// </summary>
		public bool GetEmotePossession(int emoteId)
		{
			return Emote.PossessionDic.ContainsKey(emoteId);
		}

		/// <summary>
		/// ジェスチャー 所持状態セット
		/// </summary>
		public void SetEmotePossession(int emoteId, ulong timestamp = 0)
		{
			// Unlike the other possession setters, this adds no NEW marker for emotes.
			if (Emote.PossessionDic.ContainsKey( emoteId) == false)
			{
				Emote.PossessionDic.Add(emoteId, (0 == timestamp) ? DateTimeUtil.GetTimestamp() : timestamp);
			}
		}


		#endregion

		#region BGM

		/// <summary>
		/// BGM 所持状態取得
		/// </summary>
		public bool GetBGMPossession(int bgmId)
		{
			return Bgm.PossessionDic.ContainsKey(bgmId);
		}

		/// <summary>
		/// BGM 所持状態セット
		/// </summary>
		public void SetBGMPossession(int bgmId, ulong timestamp = 0)
		{
			// Records the first acquisition and marks it NEW under the BGM category.
			if (Bgm.PossessionDic.ContainsKey(bgmId) == false)
			{
				Bgm.PossessionDic.Add(bgmId, (0 == timestamp) ? DateTimeUtil.GetTimestamp() : timestamp);

				var baseID = BaseID.MakeIdentifier(ItemCategory.BGM, bgmId);
				AddItemNew(baseID);
			}
		}

		/// <summary>
		/// いま所持してるBGMの数を返す
		/// </summary>
		public int GetBGMPossessionAllNum()
		{
			// Counts every owned BGM, DEFAULT ones included.
			return Bgm.PossessionDic.Count;
		}

		/// <summary>
		/// いま所持してるデフォルト以外のBGMの数を返す
		/// </summary>
		public int GetBGMPossessionNum()
		{
			// MD確認
			MasterDataManager md = MasterDataManager.LoadMasterData();

			int hitNum = 0;

			// マスタから配布BGMのIDを取り出す
			List<int> defaultBgmIds = new List<int>();
			// Collects the IDs of master BGM in the DEFAULT category, then counts owned IDs
			// outside that list; owned IDs missing from master data count too. For example, owning
			// IDs 1, 2 and 5, where 1 and 2 are DEFAULT, returns 1.
			foreach (var param in md.Bgm.param)
			{
				// 配布BGMの場合
				if (param.category == BGMItemCategory.DEFAULT)
				{
					defaultBgmIds.Add(param.id);
				}
			}

			// 所持しているBGMのIDを調べる
			foreach (var data in Bgm.PossessionDic)
			{
				if (!defaultBgmIds.Contains(data.Key))
				{
					hitNum++;
				}
			}

			return hitNum;
		}

		/// <summary>
		/// NEW状態か
		/// </summary>
		/// <param name="bgmID"></param>
		/// <returns></returns>
		public bool IsBGMNew(int bgmID)
		{
			var baseID = BaseID.MakeIdentifier(ItemCategory.BGM, bgmID);
			return IsItemNew(baseID);
		}

		/// <summary>
		/// BGMのNEWを解除
		/// </summary>
		public void ReleaseBGMNew(int bgmID)
		{
			var baseID = BaseID.MakeIdentifier(ItemCategory.BGM, bgmID);
			ReleaseItemNew(baseID);
		}

        #endregion

        #region トロフィー（SNS投稿）

        public void AddTrophy(string id)
		{
			// Duplicates are rejected with an error log, so each trophy ID is stored once.
			if (!Trophy.trophyList.Contains(id))
			{
				Trophy.trophyList.Add(id);
			}
			else
            {
				Debug.LogError("所持済み " + id);
            }
		}

		/// <summary>
		/// 所持しているトロフィーリストをかえす
		/// </summary>
		/// <returns></returns>
		public string[] GetTrophyList()
		{
			return Trophy.trophyList.ToArray();
		}


		#endregion

		#region 新アイテム報告

		/// <summary>
		/// 新規所持か判定する
		/// </summary>
		public bool IsItemNew(string itemId)
		{
			// Membership in the NewList slot is the whole NEW state for every category.
			return NewList.list.Contains(itemId);
		}

		/// <summary>
		/// NEW状態を解除する
		/// </summary>
		public void ReleaseItemNew(string itemId)
		{
            // Called by every category's release method, so the key must be built exactly as it
            // was when marked.
            NewList.list.Remove(itemId);
		}

		/// <summary>
		/// NEW状態を追加する
		/// </summary>
		private void AddItemNew(string itemId)
		{
			// Removing first moves an already marked ID to the end instead of duplicating it. The
			// list therefore stays ordered by most recent marking.
			NewList.list.Remove(itemId);
			NewList.list.Add(itemId);

			// 上限を決める
			if (NewList.list.Count > 300)
			{
				// Drops the oldest marker once the list passes 300. One add grows the list by at
				// most one, so a list at 300 returns to 300: the 301st marker evicts the one at
				// index 0.
				NewList.list.RemoveAt(0);
			}
		}

		#endregion

		#region ショップ
		/// <summary>
		/// 所持している在庫数を取得します
		/// </summary>
		/// <param name="itemId"></param>
		/// <returns></returns>
		public int GetStockCount(string itemId)
		{
			var count = 0;

			// Shop is the only slot checked for null; a missing slot logs an error and reads as 0.
			if (Shop == null)
			{
				Debug.LogError("Not set data 「Shop」");
				return count;
			}

			// Each receipt stands for one unit, so the stock count is the number of receipts with
			// this ID.
			foreach (var shopReceipt in Shop.PossessionShopList)
			{
				if (shopReceipt.id == itemId)
				{
					count++;
				}
			}

			return count;
		}

		/// <summary>
		/// ショップの購入記録を追加します
		/// </summary>
		/// <param name="itemId"></param>
		public void AddShopReceipt(string itemId, int add = 1, ulong timestamp = 0)
		{
			if (Shop == null)
			{
				Debug.LogError("Not set data 「Shop」");
				return;
			}

			// Adds one receipt per unit, all with the same timestamp; add of 0 or less adds none.
			// For example, add 3 records three receipts, and GetStockCount then rises by 3.
			for (int i = 0; i < add; i++)
			{
				Shop.PossessionShopList.Add(new ShopPossessionData.ShopReceipt(itemId, (0 == timestamp) ? DateTimeUtil.GetTimestamp() : timestamp));
			}
		}
		#endregion

		public override void LoadData(UserJsonData data)
		{
			// Data of any other type is ignored, leaving the current slots untouched.
			if (data.datatype == DataTypeName)
			{
				// PossessionDataUpdater.Update receives the saved version, slot ID and JSON and
				// returns slot objects; each one is routed to its key by runtime type.
				var possessionDatas = PossessionDataUpdater.Update(data.version, data.slotid, data.jsondata);

				foreach (var possessionData in possessionDatas)
				{
					// 所持データは型別で決めておく
					if (possessionData is PossessionData)
					{
						// Loaded objects replace the defaults built by the constructor; slots
						// absent from the saved data keep their empty defaults.
						m_userSlotDataList["Basic"] = possessionData;
					}
					else if (possessionData is AccessaryPossessionData)
					{
						m_userSlotDataList["Accessary"] = possessionData;
					}
					else if (possessionData is SkillPossessionData)
					{
						m_userSlotDataList["Skill"] = possessionData;
					}
					else if (possessionData is AbilityPossessionData)
					{
						m_userSlotDataList["Ability"] = possessionData;
					}
					else if (possessionData is ChatPossessionData)
					{
						m_userSlotDataList["Chat"] = possessionData;
					}
					else if (possessionData is ShogoPossessionData)
					{
						m_userSlotDataList["Shogo"] = possessionData;
					}
					else if (possessionData is EmotePossessionData)
					{
						m_userSlotDataList["Emote"] = possessionData;
					}
					else if (possessionData is BGMPossessionData)
					{
						m_userSlotDataList["BGM"] = possessionData;
					}
					else if (possessionData is ShopPossessionData)
					{
						m_userSlotDataList["Shop"] = possessionData;
					}
					else if (possessionData is NewListPossessionData)
					{
						m_userSlotDataList["NewList"] = possessionData;
					}
					else if (possessionData is TrophyPossessionData)
					{
						m_userSlotDataList["Trophy"] = possessionData;
					}
					else if (possessionData is NoPossessionData)
					{
						// NoPossessionData is kept under noSlot, a key that none of the accessors
						// read.
						m_userSlotDataList["noSlot"] = possessionData;
					}
					else
					{
						// Unknown types are logged and skipped without stopping the load.
						Debug.LogError($"no support type {possessionData.GetType()}");
						continue;
					}
				}

				// 新しいスロットが増えた分は、初期アイテムデータ付与時にデータを作ってくれる
				GiveDefaultItem();
			}
		}

		protected override int LatestVersion { get; } = 230605;

		/// <summary>
		/// LoadData accepts only records whose datatype equals this string exactly, so its spelling
		/// must stay as it is for saved data to load.
		/// </summary>
		public override string DataTypeName { get; } = "UserPossesionData";

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public UserPossessionData()
		{
			// サーバbu2に保存されていない初期値を強制的に取得
			SetDefaultData();
		}
	}
}
