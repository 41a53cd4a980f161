/*
 * Plain data types for the records this module sends and receives: user save slots and receipts,
 * time-limited system settings, per-event settings, gacha schedules, login bonus sheets,
 * match-making replies, rankings and rank-up statistics. Nearly all members are public fields. The
 * few helpers only read lists the object already holds. SystemAllData gathers the parsed system
 * records into one object and stores event records in a string-keyed dictionary typed by
 * SystemEventDataBase, so reaching event-specific fields takes a cast. UserJsonDataSaveRequest
 * pairs the slots to save with the receipt IDs being acknowledged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JALTEDOR
{
	/// <summary>
	/// The outer class is only a container: it holds constants and nested types but no instance
	/// members of its own.
	/// </summary>
	public class OblazaXrpcModuleTypes
	{
		/// <summary>
		/// There are sixteen event identifiers, and each has a like-named SystemEventData class
		/// below. Casing differs between entries (for example "2301ekiden" and "2304Tsubaki"), so
		/// any comparison must use the strings exactly as written.
		/// </summary>
		public const string EVENT_ID_TALBETOR = "TALBETOR";
		public const string EVENT_ID_FIRST_ANNIVERSARY = "2312FirstAnniversary";
		public const string EVENT_ID_2301EKIDEN = "2301ekiden";
		public const string EVENT_ID_2302BINGO = "2302bingo";
		public const string EVENT_ID_2303SAKURAMOCHI = "2303sakuramochi";
		public const string EVENT_ID_2304TSUBAKI = "2304Tsubaki";
		public const string EVENT_ID_2305TREASURE = "2305Treasure";
		public const string EVENT_ID_2306WEDDING = "2306Wedding";
		public const string EVENT_ID_2307KAKIGORI = "2307Kakigori";
		public const string EVENT_ID_2307QMA = "2307QMA";
		public const string EVENT_ID_2308MATSURI = "2308Matsuri";
		public const string EVENT_ID_2309IDOL = "2309Idol";
		public const string EVENT_ID_2309TALBETOR2023 = "2309TALBETOR2023";
		public const string EVENT_ID_2310HALLOWEEN = "2310Halloween";
		public const string EVENT_ID_2311YOCCHANDO = "2311Yocchando";
		public const string EVENT_ID_2312CHRISTMAS = "2312Christmas";

		/// <summary>JSONデータ</summary>
		public class UserJsonData
		{
			/// <summary>自動連番</summary>
			public long dataid;
			/// <summary>JSONデータのタイプ</summary>
			public string datatype;
			/// <summary>スロット識別子</summary>
			public string slotid;
			/// <summary>データ</summary>
			public string jsondata;
			/// <summary>正しいデータか</summary>
			public int data_ev;
			/// <summary>直近で更新した時刻(UNIX time millis)</summary>
			public long updatetime;
			/// <summary>データのバージョン</summary>
			public int version;
		}

		/// <summary>JSONデータ</summary>
		public class UserJsonDataSave
		{
			/// <summary>JSONデータのタイプ</summary>
			public string datatype;
			/// <summary>スロット識別子</summary>
			public string slotid;
			/// <summary>データのバージョン</summary>
			public int version;
			/// <summary>データ</summary>
			public string jsondata;
			/// <summary>正しいデータか</summary>
			public int data_ev;
		}

		/// <summary>JSONデータ</summary>
		public class UserJsonDataSaveRequest
		{
			/// <summary>保存するデータ</summary>
			public List<UserJsonDataSave> savedata;

			/// <summary>受け取りを完了したトランザクションのID</summary>
			public List<long> received_receipts;

			/// <summary>
			/// Both lists start empty, so items can be added at once. With nothing added,
			/// ReceivedRecipts returns an empty string.
			/// </summary>
			public UserJsonDataSaveRequest()
			{
				savedata = new List<UserJsonDataSave>();
				received_receipts = new List<long>();
			}

			/// <summary>クライアント→サーバへデータを渡す時用</summary>
			public string ReceivedRecipts
			{
				// The string is rebuilt on every read and nothing is cached, so any change to
				// received_receipts shows up in the next read.
				get
				{
					// This guards the case where received_receipts was reassigned to null after
					// construction. An empty list falls through and also yields an empty string.
					if (received_receipts == null)
					{
						return string.Empty;
					}
					// Each ID is formatted with the current culture and the results are joined
					// with commas. For example, [15, 203, 7] gives "15,203,7". List order is kept
					// and duplicates are not removed.
					return string.Join(",", received_receipts.Select(e => { return string.Format("{0}", e); }));
				}
			}
		}

		/// <summary>アクセサリ/楽曲パーツのデータ</summary>
		public class UserReceiptData
		{
			public string baseid;           //アクセサリorパーツのIDデータ
			/// <summary>
			/// ghid is a long, the same type as the entries of
			/// UserJsonDataSaveRequest.received_receipts, which its comment describes as IDs of
			/// transactions already received.
			/// </summary>
			public long ghid;               //トランザクション
			public string gachaid;          //ガチャID
			public string gachatype;
			public long outtime;            //日時
			public string note;				//説明
			public int quantity;            //数量
		}
		/// <summary>
		/// The wrapped list is not initialized, so gacha_data stays null until something assigns
		/// it.
		/// </summary>
		public class UserReceiptResponse
		{
			public List<UserReceiptData> gacha_data;            //プレイヤのガチャデータがアクセサリ入りなら取得
		}

		/// <summary>KACのデータ</summary>
		public class UserTALBETOREntryData
		{
			public string entrytype;						//KACに提出している動画データ
			public string entryid;							//応募ID
			public string area;								//都市名
			public string region;							//都市のリージョン
			public int block_no;							//ブロック番号
			public string model;							//常時表記する推しアイドルデータ
			public string model_list;						//応募項目で押したアイドルデータ
			public long entry_date;							//応募日時
			public string generic;	//そのほかのデータ（Json形式空データの場合は'{}'が入る
		}

		/// <summary>データ</summary>
		public class UserDataResponse
		{
			/// <summary>
			/// The three lists are created with the object and the fields are readonly. Code that
			/// fills a response must therefore add to these lists rather than assign new ones.
			/// </summary>
			public readonly List<UserJsonData> json_data = new List<UserJsonData>();
			public readonly List<UserTALBETOREntryData> entry_TALBETOR_data = new List<UserTALBETOREntryData>();
			public readonly List<UserReceiptData> receipt_data = new List<UserReceiptData>();
		}

		/// <summary>期間データ</summary>
		public class SystemJsonData
		{
			/// <summary>自動連番</summary>
			public long sysdataid;
			/// <summary>JSONデータのタイプ</summary>
			public string sysdatatype;
			/// <summary>個別データ指定用</summary>
			public string id;
			/// <summary>スロット識別子</summary>
			public string slotid;
			/// <summary>データ</summary>
			public string jsondata;
			/// <summary>正しいデータか</summary>
			public int data_ev;
			/// <summary>直近で更新した時刻(UNIX time millis)</summary>
			public long updatetime;
			/// <summary>データのバージョン</summary>
			public int version;
			/// <summary>データの有効期間 開始時刻(UNIX time millis) 0 は開始指定無しの意味</summary>
			public long starttime;
			/// <summary>データの有効期間 終了時刻(UNIX time millis) 0 は終了指定無しの意味</summary>
			public long stoptime;
			/// <summary>イベント開始時刻
			/// データの有効期間とは無関係で、単に表示開始時刻として使用するフィールド
			/// データの有効期間(starttime/stoptimeで指定される期間)中は任意の値にして構わない
			/// </summary>
			public long targettime;
		}

		/// <summary>データ</summary>
		[Serializable]
		public class SystemDataResponse
		{
			/// <summary>
			/// Unlike the readonly lists in UserDataResponse, this list starts null and stays null
			/// unless a whole list is assigned.
			/// </summary>
			public List<SystemJsonData> json_data;
		}

		[Serializable]
		public class StageData
		{
			public string stage_id;
			public List<int> stage_battleitem_list_id;
		}

		[Serializable]
		public class SystemPlayStageData
		{
			public List<StageData> stage_data;
			/// <summary>
			/// The tutorial uses a single stage ID and a single battle item list ID, kept apart
			/// from the per-stage entries in stage_data.
			/// </summary>
			public int beginner_battleitem_list_id;         //チュートリアル指定データ
			public string beginner_stage_id;           //チュートリアル指定ステージ
		}

		[Serializable]
		public class SystemInformationData
		{
			public string slotid;               //会場ID
			public int information_id;          //お知らせID
			public string message;              //メッセージ
			public bool isPASELIonly;           //PASELI専用アイテムの購入完了時にもトーストを出す
			/// <summary>
			/// Serializers that honor [NonSerialized] neither read nor write start_date. After such
			/// deserialization it stays 0 until code assigns it.
			/// </summary>
			[NonSerialized]
			public long start_date;             //データの有効期限の開始時点のUNIX時刻
		}

		/// <summary>
		/// This class has no fields, so deserializing any payload into it keeps nothing but the
		/// object itself.
		/// </summary>
		[Serializable]
		public class SystemSkillData
		{
		}

		/// <summary>ショップで購入できるPASELI専用アイコンデータ</summary>
		[Serializable]
		public class SystemShopItemData
		{
			/// <summary>
			/// The lists are separate, so nothing here ties itemId[i] to price[i] or item_stock[i].
			/// Keeping their lengths and order aligned is up to whoever writes the data. The same
			/// holds for the three new_ lists.
			/// </summary>
			public List<string> itemId;				//朱城アイテムID
			public List<int> price;					//PASELIの金額
			/// <summary>
			/// Since -1 means unlimited, a sold-out check must treat negative stock differently
			/// from zero.
			/// </summary>
			public List<int> item_stock;			//在庫数（無制限は -1）
			/// <summary>
			/// The date stays a plain string; this type neither parses nor validates it.
			/// </summary>
			public string new_expire_date;						//NEW表示のための期間(yyyy-mm-dd)
			public List<string> new_item_id;					//NEW表示させたいアイテムID
			public List<int> new_price;							//NEW表示で変更させる金額
			public List<int> new_item_stock;					//NEW表示在庫数（無制限は -1）
		}

		[Serializable]
		public class SystemOpenRankingData
		{
			public string ranking_id;
			public int ranking_mode;
		}

		[Serializable]
		public class SystemLeagueData
		{
			public int season_id;						//シーズンID
			public string title;						//シーズン名
		}

		[Serializable]
		public class SystemKakeraViewData
		{
			public List<int> chara_list;
			/// <summary>
			/// 指定したキャラのIDが含まれていたらかけらを登場可能
			/// </summary>
			/// <param name="charaId"></param>
			/// <returns></returns>
			public bool IsRelease(int charaId)
			{
				// This is a linear scan of chara_list, and an empty list releases no character.
				return chara_list.Contains(charaId);
			}
		}

		[Serializable]
		public class SystemGameConfigData
		{
			/// <summary>
			/// マッチングのランク表記を隠すか
			/// </summary>
			public bool hideMatchingRank;
			//元の値の 1/がくれる個性の割合(1/1,1/2,1/4,1/8)
			public int[] matchingRankToPower;
			/// <summary>
			/// Each MatchTable pairs a list of matching ranks with a list of dev/add values, and
			/// matchExpTable holds several such tables.
			/// </summary>
			[Serializable]
			public class MatchTableValue
			{
				public float dev;
				public int add;
			}
			[Serializable]
			public class MatchTable
			{
				public List<int> matchingRank;
				public List<MatchTableValue> values;
			}
			public List<MatchTable> matchExpTable;
			//対象ランクの勝ちと負けの換算
			public int[] matchiWinExp;
			public int[] matchiLoseExp;
			//マッチングランク上限値
			public int matchingRankLimit;
			//マッチング経験値上限値
			public int matchingRankExpLimit;
			//ルーキー帯マッチング設定用の閾値
			public int lowRankMatchingThreshold;
		}

		/// <summary>
		/// Seven float rates are read by name. Nothing here checks their range or requires them to
		/// sum to any total.
		/// </summary>
		[Serializable]
		public class SystemGameConfigContributionData
		{
			//キルスコアの放出比率
			public float KillScoreRate;
			//デフィート値の放出比率
			public float DefeatedScoreRate;
			//ゲージスコアの放出比率
			public float ChargeScoreRate;
			//コンボスコアの放出比率
			public float ChainScoreRate;
			//自陣奪還スコアの放出比率
			public float ContributionScoreRate;
			//必殺ポイントの放出比率
			public float AssistPointRate;
			//10体ボーナスの放出比率
			public float MultipleDangerPointRate;

		}

		[Serializable]
		public class SystemGameConfigSakasamaData
		{
			//逆さ坂の攻略可能エリア（n-1まで開放中
			public int enableLastFloorId;               //2～n間での逆転入りステージ指定
		}

		[Serializable]
		public class SystemGameConfigPracticeData
		{
			public List<string> stage;  //チュートリアルで使用するステージ
		}

		/// <summary>
		/// There are three levels: the config holds Stage entries, each Stage holds Data entries,
		/// and each Data gives one battle item's draw weight (prob) and cap (max_num). These nested
		/// Data and Stage names are local to this class and do not clash with
		/// GameGetRankUpData.Data.
		/// </summary>
		[Serializable]
		public class SystemGameConfigBattleItemData
		{
			[Serializable]
			public class Data
			{
				public int battleitem_id;
				public int prob;        //抽選確率
				public int max_num;     //出現上限数
			}

			[Serializable]
			public class Stage
			{
				public List<Data> datas;
			}

			public List<Stage> datas;
		}

		[Serializable]
		public class SystemGameConfigCharacterData
		{
			/// <summary>リミットブレイク可能なレベルの上限</summary>
			public int limitLevel;
		}

		/// <summary>
		/// 運営が環境診断を行えるAPIのデータ格納場所
		/// </summary>
		[Serializable]
		public class SystemVerificationData
		{
			/// <summary>
			/// The two load waits state no unit, while several timeout fields below state
			/// milliseconds.
			/// </summary>
			public int loadStageWait1;                  // ステージ読み込み完了後の待ち時間(1回目)
			public int loadStageWait2;                  // ステージ読み込み完了後の待ち時間(2回目)
			public int battleSyncTimeoutHost;           // ホスト側バトルシーンのタイムアウト時間(ms)
			public int battleSyncTimeoutClient;         // クライアント側バトルシーンのタイムアウト時間(ms)
			public int matchingFinishTimeoutClient;     // クライアント側マッチング認証のタイムアウト時間(ms)
			/// <summary>
			/// Host and client each have their own flag, so disconnecting on invalid commands can
			/// be turned on for one side only.
			/// </summary>
			public bool disconnectInvalidCommandHost;   // ホスト側が受け取った不正な通信を切断するか
			public bool disconnectInvalidCommandClient; // クライアント側が受け取った不正な通信を切断するか
			public int matchingPhaseWait1Client;        // クライアント側の自キャラのみロード中のウェイト時間
			public int matchingTeamSyncClient;          // クライアント側の味方のキャラロード中のウェイト時間
			public int matchingAllApplyedClient;        // クライアント側の全員のキャラロード中のウェイト時間
			public int matchingLoadedAllCharaModelClient;       // クライアント側のキャラロード完了後のウェイト時間
			public int matchingPhaseWait1Host;                  // ホスト側の自分と味方のキャラロード中のウェイト時間
			public int matchingAllClientApplyedHost;            // 全クライアントのカスタマイズ受領を待つフェイズのタイムアウト時間
			public int matchingAllApplyedHost;                  // ホスト側の全員のキャラロード中のウェイト時間
			public int matchingAllClientLoadedHost;             // クライアントのキャラロード完了フェイズのタイムアウト時間
			/// <summary>
			/// This field is a count of phase advances, not a time like its neighbors.
			/// </summary>
			public int matchingNextPhaseCountHost;              // フェイズを進めるための回数
			public int matchingPhaseWait2Host;                  // マッチング完了までの待ち時間
			public bool disconnectNoFixCustomizeHost;               // ロード成功フラグが受領できないクライアントを切断処理に入れるか
			public bool disconnectNoReachCustomizeDataHost;         // カスタマイズが受領できないクライアントを切断処理に入れるか
			public bool disconnectNoLoadedModelHost;                // モデルがロードできないクライアントを切断処理に入れるか
			public bool phaseCheckEntryDemoExit;                    // 入場デモがほとんどのプレイヤーで失敗する場合にフェイズチェックを行うか
			public bool phaseCheckNormal;                           // 通常のフェイズチェックを行うか
		}

		/// <summary>
		/// 環境診断でのモードの切り替えを行うためのデータ
		/// </summary>
		[Serializable]
		public class SystemVerificationSpringBoneData
		{
			/// <summary>
			/// parallelMode is a plain int rather than an enum, so any value reaches its consumer
			/// unchecked here.
			/// </summary>
			public int parallelMode;    // ParallelModeをどうするか
			public bool waitJob;        // Jobの完了までのウェイトを挟むかどうかを指定する
		}

		/// <summary>
		/// バトル中のリソースロードでのサーバ負荷軽減用のパラメータを指定するためのデータ
		/// </summary>
		[Serializable]
		public class SystemVerificationAssetLoaderData
		{
			public int exclusionWaitTime; // キュー処理実行後の次にキュー処理を始めるまでのウェイト時間
		}

		[Serializable]
		public class SystemGachaConfigData
		{
			/// <summary>重複判定の対象外とするアイテムのリスト</summary>
			public List<string> avoid_list;
		}

		[Serializable]
		public class SystemBirthdayData
		{
			/// <summary>このデータの識別用ID</summary>
			public string id;
			/// <summary>パーツが重複したら置き換えるかどうかのフラグ</summary>
			public bool replace;
			/// <summary>キャラクター指定</summary>
			public int chara_id;
			/// <summary>報酬ベースIDのリスト</summary>
			public List<string> reward;
			/// <summary>おめでとうメッセージ1</summary>
			public string comment1;
			/// <summary>おめでとうメッセージ2</summary>
			public string comment2;
		}

		/// <summary>
		/// モード選択の設定
		/// </summary>
		[Serializable]
		public class SystemModeSelectConfigData
		{
			/// <summary>無効化したいモード</summary>
			public int disables;    // bit配列とする
		}

		[Serializable]
		public class SystemExpBonusData
		{
			/// <summary>
			/// As an int, the multiplier cannot express fractional boosts such as 1.5.
			/// </summary>
			public int expMag;  // 経験値を増やす倍率
		}

		/// <summary>
		/// ミッション用の定義
		/// </summary>
		[Serializable]
		public class SystemMissionData
		{
			// 上から順に開催されるもの
			public List<int> missionPageList;
		}

		/// <summary>
		/// The allow and deny lists are checked independently. A character may appear in both, and
		/// nothing in this class decides which one wins.
		/// </summary>
		[Serializable]
		public class SystemEnableCharacter
		{
			public List<int> enable_chara_list;
			public List<int> disable_chara_list;

			public bool IsEnable(int charaId)
			{
				// A null or empty allow list makes IsEnable false for every ID, so an absent list
				// enables no character.
				if (enable_chara_list == null || enable_chara_list.Count <= 0)
				{
					return false;
				}
				return enable_chara_list.Contains(charaId);
			}

			public bool IsDisable(int charaId)
			{
				// Likewise, a null or empty deny list disables no character. For example, with
				// disable_chara_list = [3], IsDisable(3) is true and IsDisable(4) is false.
				if (disable_chara_list == null || disable_chara_list.Count <= 0)
				{
					return false;
				}
				return disable_chara_list.Contains(charaId);
			}
		}

		/// <summary>
		/// These are the fields common to every event record, and SystemAllData.eventData stores
		/// records under this base type. stoptime is a long like SystemJsonData.stoptime, but its
		/// unit is not stated here.
		/// </summary>
		public class SystemEventDataBase
		{
			/// <summary>イベントIDと紐づくデータなのか確認するためのフィールド</summary>
			public string event_id;
			/// <summary>終了日付</summary>
			public long stoptime;
			/// <summary> 期間中に表示するメッセージ</summary>
			public string period_message;
		}
		/// <summary>
		/// The reward, price and maxRemain lists are inherited by SystemEventData2303sakuramochi
		/// and SystemEventData2306Wedding. Those two classes then add first and second sets of the
		/// same three lists.
		/// </summary>
		public class SystemCollectionEventData : SystemEventDataBase
		{
			/// <summary> 開催中のガシャの表示報酬 </summary>
			public List<string> reward;
			/// <summary> アイテム購入費 </summary>
			public List<int> price;
			/// <summary> おまけで入手可能な最大数 </summary>
			public List<int> maxRemain;
		}
		[Serializable]
		public class SystemEventData2301ekiden : SystemEventDataBase
		{
			/// <summary>
			/// distance and reward are separate lists, and nothing here links their lengths.
			/// </summary>
			public List<int> distance;
			public List<string> reward;
		}
		[Serializable]
		public class SystemEventData2302bingo : SystemEventDataBase
		{
			public List<string> reward;
		}
		/// <summary>
		/// With the inherited fields, this class carries three sets of gacha lists. first_endtime
		/// is a string, not a long like stoptime.
		/// </summary>
		[Serializable]
		public class SystemEventData2303sakuramochi : SystemCollectionEventData
		{
			/// <summary> 1つ目のガシャの報酬情報 </summary>
			public List<string> first_reward;
			/// <summary> 1つ目のガシャのアイテム購入費 </summary>
			public List<int> first_price;
			/// <summary> 1つ目のガシャのおまけで入手可能な最大数 </summary>
			public List<int> first_maxRemain;
			/// <summary> 1つ目のガシャの終了日付 </summary>
			public string first_endtime;
			/// <summary> 2つ目のガシャの報酬情報 </summary>
			public List<string> second_reward;
			/// <summary> 2つ目のガシャのアイテム購入費 </summary>
			public List<int> second_price;
			/// <summary> 2つ目のガシャのおまけで入手可能な最大数 </summary>
			public List<int> second_maxRemain;
		}
		/// <summary>
		/// This class has the same fields as SystemEventData2301ekiden but is a distinct type, so a
		/// cast to one fails for a record created as the other.
		/// </summary>
		[Serializable]
		public class SystemEventData2304Tsubaki : SystemEventDataBase
		{
			public List<int> distance;
			public List<string> reward;
		}
		[Serializable]
		public class SystemEventData2305Treasure : SystemEventDataBase
		{
			public int treasureCount;
			public List<string> reward;
		}
		/// <summary>
		/// SystemEventData2308Matsuri and SystemEventData2309Idol declare the same camelCase first
		/// and second lists, but only this class also inherits reward, price and maxRemain from
		/// SystemCollectionEventData.
		/// </summary>
		[Serializable]
		public class SystemEventData2306Wedding : SystemCollectionEventData
		{
			/// <summary> 期間限定ガシャ1回目の報酬情報 </summary>
			public List<string> firstReward;
			/// <summary> 期間限定ガシャ1回目のアイテム購入費 </summary>
			public List<int> firstPrice;
			/// <summary> 期間限定ガシャ1回目のおまけで入手可能な最大数 </summary>
			public List<int> firstMaxRemain;
			/// <summary> 期間限定ガシャ2回目の報酬情報 </summary>
			public List<string> secondReward;
			/// <summary> 期間限定ガシャ2回目のアイテム購入費 </summary>
			public List<int> secondPrice;
			/// <summary> 期間限定ガシャ2回目のおまけで入手可能な最大数 </summary>
			public List<int> secondMaxRemain;
		}
		[Serializable]
		public class SystemEventData2307Kakigori : SystemEventDataBase
		{
			/// <summary>
			/// PHASE is declared here, yet the phase field below is a plain int. By default enum
			/// numbering FIRST is 0 and SECOND is 1, so casting phase to PHASE maps those two
			/// values.
			/// </summary>
			public enum PHASE
			{
				FIRST,
				SECOND
			};
			/// <summary> 現在のフェーズ </summary>
			public int phase;
			/// <summary> ポイントチェック用のポイント数リスト </summary>
			public List<int> needCount;
			/// <summary> 開催中のガシャの表示報酬 </summary>
			public List<string> reward;
		}
		/// <summary>
		/// This class has the same shape as SystemEventData2309TALBETOR2023: needCount plus reward.
		/// </summary>
		[Serializable]
		public class SystemEventData2307QMA : SystemEventDataBase
		{
			/// <summary> ポイントチェック用のポイント数リスト </summary>
			public List<int> needCount;
			/// <summary> 開催中のガシャの表示報酬 </summary>
			public List<string> reward;
		}
		[Serializable]
		public class SystemEventData2308Matsuri : SystemEventDataBase
		{
			/// <summary> 期間限定ガシャ1回目の報酬情報 </summary>
			public List<string> firstReward;
			/// <summary> 期間限定ガシャ1回目のアイテム購入費 </summary>
			public List<int> firstPrice;
			/// <summary> 期間限定ガシャ1回目のおまけで入手可能な最大数 </summary>
			public List<int> firstMaxRemain;
			/// <summary> 期間限定ガシャ2回目の報酬情報 </summary>
			public List<string> secondReward;
			/// <summary> 期間限定ガシャ2回目のアイテム購入費 </summary>
			public List<int> secondPrice;
			/// <summary> 期間限定ガシャ2回目のおまけで入手可能な最大数 </summary>
			public List<int> secondMaxRemain;
		}
		[Serializable]
		public class SystemEventData2309Idol : SystemEventDataBase
		{
			/// <summary> 期間限定ガシャ1回目の報酬情報 </summary>
			public List<string> firstReward;
			/// <summary> 期間限定ガシャ1回目のアイテム購入費 </summary>
			public List<int> firstPrice;
			/// <summary> 期間限定ガシャ1回目のおまけで入手可能な最大数 </summary>
			public List<int> firstMaxRemain;
			/// <summary> 期間限定ガシャ2回目の報酬情報 </summary>
			public List<string> secondReward;
			/// <summary> 期間限定ガシャ2回目のアイテム購入費 </summary>
			public List<int> secondPrice;
			/// <summary> 期間限定ガシャ2回目のおまけで入手可能な最大数 </summary>
			public List<int> secondMaxRemain;
		}
		[Serializable]
		public class SystemEventData2309TALBETOR2023 : SystemEventDataBase
		{
			/// <summary> ポイントチェック用のポイント数リスト </summary>
			public List<int> needCount;
			/// <summary> 開催中のガシャの表示報酬 </summary>
			public List<string> reward;
		}
		/// <summary>
		/// The plural names rewards and prices differ from reward and price in
		/// SystemCollectionEventData, so the serialized keys differ between the two families.
		/// </summary>
		[Serializable]
		public class SystemEventData2310Halloween : SystemEventDataBase
		{
			// 余剰ボールが出現する確率の加算
			public float addExtraBallRate;
			/// <summary> 開催中のガシャの表示報酬 </summary>
			public List<string> rewards;
			/// <summary> アイテム購入費 </summary>
			public List<int> prices;
			/// <summary> おまけで入手可能な最大数 </summary>
			public List<int> maxRemain;
		}
		/// <summary>
		/// The field is spelled maxRemaines, not maxRemain, so a payload key spelled maxRemain
		/// would not fill it.
		/// </summary>
		[Serializable]
		public class SystemEventData2311Yocchando : SystemEventDataBase
		{
			/// <summary> 開催中のガシャの表示報酬 </summary>
			public List<string> rewards;
			/// <summary> アイテム購入費 </summary>
			public List<int> prices;
			/// <summary> おまけで入手可能な最大数 </summary>
			public List<int> maxRemaines;
		}
		/// <summary>
		/// The fields match SystemEventData2310Halloween exactly.
		/// </summary>
		[Serializable]
		public class SystemEventData2312Christmas : SystemEventDataBase
		{
			// 余剰ボールが出現する確率の加算
			public float addExtraBallRate;
			/// <summary> 開催中のガシャの表示報酬 </summary>
			public List<string> rewards;
			/// <summary> アイテム購入費 </summary>
			public List<int> prices;
			/// <summary> おまけで入手可能な最大数 </summary>
			public List<int> maxRemain;
		}
		/// <summary>
		/// spChatList is an array, unlike the List fields elsewhere, and maxUnlockCharaRemaine is a
		/// single int rather than a list.
		/// </summary>
		[Serializable]
		public class SystemEventDataFirstAnniversary : SystemEventDataBase
		{
			/// <summary> 特殊演出に使用するキャラ解放ガシャのおまけで入手できる最大数 </summary>
			public int maxUnlockCharaRemaine;
			/// <summary> 特殊演出で表示するキャラのレベル </summary>
			public int unlockCharaLevel;
			/// <summary> 特殊会話で使用するスペシャルチャット集 </summary>
			public string[] spChatList;
		}

		/// <summary>
		/// This class adds only KACID to the base event fields.
		/// </summary>
		[Serializable]
		public class SystemEventDataTALBETOR : SystemEventDataBase
		{
			/// <summary> KAC用ガシャに使用するガシャ内のID  </summary>
			public string KACID;
		}

		/// <summary>
		/// informations, loginBonusSheets, birthday and eventData are readonly and created with the
		/// object, so they are filled in place. Every other field is a single record that stays
		/// null until assigned.
		/// </summary>
		public class SystemAllData
		{
			public readonly List<SystemInformationData> informations = new List<SystemInformationData>();
			public SystemPlayStageData playStage;
			public SystemSkillData skill;
			public SystemShopItemData shopItem;
			public SystemOpenRankingData openRanking;
			public SystemLeagueData league;
			public SystemKakeraViewData kakeraView;
			public SystemGameConfigData gameConfig;
			public SystemGameConfigContributionData gameConfigContribution;
			public SystemGameConfigSakasamaData gameConfigSakasama;
			public SystemGameConfigPracticeData gameConfigPractice;
			public SystemGameConfigBattleItemData gameConfigBattleItem;
			public SystemGameConfigCharacterData gameConfigCharacter;
			public SystemEnableCharacter enableCharacter;
			public SystemGachaConfigData gachaConfig;
			public SystemModeSelectConfigData modeSelectConfig;
			public SystemVerificationData verification;
			public SystemVerificationSpringBoneData verificationSpringBone;
			public SystemVerificationAssetLoaderData verificationAssetLoader;
			public readonly List<SystemLoginBonusSheet> loginBonusSheets = new List<SystemLoginBonusSheet>();
			public readonly List<SystemBirthdayData> birthday = new List<SystemBirthdayData>();
			/// <summary>
			/// The dictionary uses the default case-sensitive string comparer. Add throws
			/// ArgumentException on an existing key, while the indexer overwrites. Reading
			/// event-specific fields needs a cast such as
			/// (SystemEventData2312Christmas)eventData[key], which throws InvalidCastException if
			/// the stored record is another type.
			/// </summary>
			public readonly Dictionary<string, SystemEventDataBase> eventData = new Dictionary<string, SystemEventDataBase>();
			public SystemExpBonusData expBonus;
			public SystemMissionData mission;
		}

		public class SystemGachaScheduleData
		{
			/// <summary> gacha.csvのガチャID </summary>
			public string gachaid;
			/// <summary> ガチャタイプ </summary>
			public string gachatype;
			/// <summary> 開始時間 </summary>
			public long starttime;
			/// <summary> 終了時間 </summary>
			public long endtime;
			/// <summary> おまけシールとアクセサリーの出現率 </summary>
			public double omake;
			/// <summary> おまけ対象のBASE_IDリスト </summary>
			public List<string> omake_item;

		}

		public class SystemGachaScheduleResponse
		{
			/// <summary>
			/// The list starts null and is assigned whole, like the other response wrappers in this
			/// file.
			/// </summary>
			public List<SystemGachaScheduleData> gacha_schedule;
		}

		[Serializable]
		public class SystemLoginBonusData
		{
			/// <summary> どのガシャボールに対応するか </summary>
			public string gachaid;  // 実行はstring, default/premiumなのでbool変換しないように

			/// <summary> 報酬としてもらえるアイテムのBASE_ID </summary>
			public string base_id;

			/// <summary> 報酬として手に入る数量 </summary>
			public int quantity;
		}

		[Serializable]
		public class SystemCharacterMorphStyle
		{
			public int id;
			public string role;
		}

		/// <summary>
		/// Serializers honoring [NonSerialized] skip start_date, stop_date and identifier. After
		/// such deserialization they keep their defaults (0, 0 and null) until code sets them.
		/// </summary>
		[Serializable]
		public class SystemLoginBonusSheet
		{
			/// <summary> SystemLoginBonusDataの配列 </summary>
			public List<SystemLoginBonusData> login_bonus_id_list;

			/// <summary> ログインボーナス期間中のみ表示されるタイトル </summary>
			public string title;

			/// <summary> ログインボーナス画面の左側に表示するキャラ情報 </summary>
			public SystemCharacterMorphStyle left_character;

			/// <summary> ログインボーナス画面の右側に表示するキャラ情報 </summary>
			public SystemCharacterMorphStyle right_character;

			/// <summary> 開始時刻 </summary>
			[NonSerialized]
			public long start_date;

			/// <summary> 終了時刻 </summary>
			[NonSerialized]
			public long stop_date;

			/// <summary> 識別子 </summary>
			[NonSerialized]
			public string identifier;
		}

		public class SystemLoginBonusResponse
		{
			/// <summary> SystemLoginBonusSheetの配列 </summary>
			public List<SystemLoginBonusSheet> login_bonus_sheets;
		}


		/// <summary>jointype of a matchMake reply: SERVER = this client hosts, CLIENT = it joins the host.</summary>
		public enum GameMatchJoinType
		{
			/// <summary>
			/// The explicit values start at 1, so a jointype of 0 matches neither member.
			/// </summary>
			SERVER = 1,
			CLIENT = 2,
		}

		public class GameMatchMakeResponse
		{
			public int matchid;
			/// <summary>
			/// jointype is a plain int, so compare it against (int)GameMatchJoinType.SERVER or
			/// CLIENT.
			/// </summary>
			public int jointype;
			public string globalip;
			public int globalport;
			public long hostouttime;
		}

		public class PcbParameter
		{
			public string mode;
			/// <summary>
			/// This is a DateTime, unlike the long timestamps used elsewhere in this file.
			/// </summary>
			public DateTime timestamp;
			public bool timestamp_adjust;
			public long boot_id;
		}

		public class PlayerCheckInResponse
		{
			public bool is_login_already;
		}

		/// <summary>ランキング項目</summary>
		[Serializable]
		public class SystemPlayerScore
		{
			public string player_name;			//名前
			public int player_title;            //称号
			public int score;                   //スコア
			public int rank;                    //順位
			public int character;               //キャラID
		}

		public class GetRankingResponse
		{
			public string ranking_id;           //指定したランキングID
			public string name;                 //表示するランキングテキスト
			/// <summary>
			/// contents is null until assigned, and each entry carries its own rank field beside
			/// its score.
			/// </summary>
			public List<SystemPlayerScore> contents;        //SystemPlayerScoreのList
		}

		public class GetNowRankResponse
		{
			public string ranking_id;           //指定したランキングID
			public int score;                   //個人スコア
			public int nowrank;                 //順位
		}

		/// <summary>
		/// data holds rank entries, each with cont_avg, cont_stddev and count, plus the season ID
		/// and season_border.
		/// </summary>
		public class GameGetRankUpData
		{
			public List<Data> data;
			public int season_id;				//シーズンID
			public int season_border;

			public class Data
			{
				/// <summary>
				/// The type comes from the ChaseGame namespace and is fully qualified because this
				/// file has no using directive for it.
				/// </summary>
				public ChaseGame.GameConstants.MatchingRank rank;
				public double cont_avg;
				public double cont_stddev;
				public int count;
			}
		}
	}
}
