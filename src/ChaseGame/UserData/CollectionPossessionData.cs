/*
 * Holds the per-slot ownership records of a user's collectible items and turns save JSON of any
 * supported version into an array of them. Each dictionary-backed record keeps its live data in a
 * non-serialized dictionary or list and mirrors it into parallel serialized lists.
 * OnBeforeSerialize flattens the live data into those lists and OnAfterDeserialize rebuilds it, so
 * JsonUtility can round-trip a type it cannot store directly. PossessionDataUpdater.Update picks a
 * path by version: the oldest saves go through two Convert steps, the next range through one, and
 * current saves are parsed as the single record named by the slot id. Both Convert overloads
 * consult master data through isDefaultItem, so MasterDataManager must be able to answer item
 * lookups while a migration runs.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using DateTimeUtil = ChaseGame.Utility.DateTimeUtil;


namespace ChaseGame.UserData
{
	/// <summary>
	/// ショーゴの所持情報
	/// </summary>
	[Serializable]
	public class ShogoPossessionData : PossessionDataBase, ISerializationCallbackReceiver
	{	
		/// <summary>
		/// Live lookup from shogo id to its acquisition time. Unity's serializer skips it, and it
		/// is rebuilt from key and getTime after every load.
		/// </summary>
		[NonSerialized]
		public Dictionary<int, ulong> PossessionDic;
		/// <summary>
		/// key[i] pairs with getTime[i]. These lists exist only as the serialized form of
		/// PossessionDic and are overwritten on each save.
		/// </summary>
		[SerializeField]
		private List<int> key;
		[SerializeField]
		private List<ulong> getTime;

		public ShogoPossessionData()
		{
			this.PossessionDic = new Dictionary<int, ulong>();
		}
		
		public void OnAfterDeserialize()
		{
			// Only pairs present in both lists are restored. With 3 keys and 2 times, just the
			// first two pairs are added and the third key is dropped.
			int count = Mathf.Min(this.key.Count, this.getTime.Count);
			// A fresh dictionary replaces the one the constructor made, so entries never
			// accumulate across repeated loads.
			this.PossessionDic = new Dictionary<int, ulong>();
			for(int i = 0; i < count; i++)
			{
				// Dictionary.Add throws ArgumentException if the same key appears twice in the
				// serialized list.
				this.PossessionDic.Add(this.key[i], this.getTime[i]);
			}
		}

		public void OnBeforeSerialize()
		{
			// Both lists are rebuilt from scratch on every save so they never hold stale entries.
			// Filling both from one enumeration keeps key[i] and getTime[i] paired.
			this.key = new List<int>(this.PossessionDic.Count);
			this.getTime = new List<ulong>();
			foreach (KeyValuePair<int, ulong> val  in this.PossessionDic)
			{
				this.key.Add(val.Key);
				this.getTime.Add(val.Value);
			}
		}
	}


	/// <summary>
	///エモートの所持情報
	/// </summary>
	[Serializable]
	public class EmotePossessionData : PossessionDataBase, ISerializationCallbackReceiver
	{
		/// <summary>
		/// Same parallel-list scheme as ShogoPossessionData, mapping emote id to acquisition time.
		/// </summary>
		[NonSerialized]
		public Dictionary<int, ulong> PossessionDic;
		[SerializeField]
		private List<int> key;
		[SerializeField]
		private List<ulong> getTime;
		
		public EmotePossessionData()
		{
			this.PossessionDic = new Dictionary<int, ulong>();
		}
		
		public void OnAfterDeserialize()
		{
			// Truncates to the shorter list, and a repeated key throws, exactly as in
			// ShogoPossessionData.
			int count = Mathf.Min(this.key.Count, this.getTime.Count);
			this.PossessionDic = new Dictionary<int, ulong>();
			for(int i = 0; i < count; i++)
			{
				this.PossessionDic.Add(this.key[i], this.getTime[i]);
			}
		}

		public void OnBeforeSerialize()
		{
			this.key = new List<int>(this.PossessionDic.Count);
			// Both lists are pre-sized to the dictionary count, since exactly that many pairs are
			// added below.
			this.getTime = new List<ulong>(this.PossessionDic.Count);
			foreach (KeyValuePair<int, ulong> val  in this.PossessionDic)
			{
				this.key.Add(val.Key);
				this.getTime.Add(val.Value);
			}
		}
	}

	/// <summary>
	/// BGMの所持情報
	/// </summary>
	[Serializable]
	public class BGMPossessionData : PossessionDataBase, ISerializationCallbackReceiver
	{
		/// <summary>
		/// Same parallel-list scheme again, mapping BGM id to acquisition time.
		/// </summary>
		[NonSerialized]
		public Dictionary<int, ulong> PossessionDic;
		[SerializeField]
		private List<int> key;
		[SerializeField]
		private List<ulong> getTime;
		
		public BGMPossessionData()
		{
			this.PossessionDic = new Dictionary<int, ulong>();
		}
		
		public void OnAfterDeserialize()
		{
			// A length mismatch drops the unmatched tail rather than failing.
			int count = Mathf.Min(this.key.Count, this.getTime.Count);
			this.PossessionDic = new Dictionary<int, ulong>();
			for(int i = 0; i < count; i++)
			{
				this.PossessionDic.Add(this.key[i], this.getTime[i]);
			}
		}

		public void OnBeforeSerialize()
		{
			this.key = new List<int>(this.PossessionDic.Count);
			this.getTime = new List<ulong>(this.PossessionDic.Count);
			foreach (KeyValuePair<int, ulong> val  in this.PossessionDic)
			{
				this.key.Add(val.Key);
				this.getTime.Add(val.Value);
			}
		}
	}


	/// <summary>
	/// ショップ商品データ
	/// </summary>
	[Serializable]
	public class ShopPossessionData : PossessionDataBase, ISerializationCallbackReceiver
	{
		/// <summary>
		/// A purchase record whose id and time can only be set through the constructor.
		/// </summary>
		public struct ShopReceipt
		{
			public string id { get; private set; }
			public ulong time { get; private set; }

			public ShopReceipt(string id, ulong time)
			{
				this.id = id;
				this.time = time;
			}
		}
		/// <summary>
		/// A list rather than a dictionary, so the same item id can be recorded more than once and
		/// entry order survives save and load.
		/// </summary>
		[NonSerialized]
		public List<ShopReceipt> PossessionShopList;
		[SerializeField]
		private List<string> itemId;
		[SerializeField]
		private List<ulong> getTime;
		
		public ShopPossessionData()
		{
			this.PossessionShopList = new List<ShopReceipt>();
		}
		
		public void OnAfterDeserialize()
		{
			// Truncates to the shorter of itemId and getTime, like the dictionary-backed records.
			int count = Mathf.Min(this.itemId.Count, this.getTime.Count);
			this.PossessionShopList = new List<ShopReceipt>();
			for(int i = 0; i < count; i++)
			{
				this.PossessionShopList.Add(new ShopReceipt(this.itemId[i], this.getTime[i]));
			}
		}

		public void OnBeforeSerialize()
		{
			this.itemId = new List<string>(this.PossessionShopList.Count);
			this.getTime = new List<ulong>(this.PossessionShopList.Count);
			// Each receipt is split across the two lists at the same position, keeping itemId[i]
			// and getTime[i] together.
			foreach (ShopReceipt val  in this.PossessionShopList)
			{
				this.itemId.Add(val.id);
				this.getTime.Add(val.time);
			}
		}
	}

	/// <summary>
	/// トロフィー所持情報
	/// </summary>
	[Serializable]
	public class TrophyPossessionData : PossessionDataBase {
		/// <summary>
		/// Serialized directly as a string list, so no callback is needed. Convert leaves this list
		/// empty when migrating old saves.
		/// </summary>
		[SerializeField]
		public List<string> trophyList;

		public TrophyPossessionData() {
			// リストの初期化
			this.trophyList = new List<string>();
		}
	}

	/// <summary>
	/// new獲得アイテム情報
	/// </summary>
	[Serializable]
	public class NewListPossessionData : PossessionDataBase {
		/// <summary>
		/// Ids of newly acquired items. Convert fills it with the ids of accessories whose old
		/// state was New.
		/// </summary>
		[SerializeField]
		public List<string> list;

		public NewListPossessionData() {
			// リストの初期化
			this.list = new List<string>();
		}
	}

	/// <summary>
	/// 実体のないデータ
	/// スロットが無い時の戻り値として使用する
	/// </summary>
	[Serializable]
	public class NoPossessionData : PossessionDataBase {
	}

    /// <summary>
    /// カスタマイズアイテムの所持情報
    /// </summary>
    [Serializable]
    public class PossessionData : PossessionDataBase, ISerializationCallbackReceiver
    {
        /// <summary>
        /// データバージョン
        /// 更新したら更新日時を設定する。 e.g. 220622
        /// </summary>
        public const int Version = 230605;

        /// <summary>
        /// Both dictionaries start empty. GearPossetionDic also has a field initializer, and this
        /// assignment replaces that instance before anything uses it.
        /// </summary>
        public PossessionData()
        {
            this.GearPossetionDic = new Dictionary<string, int>();
            this.ItemPossetionDic = new Dictionary<string, int>();
        }

        /// <summary>
        /// GearPossetionDic is readonly, so it is filled in place. ItemPossetionDic, unlike it, is
        /// recreated with capacity count.
        /// </summary>
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            int count;
            
            // Pairs beyond the shorter of gearKey and gearValue are dropped, and a repeated gear
            // key makes Add throw.
            count = Mathf.Min(this.gearKey.Count, this.gearValue.Count);
            for (int i = 0; i < count; i++)
            {
                this.GearPossetionDic.Add(this.gearKey[i], this.gearValue[i]);
            }

            count = Mathf.Min(this.itemKey.Count, this.itemValue.Count);
            this.ItemPossetionDic = new Dictionary<string, int>(count);
            for (int i = 0; i < count; i++)
            {
                this.ItemPossetionDic.Add(this.itemKey[i], this.itemValue[i]);
            }
        }

        /// <summary>
        /// Both pairs of lists are rebuilt on every save so their lengths always equal the
        /// dictionary counts.
        /// </summary>
        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            this.gearKey = new List<string>();
            this.gearValue = new List<int>();
            foreach (KeyValuePair<string, int> pair in this.GearPossetionDic)
            {
                this.gearKey.Add(pair.Key);
                this.gearValue.Add(pair.Value);
            }

            this.itemKey = new List<string>();
            this.itemValue = new List<int>();
            foreach (KeyValuePair<string, int> pair in this.ItemPossetionDic)
            {
                this.itemKey.Add(pair.Key);
                this.itemValue.Add(pair.Value);
            }
        }

        /// <summary>
        /// Key
        /// </summary>
        [SerializeField]
        private List<string> gearKey;

        /// <summary>
        /// Value
        /// </summary>
        [SerializeField]
        private List<int> gearValue;

        /// <summary>
        /// Key
        /// </summary>
        [SerializeField]
        private List<string> itemKey;

        /// <summary>
        /// Value
        /// </summary>
        [SerializeField]
        private List<int> itemValue;

        /// <summary>
        /// ギアの所持状態
        /// </summary>
        [NonSerialized]
        public readonly Dictionary<string, int> GearPossetionDic = new Dictionary<string, int>();

        /// <summary>
        ///アイテムの所持状態
        /// </summary>
        [NonSerialized]
        public Dictionary<string, int> ItemPossetionDic;
    }

    /// <summary>
    /// カスタマイズアイテムの所持情報変換
    /// </summary>
    public static class PossessionDataUpdater
    {
        /// <summary>
        /// Returns every record decoded from one save entry. For versions up to 220825, a single
        /// JSON holds all slots and slotid is ignored, so the twelve records built by Convert come
        /// back. Newer versions yield the one record for the named slot. A version above 230605,
        /// the same value as PossessionData.Version, throws.
        /// </summary>
        public static PossessionDataBase[] Update(int version, string slotid, string json)
        {

			// 返却値はlist
			List<PossessionDataBase> returnValue = new List<PossessionDataBase>();

			// セーブデータバージョンが更新されている際はここで変換処理を入れて保存
			if (version <= 211101)
			{
				// The first Convert call resolves to the PossessionData211101 overload and the
				// second to the PossessionData220825 overload, so both migrations run in sequence.
				PossessionData211101 beforePData = JsonUtility.FromJson<PossessionData211101>(json);
				
				// idによる対応に変更する前の情報であるため、index情報を元に、装着しているマスターからアイテム情報に変換
				
				// 変換を行う
				// 装着しているマスター情報からセーブ前のIndexを元にbodyIdを変換
				// マスター情報が変わっていて、そもそもindex情報が無いならdefaultに変換
                PossessionData220825 newPData = Convert(beforePData);

				// 全ての書き換えが終わったら最後に保存
				returnValue.AddRange(Convert(newPData));
			}
			else if (version <= 220825)
			{
				PossessionData220825 beforePData = JsonUtility.FromJson<PossessionData220825>(json);
				
				// 変換を行う
				returnValue.AddRange(Convert(beforePData));
			}
			else if (version <= 230605)
			{
				// データ作成
				// スロットごとにJSONが分かれてやってくる
				if(slotid == "Basic")
				{
					// Current saves arrive as one JSON per slot and are parsed straight into the
					// matching type without migration.
					returnValue.Add(JsonUtility.FromJson<PossessionData>(json));
				}
				else if(slotid == "Accessary")
				{
					returnValue.Add(JsonUtility.FromJson<AccessaryPossessionData>(json));
				}
				else if(slotid == "Ability")
				{
					returnValue.Add(JsonUtility.FromJson<AbilityPossessionData>(json));
				}
				else if(slotid == "Skill")
				{
					returnValue.Add(JsonUtility.FromJson<SkillPossessionData>(json));
				}
				else if(slotid == "Chat")
				{
					returnValue.Add(JsonUtility.FromJson<ChatPossessionData>(json));
				}
				else if(slotid == "Emote")
				{
					returnValue.Add(JsonUtility.FromJson<EmotePossessionData>(json));
				}
				else if(slotid == "Shogo")
				{
					// Only versions 220826 to 220912 reach this test, because lower ones took the
					// earlier branches. For example, version 220900 is merged by
					// StartDashShogoIntegration, while 230101 is parsed as is.
					if(version <= 220912 )
					{
						ShogoPossessionData data = JsonUtility.FromJson<ShogoPossessionData>(json);
						returnValue.Add(StartDashShogoIntegration(data));
					}
					else
					{
						returnValue.Add(JsonUtility.FromJson<ShogoPossessionData>(json));
					}
				}
				else if(slotid == "BGM")
				{
					returnValue.Add(JsonUtility.FromJson<BGMPossessionData>(json));
				}
				else if(slotid == "Shop")
				{
					// The parsed shop record goes through OnAfterDeserialize, which rebuilds
					// PossessionShopList from its lists.
					returnValue.Add(JsonUtility.FromJson<ShopPossessionData>(json));
				}
				else if(slotid == "NewList")
				{
					returnValue.Add(JsonUtility.FromJson<NewListPossessionData>(json));
				}
				else if(slotid == "Trophy")
				{
					returnValue.Add(JsonUtility.FromJson<TrophyPossessionData>(json));
				}
				else if(slotid == "noSlot")
				{
					// "noSlot" is an accepted slot id. It logs a warning and returns an empty
					// NoPossessionData instead of nothing.
					Debug.LogWarning("invalid slotid " + slotid);
					returnValue.Add(new NoPossessionData());
				}
				else
				{
					// Any other slot id adds no record, so the caller receives an empty array.
					Debug.LogError("invalid slotid " + slotid);
				}
			}
			else
			{
				// Versions above every known range are refused with an exception instead of being
				// parsed.
				throw new UserDataNotSupportException($"PossessionDataUpdater not support version {version}");
			}

			return returnValue.ToArray();
        }

        /// <summary>
        /// Splits one 220825 save into twelve per-slot records in a fixed order: PossessionData,
        /// accessory, skill, ability, chat, shogo, emote, BGM, shop, NewList, NoPossessionData,
        /// trophy. The BGM, shop and trophy records are returned empty because nothing below writes
        /// to them.
        /// </summary>
        public static PossessionDataBase[] Convert(PossessionData220825 pdata)
        {
            // 変換結果返却用
            List<PossessionDataBase> resultData = new List<PossessionDataBase>();

			// 各データ準備

			PossessionData ipdata = new PossessionData();
			resultData.Add(ipdata);
			AccessaryPossessionData aosdata = new AccessaryPossessionData();
			resultData.Add(aosdata);
			SkillPossessionData sdnddata = new SkillPossessionData();
			resultData.Add(sdnddata);
			AbilityPossessionData abldata = new AbilityPossessionData();
			resultData.Add(abldata);
			ChatPossessionData apddata = new ChatPossessionData();
			resultData.Add(apddata);
			ShogoPossessionData tcdata = new ShogoPossessionData();
			resultData.Add(tcdata);
			EmotePossessionData tedata = new EmotePossessionData();
			resultData.Add(tedata);
			BGMPossessionData bgmdata = new BGMPossessionData();
			resultData.Add(bgmdata);
			ShopPossessionData shopdata = new ShopPossessionData();
			resultData.Add(shopdata);

			NewListPossessionData newlistdata = new NewListPossessionData();
			resultData.Add(newlistdata);

			resultData.Add(new NoPossessionData());

			// Trophy
			TrophyPossessionData trophydata = new TrophyPossessionData();
			resultData.Add(trophydata);

			// インスタンス取るためにSingletonをNew
			MasterDataManager mdm = MasterDataManager.GetInstance();
			// 確認取る流れにするためInstance一度取らせる
			var charaDataBasic = mdm.CharaBody;
			var charaDataAcc = mdm.CharaHeadAcc;
			var charaDataFoots = mdm.CharaFoot;

            // Every migrated item gets this one fixed timestamp instead of the moment the
            // migration runs, so converting the same save twice gives the same times.
            ulong nowTime = DateTimeUtil.GetTimestamp(new DateTimeOffset(2022, 8, 22, 9, 0, 0, 0, TimeSpan.Zero));
            // Default items are stamped one unit earlier, so their time is strictly below that of
            // any other migrated item.
            ulong epochTime = nowTime -1;

            //装備系
            //headandBody
            aosdata.key = new List<string>();
			// Pre-filled with one null/0 entry per accessory so the loop below can write by stored
			// index. This needs the indices to be exactly 0 to Count-1, as
			// Convert(PossessionData211101) assigns them. Any index outside that range throws.
			aosdata.getTime = new List<ulong>();
			for (int i = 0; i < pdata.AccessaryPossesionDic.Count; i++)
			{
				aosdata.key.Add(null);
				aosdata.getTime.Add(0);
			}
			foreach (var item in pdata.AccessaryPossesionDic) {
                // isDefaultItem picks the timestamp: a default item gets epochTime and anything
                // else gets nowTime.
                ulong getTime = isDefaultItem(item.Value.id)?epochTime:nowTime;

                aosdata.PossesionDic.Add(item.Key, new AccessaryPossessionStatus()
                {
                    index = item.Value.index,
                    id = item.Value.id,
                    getTime = getTime,
                });
                // Writing by index, not by enumeration order, keeps the parallel lists in the same
                // order as the index stored in each status.
                aosdata.key[item.Value.index] = item.Value.id;
                aosdata.getTime[item.Value.index] = getTime;

                // Accessories still marked New are also listed by id in the NewList record.
                if (item.Value.state == PossessionData220825.AccessartState.New)
				{
					newlistdata.list.Add(item.Key);
				}
			}

			// ギアの所持状態
			foreach (var item in pdata.GearPossetionDic)
			{
				// Gear and item counts are copied unchanged, key by key.
				ipdata.GearPossetionDic.Add(item.Key, item.Value);
			}
			// アイテムの所持状態
			foreach (var item in pdata.ItemPossetionDic)
			{
				ipdata.ItemPossetionDic.Add(item.Key, item.Value);
			}
			//蔦状態文
			foreach (var item in pdata.SkillLevelDic)
			{
				// Skill levels and ability statuses carry over with their keys and values as they
				// were.
				sdnddata.LevelDic.Add(item.Key, item.Value);
			}
			//アビリティチップ情報
			foreach (var item in pdata.AbilityDic)
			{
				abldata.StatusDic.Add(item.Key, item.Value);
			}

			//チャット情報
			foreach(var item in pdata.ChatPossessionDic)
			{
				// Chat, shogo and emote entries are enumerated as bare ids, and every one receives
				// nowTime as its acquisition time.
				apddata.PossessionDic.Add(item, nowTime);
			}

			//ショーゴ情報
			foreach(var item in pdata.ShogoPossessionDic)
			{
				tcdata.PossessionDic.Add(item, nowTime);
			}

			//エモート情報
			foreach (var item in pdata.EmotePossessionDic) {
                tedata.PossessionDic.Add(item, nowTime);
            }

            return resultData.ToArray();
        }

        /// <summary>
        /// Keeps only accessories flagged as owned and orders them with default items first, then
        /// by old index. It then renumbers them 0, 1, 2 in that order, so the dictionary and both
        /// lists follow one dense index. Example: A (default, index 3), B (not default, index 0)
        /// and C (default, index 1) become C=0, A=1, B=2.
        /// </summary>
        public static PossessionData220825 Convert(PossessionData211101 pdata)
        {
            PossessionData220825 newPData = new PossessionData220825();

            List<PossessionData220825.AccessaryPossessionStatus> dataPerIndex = new List<PossessionData220825.AccessaryPossessionStatus>();
            foreach (var item in pdata.AccessaryPossesionDic)
            {
                if (item.Value.have == true)
                {
                    PossessionData220825.AccessaryPossessionStatus aps = new PossessionData220825.AccessaryPossessionStatus();
                    aps.id = item.Key;
                    aps.index = item.Value.index;
                    // Every kept entry gets state Have, so an accessory migrated from this format
                    // is never added to the NewList record.
                    aps.state = PossessionData220825.AccessartState.Have;
                    dataPerIndex.Add(aps);
                }
            }
            dataPerIndex.Sort(
                (_item1, _item2) =>
                {
                    bool isDefaultItem1 = isDefaultItem(_item1.id);
                    bool isDefaultItem2 = isDefaultItem(_item2.id);
                    if (isDefaultItem1 && isDefaultItem2)
                    {
                        // index順で並び変え
                        return _item1.index - _item2.index;
                    }
                    else if (isDefaultItem1)
                    {
                        return -1;
                    }
                    else if (isDefaultItem2)
                    {
                        return 1;
                    }

                    // index順で並び変え
                    return _item1.index - _item2.index;
                }
            );
            int count = dataPerIndex.Count;
            newPData.accessaryKey = new List<string>(count);
            newPData.accessaryValue = new List<int>(count);
            for (int i = 0; i < count; i++)
            {
                PossessionData220825.AccessaryPossessionStatus accessaryPossessionStatus = dataPerIndex[i];
                // The old index is discarded here, and the position after sorting becomes the new
                // index.
                accessaryPossessionStatus.index = i;
                newPData.AccessaryPossesionDic.Add(accessaryPossessionStatus.id, accessaryPossessionStatus);
                newPData.accessaryKey.Add(accessaryPossessionStatus.id);
                newPData.accessaryValue.Add((int)accessaryPossessionStatus.state);
            }

            return newPData;
        }

		// 220912 差し替え用の処理
		public static ShogoPossessionData StartDashShogoIntegration(ShogoPossessionData shogo)
		{
			// Collapses the eleven listed shogo ids into the first of them, 281. Every listed id
			// that is found is removed, and if any was found, 281 is added back with the earliest
			// acquisition time among them.
			var oldList = new List<int>();
			oldList.Add(281);
			oldList.Add(305);
			oldList.Add(329);
			oldList.Add(353);
			oldList.Add(377);
			oldList.Add(401);
			oldList.Add(425);
			oldList.Add(449);
			oldList.Add(473);
			oldList.Add(497);
			oldList.Add(521);
			// ulong.MaxValue marks that no listed id was present. Example: 305 at time 500 and 449
			// at time 300 are removed, and 281 is added with 300. If none is present, the record
			// is returned unchanged.
			ulong time = ulong.MaxValue;
			foreach(var item in oldList)
			{
				if(shogo.PossessionDic.ContainsKey(item))
				{
					//期間限定が終了したアイテムを、無期限アイテムが手に入ったら消す用
					time = time > shogo.PossessionDic[item] ? shogo.PossessionDic[item]:time;

					shogo.PossessionDic.Remove(item);
				}
			}
			//旧情報を含めていたらここに入る
			if(time != ulong.MaxValue)
			{
				shogo.PossessionDic.Add(281, time);
			}
			// The same instance is changed in place and returned.
			return shogo;
		}

		/// <summary>
		/// Reports whether the master row for an item id has isDefault set, reading the category
		/// from the id itself. A category outside the five customize kinds logs a warning and
		/// returns false. An id whose row is missing from master data also returns false.
		/// </summary>
		static bool isDefaultItem(string itemId)
        {
            MasterDataManager mdm = MasterDataManager.GetInstance();
            bool isDefaultItem = false;
            ItemCategory category =  BaseID.GetCategory(itemId);

            // Each category has its own master table, so the lookup must match the category that
            // BaseID derived from the id.
            switch (category)
            {
                case ItemCategory.CustomizeBody:
                    CharaBodyParam bodypara = mdm.CharaBody.FindById(itemId);
                    if(bodypara != null)
                    {
						isDefaultItem = bodypara.isDefault;
					}
                    break;
                case ItemCategory.CustomizeHeadAcc:
                    CharaHeadAccParam headaccpara = mdm.CharaHeadAcc.FindById(itemId);
                    if (headaccpara != null)
                    {
                        isDefaultItem = headaccpara.isDefault;
                    }
                    break;
                case ItemCategory.CustomizeShoes:
                    CharaFootParam shoespara = mdm.CharaFoot.FindById(itemId);
                    if (shoespara != null)
                    {
                        isDefaultItem = shoespara.isDefault;
                    }
                    break;
                case ItemCategory.CustomizeWeapon:
                    CharaWeaponParam weaponpara = mdm.CharaWeapon.FindById(itemId);
                    if (weaponpara != null)
                    {
                        isDefaultItem = weaponpara.isDefault;
                    }
                    break;
                case ItemCategory.CustomizeOther:
                    CharaOthersParam otherpara = mdm.CharaOthers.FindById(itemId);
                    if (otherpara != null)
                    {
                        isDefaultItem = otherpara.isDefault;
                    }
                    break;

                // Unsupported categories count as non-default, so in Convert they get nowTime and
                // sort after default items.
                default:
                    Debug.LogWarning("サポートされていないカテゴリ" + itemId);
                    break;
            }
            return isDefaultItem;
        }
    }
}
