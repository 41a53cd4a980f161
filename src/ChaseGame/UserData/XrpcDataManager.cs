/*
 * Keeps one scene-resident holder of the player's server-side save data and runs the coroutines
 * that check in, load, save, draw gacha and fetch the current rank. Instance lazily builds a
 * dedicated scene with the prefab and fresh data blocks, and DestroyAsync unloads that scene,
 * which triggers OnDestroy and a fire-and-forget check-out. CoCheckIn captures the player id in
 * m_refId, which check-out, gacha drawing and rank queries reuse. Loading fills each data block
 * from the JSON entries the server returns, and CoSaveAll gathers the blocks into a single
 * request. Granted receipt ids build up in m_receivedReceipts until a successful save sends and
 * clears them; each phase reports start and end through OnChangeConnectionState.
 */
using UnityEngine;
using CYNEBEX;
using TestModeSkeleton;
using System;

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static JALTEDOR.OblazaXrpcModuleTypes;
using JALTEDOR;
using static JALTEDOR.OblazaXrpcModule;

using UnityEngine.SceneManagement;

namespace ChaseGame.UserData
{
	/// <summary>
	/// サーバーデータ群との連携を管理するクラス
	/// 1つの Prefab を生成して管理します
	/// </summary>

	public class XrpcDataManager : MonoBehaviour
	{
        /// <summary>
        /// Name of the scene that CreateInstance makes to hold the manager's GameObject.
        /// </summary>
        const string layerName = "PlaySessionLayer";

        /// <summary>
        /// Set by CreateInstance and cleared in OnDestroy only when the destroyed object is this
        /// same instance.
        /// </summary>
        static XrpcDataManager m_instance;
        /// <summary>
        /// Scene handle from the last CreateInstance; the Instance getter reads its validity to
        /// decide whether a new instance may be built.
        /// </summary>
        static Scene m_LayerScene;

		CharaCustomizeData m_charaCustomizeData;
		UserCustomizeData  m_userCustomizeData;
		UserPlayData       m_userPlayData;
		UserPossessionData m_userPossessionData;
		UserRankingData    m_userRankingData;
		UserLeagueData     m_userLeagueData;
		UserTALBETORData        m_userTALBETORData;
		UserStatsData      m_userStatsData;
		UserEventData      m_userEventData;
		UserMissionData    m_userMissionData;

        //-1.00 データを保持しているか, 最新のものかを判別
        bool m_olderVersion = false;

		/// <summary>
		/// Results of the last CoDrawGacha; always accessed through GachaDataList, which stores a
		/// copy and never returns null.
		/// </summary>
		List<UserReceiptData> m_gachaDataList;
        /// <summary>
        /// Receipt ids (ghid) already applied on this client. CoSaveAll sends them as
        /// received_receipts and clears them only after a successful save; duplicates are kept as
        /// added.
        /// </summary>
        readonly IList<long> m_receivedReceipts = new List<long>();

        /// <summary>
        /// Receipts the server reported as not yet received, replaced on each successful user-data
        /// load.
        /// </summary>
        List<UserReceiptData> m_requestedReceipts;

        /// <summary>
        /// Captured from the play session at the start of CoCheckIn, so CoCheckOut, OnDestroy,
        /// CoDrawGacha and CoUpdateNowRank use the id in effect at check-in.
        /// </summary>
        protected string m_refId;     // 自身が持つ player_id


		// プロパティ
		public static XrpcDataManager Instance {
            get {
                // A new instance is built only when none exists and the layer scene is not valid,
                // so while that scene is still valid but the component is gone this getter returns
                // null.
                if(m_instance == null && m_LayerScene.IsValid() == false)
                {
                    CreateInstance();
                }

                return m_instance;
            }
        }

        /// <summary>
        /// インスタンスを生成します
        /// </summary>
        public static void CreateInstance()
        {
            // Each call makes a new scene, so callers should go through Instance, which only calls
            // this when no valid layer scene exists.
            m_LayerScene = SceneManager.CreateScene(layerName);

            // Instantiates a copy of the loaded prefab; the manager component is taken from that
            // copy, not from the asset.
            GameObject pref = GameObject.Instantiate(ContentsAssetLoader.LoadSystemAssetSync<GameObject>("XrpcDataManager.prefab"));

            // Moving the object into the dedicated scene ties its lifetime to that scene, so
            // unloading it in DestroyAsync destroys the manager.
            SceneManager.MoveGameObjectToScene(pref, m_LayerScene);
            m_instance = pref.GetComponent<XrpcDataManager>();

            // Every data block starts empty here; they are filled later by coLoadUserData, or by
            // SetNewData for a player with no saved data.
            m_instance.m_charaCustomizeData = new CharaCustomizeData();
            m_instance.m_userCustomizeData = new UserCustomizeData();
            m_instance.m_userPlayData = new UserPlayData();
            m_instance.m_userPossessionData = new UserPossessionData();
            m_instance.m_userRankingData = new UserRankingData();
            m_instance.m_userLeagueData = new UserLeagueData();
            m_instance.m_userTALBETORData = new UserTALBETORData();
            m_instance.m_userStatsData = new UserStatsData();
            m_instance.m_userEventData = new UserEventData();
            m_instance.m_userMissionData = new UserMissionData();
        }

        /// <summary>
        /// インスタンスを破棄します
        /// </summary>
        public static IEnumerator DestroyAsync()
        {
            // With no instance there is nothing to unload and the coroutine ends at once.
            if (m_instance)
            {
                // Unloading the scene destroys the manager's GameObject, which runs OnDestroy and
                // its check-out.
                yield return SceneLoader.UnloadSceneAsync(m_LayerScene);
            }
        }

        void OnDestroy()
        {
            // Checking identity ensures a stray second copy being destroyed does not clear the
            // reference to the live instance.
            if (m_instance == this)
            {
                m_instance = null;
            }

            // A check-out is sent only if the last check-in succeeded and no check-out has
            // completed since.
            if (IsAlreadyLogIn)
            {
                OnChangeConnectionState?.Invoke(ConnectionType.CHECK_OUT, true);

                // The helper's callback is passed but nothing waits for it, so the check-out
                // result is not observed and only the start notification is raised.
                var helper = new XrpcResponseHelperSimple();
                XrpcMethodPlayerCheckOut.Request(m_refId, helper.Callback);
                // The flag is cleared right away rather than on the response, since the object is
                // going away.
                IsAlreadyLogIn = false;
            }
        }

        /// <summary>
        /// 接続の状態の変更に呼び出されます. isBegin は開始のときtrue・ 終了のときfalse のフラグです。
        /// </summary>
        public Action<ConnectionType, bool> OnChangeConnectionState
        {
            get;
            set;
        }
        

		public CharaCustomizeData CharaCustomize {
			get	{ return m_charaCustomizeData; }
		}

		public UserCustomizeData UserCustomize { 
			get	{ return m_userCustomizeData; }
		}

		public UserPlayData	UserPlay { 
			get	{ return m_userPlayData; }
		}

		public UserPossessionData PossessionData { 
			get { return m_userPossessionData; }
		}

		public UserRankingData RankingData { 
			get { return m_userRankingData; }
		}

		public UserLeagueData LeagueData { 
			get { return m_userLeagueData; }
		}

		public UserTALBETORData TALBETORData { 
			get { return m_userTALBETORData; }
		}

		public UserStatsData StatsData { 
			get { return m_userStatsData; }
		}

		public UserEventData EventData { 
			get { return m_userEventData; }
		}

		public UserMissionData MissionData { 
			get { return m_userMissionData; }
		}

        /// <summary>
        /// バージョンの違うデータのロードがあるかどうか
        /// </summary>
        public bool IsOlderVersion {
            get { return m_olderVersion; }
        }

        /// <summary>
        /// 最後のエラーの原因を取得します
        /// </summary>
        public XrpcMethodErrorType ErrorType {
			get;
			protected set;
		}

        /// <summary>
        /// ログイン中かどうかを取得します
        /// </summary>
        public bool IsAlreadyLogIn {
			get;
			protected set;
		}

		/// <summary>
		/// 最後のガチャのエラーの原因を取得します
		/// </summary>
        public XrpcMethodErrorType GachaErrorType
        {
            get;
            protected set;
        }

        /// <summary>
        /// ガチャの抽選結果
        /// </summary>
        public IEnumerable<UserReceiptData> GachaDataList
		{
            // ToList stores a separate list, so later changes to the caller's collection do not
            // affect the stored results; null clears them.
            private set { m_gachaDataList = value?.ToList(); }
            // Returns an empty sequence rather than null when no draw has stored data.
            get { return m_gachaDataList ?? Enumerable.Empty<UserReceiptData>(); }
		}

        /// <summary>
        /// サーバから返ってきた未取得の報酬情報（ゲーム実行中に受け取るたびに消す）
        /// </summary>
        public IEnumerable<UserReceiptData> RequestedReceipts
        {
            // Never null: before any load, or when the server sent no receipt list, this yields
            // nothing.
            get { return m_requestedReceipts ?? Enumerable.Empty<UserReceiptData>(); }
            protected set { m_requestedReceipts = value?.ToList(); }
        }

        /// <summary>
        /// 未取得のログインボーナス報酬情報
        /// </summary>
        public IEnumerable<UserReceiptData> LoginBonusReceipts => RequestedReceipts.Where(e => {
            // Entries that are null or have an empty type are excluded before the prefix test, so
            // StartsWith never sees a null string.
            if (string.IsNullOrEmpty(e?.gachatype))
            {
                return false;
            }
            return e.gachatype.StartsWith("LOGINBONUS");
        });

        /// <summary>
        /// 未取得のプレゼント報酬情報
        /// </summary>
        public IEnumerable<UserReceiptData> PresentReceipts => RequestedReceipts.Where(e => e?.gachatype == "PRESENT");

        /// <summary>
        /// 未取得のガチャ報酬情報（先行配信・エンディングフィーバー含む）
        /// </summary>
        public IEnumerable<UserReceiptData> GachaReceipts => RequestedReceipts.Where(e =>
        {
            // A null entry yields a null switch value and falls to default, so it is excluded.
            switch (e?.gachatype)
            {
                case "1":
                case "2":
                    return true;
                default:
                    return false;
            }
        });

        /// <summary>
        /// 未取得のおまけ報酬情報
        /// </summary>
        public IEnumerable<UserReceiptData> OmakeReceipts => RequestedReceipts.Where(e => e?.gachatype?.StartsWith("OMAKE") == true);

        /// <summary>
        /// Read-only view of the pending ids; they are changed only through the Add and Clear
        /// methods below.
        /// </summary>
        public IEnumerable<long> ReceivedReceipts => m_receivedReceipts;

        public void AddReceivedReceipt(long ghid)
        {
            // No duplicate check; the same ghid added twice is sent twice in the next save.
            m_receivedReceipts.Add(ghid);
        }

        public void AddReceivedReceipts(IEnumerable<long> ghids)
        {
            // A null sequence is ignored; an empty one adds nothing.
            if (ghids == null)
            {
                return;
            }
            foreach (var ghid in ghids)
            {
                AddReceivedReceipt(ghid);
            }
        }

        public void ClearReceivedReceipts()
        {
            m_receivedReceipts.Clear();
        }

        /// <summary>
        /// 保持チェック
        /// </summary>
        /// <param name="itemIdentifier"></param>
        /// <returns></returns>
        public bool Check( string itemIdentifier )
		{
			// Strings that are not item identifiers are reported as not held, before any category
			// lookup.
			if ( !BaseID.IsItemIdentifier( itemIdentifier ) )
			{
				return false;
			}

			// Most categories ask the possession data whether the item is owned; Skill and Ability
			// instead report whether the level is at its maximum.
			switch ( BaseID.GetCategory(itemIdentifier) )
			{
				case ItemCategory.CustomizeBody:
					return PossessionData.GetAccessaryPossession( itemIdentifier );    

				case ItemCategory.CustomizeHeadAcc:
					return PossessionData.GetAccessaryPossession( itemIdentifier );    
				
				case ItemCategory.CustomizeShoes:
					return PossessionData.GetAccessaryPossession( itemIdentifier );

				case ItemCategory.CustomizeOther:
					return PossessionData.GetAccessaryPossession( itemIdentifier );

				case ItemCategory.CustomizeWeapon:
					return PossessionData.GetAccessaryPossession( itemIdentifier );

				case ItemCategory.Fragment:
					return PossessionData.GetAccessaryPossession( itemIdentifier ); 

				// Skill and Ability are looked up by the numeric id taken from the identifier
				// rather than by the full string, as are Chat, Emote, Shogo and BGM.
				case ItemCategory.Skill:
					return PossessionData.IsSkillLevelMax( BaseID.GetItemIdNo( itemIdentifier) );

				case ItemCategory.Ability: 
					return PossessionData.IsAbilityLevelMax( BaseID.GetItemIdNo( itemIdentifier ) );
				
				case ItemCategory.Chat: //会話ボイス
					return PossessionData.GetChatPossession( BaseID.GetItemIdNo( itemIdentifier ) );

				case ItemCategory.Emote: //エモート
					return PossessionData.GetEmotePossession( BaseID.GetItemIdNo( itemIdentifier ) );

				case ItemCategory.Shogo: //称号

					return PossessionData.GetShogoPossession( BaseID.GetItemIdNo ( itemIdentifier ) );

				case ItemCategory.BGM:

					return PossessionData.GetBGMPossession( BaseID.GetItemIdNo( itemIdentifier ) );

				// Consumables always report false, so this check never treats them as already
				// held.
				case ItemCategory.Consumable:
                    return false;
				// LoseOmake has no body and falls through to return false with Gear, Invalid and
				// any unlisted category.
				case ItemCategory.LoseOmake: //おまけ

				case ItemCategory.Gear: // Gear
				case ItemCategory.Invalid:
				default:
					return false;
			}
		}

		/// <summary>
		/// 配布
		/// </summary>
		/// <param name="itemIdentifier"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		public bool Add( string itemIdentifier, int count )
		{
			// Unlike Check, this does not validate the identifier first; an identifier whose
			// category has no case below goes to the default branch.
			ItemCategory itemCategory = BaseID.GetCategory( itemIdentifier );

			// The count is used only by Fragment, Gear, Consumable, Ability and Skill; the one-off
			// unlock categories record possession with 0 and ignore it.
			switch ( itemCategory )
			{
				case ItemCategory.Fragment:
				{
					int fragmentID = BaseID.GetItemIdNo( itemIdentifier );
					// Fragments are counted on the character customize data, not on possession
					// data like the other categories.
					CharaCustomize.IncreaseCharaFragment( fragmentID, count );
					break;
				}

				case ItemCategory.Gear:
					PossessionData.AddGear( itemIdentifier, count );
					break;

				case ItemCategory.Consumable:
					PossessionData.IncreaseItemNum( itemIdentifier, count );
					break;

				case ItemCategory.Ability:
				{
					int itemIDNo = BaseID.GetItemIdNo( itemIdentifier );
					// Raises the ability level by count, then records the ability as mastered.
					PossessionData.IncreaseAbilityLevel( itemIDNo, count );
					PossessionData.SetAbilityMaster( itemIDNo );
					break;
				}

				// 会話ボイス
				case ItemCategory.Chat:
				{
					int chatID = BaseID.GetItemIdNo( itemIdentifier );
					// The second argument 0 is passed the same way for every unlock-style category
					// below.
					PossessionData.SetChatPossession( chatID, 0 );
					break;
				}

				//アクセサリ
				case ItemCategory.CustomizeBody:
				case ItemCategory.CustomizeHeadAcc:
				case ItemCategory.CustomizeShoes:
				case ItemCategory.CustomizeOther:
				case ItemCategory.CustomizeWeapon:
				{
					// The five accessory categories share this one call with the full identifier.
					PossessionData.SetAccessaryPossession( itemIdentifier, 0 );
                    break;
				}

				case ItemCategory.Skill:
					int skillID = BaseID.GetItemIdNo( itemIdentifier );
					PossessionData.IncreaseSkillLevel( skillID, count );
					break;

				case ItemCategory.Emote: 
				{
					int emoteID = BaseID.GetItemIdNo( itemIdentifier );
					PossessionData.SetEmotePossession( emoteID, 0 );
					break;
				}

				case ItemCategory.Shogo:
				{
					int shogoID = BaseID.GetItemIdNo( itemIdentifier );
					PossessionData.SetShogoPossession( shogoID, 0 );
					break;
				}

				case ItemCategory.BGM:
				{
					int bgmID = BaseID.GetItemIdNo ( itemIdentifier );
					PossessionData.SetBGMPossession( bgmID,0 );
					break;
				}

                case ItemCategory.TROPHY:
                {
					PossessionData.AddTrophy(itemIdentifier);
					break;
                }

				// LoseOmake is accepted and returns true without changing any data.
				case ItemCategory.LoseOmake:
					break;

				// Unsupported categories are logged and return false without changing any data.
				default:
				Debug.LogError( $"[XrpcDataManager] {itemCategory} is not supported." );
				return false;
			}

            // Every handled category, including those that change nothing, returns true.
            return true;
		}

        public IEnumerator CoCheckIn()
        {
            // Login state and error are reset first, so a failed check-in leaves IsAlreadyLogIn
            // false and ErrorType E_CHECK_IN.
            IsAlreadyLogIn = false;
            ErrorType = XrpcMethodErrorType.E_NON;

            m_refId = UJKPlaySession.Instance.refId;

            // The start and end notifications surround the request and wait, and the end is sent
            // before the result is examined.
            OnChangeConnectionState?.Invoke(ConnectionType.CHECK_IN, true);

            var response = new XrpcResponseHelper<PlayerCheckInResponse>();
            XrpcMethodPlayerCheckIn.Request( m_refId, response.Callback );
            yield return response.CoWaitForXrpcFinish();

            OnChangeConnectionState?.Invoke(ConnectionType.CHECK_IN, false);

            // On error the coroutine stops with the player still marked as logged out.
            if( response.isError == true )
            {
                ErrorType = XrpcMethodErrorType.E_CHECK_IN;
                yield break;
            }
            // Set before the already-logged-in test, so a player reported as already logged in is
            // still treated as checked in, and a later check-out is still sent.
            IsAlreadyLogIn = true;

            // Ends with ErrorType E_CHECK_IN_ALREADY while IsAlreadyLogIn stays true.
            if( response.result.is_login_already == true )
            {
                ErrorType = XrpcMethodErrorType.E_CHECK_IN_ALREADY;
                yield break;
            }
        }

        public IEnumerator CoCheckOut()
        {
            // Does nothing when not checked in, leaving ErrorType unchanged.
            if (IsAlreadyLogIn == true)
            {
                OnChangeConnectionState?.Invoke(ConnectionType.CHECK_OUT, true);

                var response = new XrpcResponseHelperSimple();
                XrpcMethodPlayerCheckOut.Request( m_refId, response.Callback );

                OnChangeConnectionState?.Invoke(ConnectionType.CHECK_OUT, false);
                yield return response.CoWaitForXrpcFinish();

                if( response.isError == true)
                {
                    ErrorType = XrpcMethodErrorType.E_CHECK_OUT;
                    yield break;
                }
                // Reached only on a successful response; on error the player stays marked as
                // checked in.
                IsAlreadyLogIn = false;
            }
        }

        public IEnumerator CoDrawGacha(string gachaID, GachaType.KAISU kaisu, bool received = false)
        {
            GachaErrorType = XrpcMethodErrorType.E_NON;

            // GOREN requests 5 draws; every other value requests 1.
            int drawCount = kaisu == GachaType.KAISU.GOREN ? 5 : 1;

            var response = new XrpcResponseHelper<UserReceiptResponse>();

            OnChangeConnectionState?.Invoke(ConnectionType.LOAD_GACHA, true);

            XrpcMethodDrawChaseGacha.Request(m_refId, gachaID, drawCount, received, response.Callback);

            yield return response.CoWaitForXrpcFinish();

            OnChangeConnectionState?.Invoke(ConnectionType.LOAD_GACHA, false);

            if (response.isError)
            {
                GachaErrorType = XrpcMethodErrorType.E_GACHA;
                yield break;
            }

            // On error GachaErrorType is E_GACHA and the previous GachaDataList is kept.
            GachaDataList = response.result.gacha_data;

            Debug.Log($"Gacha:{response.result.gacha_data[0].gachatype},{response.result.gacha_data[0].ghid},{response.result.gacha_data[0].baseid}");
        }

        public IEnumerator CoLoadOnlyGachaData(List<string> avoidList)
        {
            // Only ErrorType is reset here; a schedule failure from coLoadGachaData is reported
            // through GachaErrorType.
            ErrorType = XrpcMethodErrorType.E_NON;

            yield return coLoadGachaData(avoidList);
        }

        public IEnumerator CoLoadUserData()
        {
            yield return coLoadUserData();
        }

        /// <summary>
        /// 最新情報の取得方式が修正されたのでこのAPIはいまは機能を縮小して別名になりました
        /// </summary>
        /// <param name="openRankingId"></param>
        /// <returns></returns>
        public IEnumerator CoLoadUpdateNowRank(string openRankingId)
        {
            // NowRank is cleared first, so it stays 0 unless the rank request below runs and
            // succeeds.
            RankingData.NowRank = 0;
            // The rank is fetched only when openRankingId is non-empty and equals the ranking id
            // already held in RankingData.
            if (!string.IsNullOrEmpty(openRankingId)
                && openRankingId.CompareTo(RankingData.RankingId) == 0)
            {
                yield return CoUpdateNowRank(openRankingId);
            }
        }

        public IEnumerator CoLoadAll(string openRankingId, List<string> avoidList)
        {
            // The error is reset once here and is then set by whichever later step fails.
            ErrorType = XrpcMethodErrorType.E_NON;

            // Gacha schedule data is requested before the user data.
            yield return coLoadGachaData(avoidList);

            if (ErrorType == XrpcMethodErrorType.E_GACHA_SCHEDULE)
            {
                yield break;
            }

            // The LOAD_ALL notifications wrap only the user-data load, not the gacha or rank
            // requests.
            OnChangeConnectionState?.Invoke(ConnectionType.LOAD_ALL, true);

            yield return coLoadUserData();

            OnChangeConnectionState?.Invoke(ConnectionType.LOAD_ALL, false);

            // 2021/06/22 last_play_timestamp が更新される前の現在の状況でエラー判定して openRankingId の成績を表示しない場合があったので、この場所に移動
            RankingData.NowRank = 0;
            // The rank check runs after the user data has been loaded, so it compares
            // openRankingId with the ranking id just read from the server.
            if (!string.IsNullOrEmpty(openRankingId)
                && openRankingId.CompareTo(RankingData.RankingId) == 0)
            {
                yield return CoUpdateNowRank(openRankingId);
            }
        }

        IEnumerator coLoadGachaData(List<string> avoidList)
        {
            // ガチャを新情報に切り替えた直後、通信環境良好であれば平気で10秒とかかかるので、サーバは何の問題もないが
            // クライアント側で待ちきれなくてリトライかけてトップ画面帰るSEが続出している
            // なので、都度サーバをチェックする情報であるガチャデータだけは、もはや3回リトライオーバーでエラー扱いしないことにした
            // UserDataはcolle情報があるので今まで通りリトライで3回リトライオーバーでエラー扱い
            yield return XrpcSystemDataManager.Instance.CoGetGachaInfoRequest(avoidList);

            // The outcome is read from the system data manager's success flag after the request
            // finishes.
            if (!XrpcSystemDataManager.Instance.IsGachaScheduleDataSuccess)
            {
                // Failure is recorded in GachaErrorType, not ErrorType.
                GachaErrorType = XrpcMethodErrorType.E_GACHA_SCHEDULE;
                yield break;
            }
        }

        IEnumerator coLoadUserData()
        {
            // Every exit path below raises the matching end notification before returning.
            OnChangeConnectionState?.Invoke(ConnectionType.LOAD_USER_DATA, true);

            var response = new XrpcResponseHelper<UserDataResponse>();

            try
            {
                // Uses the play session's current id rather than m_refId, so loading does not
                // depend on a prior CoCheckIn.
                XrpcMethodGetUserData.Request( UJKPlaySession.Instance.refId, null, null, response.Callback );
            }
            catch(Exception e)
            {
                // If creating the request throws, the load ends with E_LOAD without waiting for a
                // response.
                Debug.LogError(e); // 通信途絶如何でPlaySessionがNULLに
                ErrorType = XrpcMethodErrorType.E_LOAD;
                OnChangeConnectionState?.Invoke(ConnectionType.LOAD_USER_DATA, false);
                yield break;
            }

            yield return response.CoWaitForXrpcFinish();

            OnChangeConnectionState?.Invoke(ConnectionType.LOAD_USER_DATA, false);

            try
            {
                // On error, status code 123 maps to E_NODATA and any other code to E_LOAD; no data
                // block is changed.
                if (response.isError)
                {
                    // 未登録APPLIなら
                    if ( response.status.status_code == 123 )
                    {
                        ErrorType = XrpcMethodErrorType.E_NODATA;
                    }
                    else
                    {
                        ErrorType = XrpcMethodErrorType.E_LOAD;
                    }
                    yield break;
                }

                // ロードタイプのデータを共通化
                List<BaseXrpcUserData> itemList = new List<BaseXrpcUserData>();
                itemList.Add( CharaCustomize );
                itemList.Add( UserCustomize );
                itemList.Add( UserPlay );
                itemList.Add( PossessionData );
                itemList.Add( RankingData );
                itemList.Add( LeagueData );
                itemList.Add( TALBETORData );
                itemList.Add( StatsData );
                itemList.Add( EventData );
                itemList.Add( MissionData );

                // Each JSON entry is loaded into the first block whose DataTypeName matches its
                // datatype. Entries with no matching block are skipped, and a datatype that
                // appears twice is loaded twice into the same block.
                foreach ( UserJsonData userJsonData in response.result.json_data )
                {
                    foreach ( BaseXrpcUserData data in itemList )
                    {
                        if ( userJsonData.datatype == data.DataTypeName )
                        {
                            data.LoadData( userJsonData );
                            break;
                        }
                    }
                }

                // TALBETOR entry data is applied only when the system event data for TALBETOR
                // exists.
                var systemData = SystemDataManager.Instance.GetEventData<SystemEventDataTALBETOR>("TALBETOR");
                if(systemData != null)
                {
                    List<UserTALBETOREntryData> entrys = response.result.entry_TALBETOR_data;
                    // Only the entry for the TALBETOR id currently configured in system data is used,
                    // and other entries are ignored.
                    var record = entrys.FirstOrDefault(x=>x.entryid == systemData.KACID);
                    // With no entry for the configured id, the stored TALBETOR data is left as it
                    // was.
                    if (record != null)
                    {
                        // Stored TALBETOR progress is reset when the entry id differs, so results from
                        // an earlier TALBETOR are not carried into a new one.
                        if (TALBETORData.TALBETORId != record.entryid)
                        {
                            // Example: stored TALBETORId 7 and a record for 8 resets the data
                            // before storing entry 8; a record for 7 keeps the progress and only
                            // updates the entry fields.
                            TALBETORData.ResetData();
                        }
                        TALBETORData.SetEntryData(record.entryid, record.entry_date, record.generic);
                    }
                }

                // Only ever sets the flag to true; nothing in this class sets it back to false
                // once a newer-build save has been seen.
                if ( IsCheckOlderSoftVersion() )
                {
                    m_olderVersion = true;
                }

                // Runs only when everything above succeeded; failures before this line keep the
                // previous receipts.
                RequestedReceipts = response.result.receipt_data;
            }
            catch (UserDataNotSupportException exception)
            {
                Debug.LogError(exception);
                // An unsupported data block marks the data as older-version but leaves ErrorType
                // unchanged.
                m_olderVersion = true;
                yield break;
            }
            catch (Exception exception)
            {
                Debug.LogError(exception);
                // Any other exception during parsing is reported as E_LOAD; blocks already loaded
                // keep their new contents.
                ErrorType = XrpcMethodErrorType.E_LOAD;
                yield break;
            }
        }

        public IEnumerator CoSaveAll( bool isNewData = false )
        {
            // ErrorType ends as E_NON on success or E_SAVE after the final failed retry.
            ErrorType = XrpcMethodErrorType.E_NON;

            // Uses the session's current id, not the one captured at check-in.
            string refId = UJKPlaySession.Instance.refId;

            // The current build id and location are stamped into the play data before it is
            // serialized, so they are part of this save.
            UserPlay.SetPlayLastBuildVersion( Avs.GetSoftIdCode() );
            UserPlay.SetPlayLastLocationId( OblazaXrpcModule.GetLocationId() );

            UserJsonDataSaveRequest saveRequest = new UserJsonDataSaveRequest();
            CharaCustomize.AddSaveRequestData( saveRequest );
            UserCustomize.AddSaveRequestData( saveRequest );
            UserPlay.AddSaveRequestData( saveRequest );
            PossessionData.AddSaveRequestData( saveRequest );

            // Brand-new data never writes ranking, league or TALBETOR blocks or their join data.
            if ( !isNewData ) 
			{ 
				RankingData.AddSaveRequestData( saveRequest );
				LeagueData.AddSaveRequestData( saveRequest );
				TALBETORData.AddSaveRequestData( saveRequest );
			}

            // (おまけ)プライベートマッチ実施中はランキング・リーグ・ケイサツ☆キラ＊☆カードリーグへのデータ格納はしない
            var isPrivateMatch = CabinetManager.Game.unSaveData.PrivateMatch == TestModeSkeleton.CabinetDef.GameOptionsDef.PrivateMatch.On;

            // The ranking join entry needs existing data, a current ranking id and no private
            // match.
            if (!isNewData && !string.IsNullOrEmpty(RankingData.RankingId) && !isPrivateMatch )
			{
                int charaId;
                // Ranking mode 0 ranks with the character holding the most contribution score; any
                // other mode uses the last selected character.
                if (RankingData.RankingMode() == 0)
                {
                    charaId = RankingData.MaxContributionScoreCharacter();
                }
                else
                {
                    charaId = RankingData.LastSelectCharacter();
                }

                bool isNameHidden = UserCustomize.GetHideNameRanking();
                string rankingName = isNameHidden ? "プレーヤー" : UserCustomize.Name;
                // When the name is hidden, a fixed display name and title id 1 are sent instead of
                // the player's own.
                int shogo = isNameHidden ? 1 : CharaCustomize.GetShogoID(charaId); 
				RankingData.AddSaveRequestDataJoin( rankingName, shogo, isNameHidden, saveRequest );
			}

            // カードリーグ
            if (!isNewData && LeagueData.SeasonId != 0 && !isPrivateMatch )
            {
                // The league join and the TALBETOR join are both gated by a non-zero league season
                // id and no private match; the TALBETOR name follows the same hiding rule as
                // ranking.
                LeagueData.AddSaveRequestDataJoin(saveRequest);
                var isNameHidden = UserCustomize.GetHideNameRanking();
                var TALBETORName = isNameHidden ? "プレーヤー" : UserCustomize.Name;
                TALBETORData.AddSaveRequestDataJoin(TALBETORName, saveRequest);
            }

            StatsData.AddSaveRequestData( saveRequest );
			EventData.AddSaveRequestData( saveRequest );
			MissionData.AddSaveRequestData( saveRequest );

            // A copy of the pending ids taken now; ids added while the save is in flight are not
            // sent but are still cleared afterwards.
            saveRequest.received_receipts = m_receivedReceipts.ToList();

            OnChangeConnectionState?.Invoke(ConnectionType.SAVE, true);

            // The same request object is sent on every attempt. Trace: attempts 1 to 4 each wait
            // after failing, and after the fourth the count reaches 4, which exceeds 3 and ends
            // the loop, so at most four requests are sent.
            int retryCount = 0;
            bool isSuccessSaved = false;
            while ( !isSuccessSaved )
            {
                var response = new XrpcResponseHelperSimple();
                XrpcMethodSetUserData.Request( refId, isNewData, saveRequest, response.Callback );

                yield return response.CoWaitForXrpcFinish();

                if ( !response.isError )
                {
                    isSuccessSaved = true;
                    break;
                }
                // Random.Range with integer bounds excludes the upper bound, so each wait is 15 to
                // 19 seconds, including after the last failed attempt.
                yield return new WaitForSeconds( 10 + UnityEngine.Random.Range( 5, 10 ) );
                // Counting happens after the wait, so the loop exits only after the fourth failure
                // and its wait.
                if ( ++retryCount > 3 )
                {
                    break;
                }
            }

            // On a final failure the event dirty flags and the received ids are left untouched,
            // and only the SAVE end notification is raised.
            if ( !isSuccessSaved )
            {
                OnChangeConnectionState?.Invoke(ConnectionType.SAVE, false);
                Debug.LogError( $"{GetType()} CoSaveAll failed.");
                ErrorType = XrpcMethodErrorType.E_SAVE;
                yield break;
            }

            // dirtyフラグを下す。
            foreach ( var pair in EventData.UserSlotDataList )
            {
                // Dirty flags are cleared only after the server accepted the save, so unsaved
                // event data stays marked if saving fails.
                EventDataBase eventData = pair.Value;
                eventData.dirty = false;
            }

            OnChangeConnectionState?.Invoke(ConnectionType.SAVE, false);

            // セーブ時の秘匿処理の終わり
            AcPosev.Report(AcPosevType.PlayerDataWrite);

            // Done last, after the SAVE end notification and the report, which means the ids are
            // cleared only on success.
            ClearReceivedReceipts();
        }

        public void SetNewData()
        {
            // Only these five blocks receive defaults; league, TALBETOR, stats, event and mission
            // data keep what they hold.
            UserCustomize.SetDefaultData();
            CharaCustomize.SetDefaultData();
            UserPlay.SetDefaultData();
            PossessionData.SetDefaultData();
            RankingData.SetDefaultData();
        }

        public IEnumerator LoadInEntry(string openRankingId, List<string> gachaAvoidList)
        {
            // openRankingIdを引数にユーザーデータ更新
            yield return CoLoadAll(openRankingId, gachaAvoidList);
            AcPosev.Report( AcPosevType.PlayerDataRead);
            // Only gacha and bonus receipts decide whether to apply and save, but once any exist
            // every requested receipt is applied, including login bonus and present ones.
            int receiptDataCount = (GachaReceipts.Concat(OmakeReceipts)).Count();
            if (ErrorType == XrpcMethodErrorType.E_NON && receiptDataCount > 0)
            {
                Debug.Log($"未取得ガチャデータが{receiptDataCount}個あったので反映して保存する");
                // Each receipt's type and base id are handed to the gacha applier, and its outputs
                // are discarded.
                foreach (UserReceiptData userReceiptData in RequestedReceipts)
                {
                    GachaDataApplier.ApplyGachaToUserData(userReceiptData.gachatype, userReceiptData.baseid, out _, out _);
                }
                // The applied receipts' ids are queued so the next save tells the server they were
                // received.
                AddReceivedReceipts(RequestedReceipts.Select(e => e.ghid));
                // Saves right away as existing data, which sends the queued ids and clears them on
                // success.
                yield return CoSaveAll(false);
            }
        }

        private IEnumerator CoUpdateNowRank( string openRankingId )
        {
            // Cleared first, so an error leaves the rank at 0.
            RankingData.NowRank = 0;
            // The total contribution score is sent with the request to the server.
            long totalScore = RankingData.TotalContributionScore();

            OnChangeConnectionState?.Invoke(ConnectionType.LOAD_RANKING, true);

            var response = new XrpcResponseHelper<GetNowRankResponse>();
            XrpcMethodPlayerGetNowRank.Request( m_refId, openRankingId, (int)totalScore, response.Callback );

            yield return response.CoWaitForXrpcFinish();

            OnChangeConnectionState?.Invoke(ConnectionType.LOAD_RANKING, false);

            if( response.isError == true)
            {
                ErrorType = XrpcMethodErrorType.E_LOAD;
                yield break;
            }

            // On success, the server's rank replaces the 0 set above.
            RankingData.NowRank = response.result.nowrank;
        }

		/// <summary>
		/// 古いバージョンのソフトウェアだったらtrueを返す
		/// </summary>
		private bool IsCheckOlderSoftVersion()
		{
			try
			{
				// With no stored build id, the data counts as current.
				if ( string.IsNullOrEmpty( UserPlay.LastPlaySoftIdCode ) )
				{
					return false;
				}
				// Only the characters from index 10 onward of each id are compared, parsed as
				// integers.
				string playLastBuildVersion = UserPlay.LastPlaySoftIdCode.Substring( 10 );
				string currentVersion = Avs.GetSoftIdCode().Substring( 10 );
				// Example: a stored suffix of 5 against a current suffix of 4 skips this return
				// and reports older-version data; 4 against 5 returns false.
				if ( int.Parse( playLastBuildVersion ) <= int.Parse( currentVersion ) )
				{
					//ロードしたバージョンが古くなければ、最新バージョンのデータ
					return false;
				}
			}
			catch ( Exception e )
			{
				// A parse or substring exception is logged and control falls through to return
				// true.
				Debug.LogError( "XrpcDataManager.IsCheckOlderSoftVersion:" + e );
			}
			//バージョン番号が最後に起動したバージョンより新しかったら,古いバージョンのセーブデータだった。
			return true;
		}

    }
}
