/*
 * A persistent singleton that holds one SystemAllData set of game configuration and exposes each
 * section through a null-guarded property. The first access to Instance creates the object and
 * fills the set from bundled JSON text assets. GetSystemData queues caller callbacks and runs a
 * single coroutine. When booted with Ea3, that coroutine swaps in server data if it passes Check,
 * records the server timestamp, and then requests rank-up data keyed on the league season. Every
 * queued callback then gets one shared Success or Failed. A separate loader can also rebuild the
 * set from JSON files in a local system_data directory.
 */
using CYNEBEX;
using JALTEDOR;
using static JALTEDOR.OblazaXrpcModule;
using static JALTEDOR.OblazaXrpcModuleTypes;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class SystemDataManager : MonoBehaviour
{
	public enum Result
	{
		Success,
		Failed,
	}

	private static SystemDataManager _instance;
	private Coroutine coGet;
	private Action<Result> finishCallback;
	private DateTimeOffset timestamp = DateTimeOffset.MinValue;

	/// <summary>
	/// Measures time since the last successful fetch; it starts from DateTimeOffset.MinValue, so it
	/// is very large until one succeeds.
	/// </summary>
	public TimeSpan LsatUpdateSpan
	{
		get
		{
			return DateTimeOffset.UtcNow - timestamp;
		}
	}

	/// <summary>
	/// Section accessors like this one return null rather than throwing when AllData is unset.
	/// </summary>
	public SystemPlayStageData PlayStage
	{
		get
		{
			if (AllData == null)
			{
				return null;
			}
			return AllData.playStage;
		}
	}

	public IEnumerable<SystemInformationData> Informations
	{
		get
		{
			if (AllData == null)
			{
				return Enumerable.Empty<SystemInformationData>();
			}
			// Nulls are skipped and the highest slotid comes first; the ordering runs only when
			// the result is enumerated.
			return from e in AllData.informations
				where e != null
				orderby e.slotid descending
				select e;
		}
	}

	public IEnumerable<LoginBonusSheet> LoginBonusSheets
	{
		get
		{
			if (AllData == null)
			{
				return Enumerable.Empty<LoginBonusSheet>();
			}
			// Each enumeration builds new LoginBonusSheet objects, with start and stop dates
			// converted by TimeConterter. Every non-null record must carry a bonus list and both
			// character entries, because these are dereferenced without checks.
			return from e in AllData.loginBonusSheets
				where e != null
				select e into @record
				let loginBonuses = @record.login_bonus_id_list.Select((SystemLoginBonusData e) => new LoginBonus(e.gachaid, e.base_id, e.quantity))
				let startDate = TimeConterter.ToLocalizedDateTime(@record.start_date)
				let stopDate = TimeConterter.ToLocalizedDateTime(@record.stop_date)
				let leftCharacter = new CharacterPose(@record.left_character.id, @record.left_character.role)
				let rightCharacter = new CharacterPose(@record.right_character.id, @record.right_character.role)
				select new LoginBonusSheet(@record.identifier, @record.title, loginBonuses, startDate, stopDate, leftCharacter, rightCharacter);
		}
	}

	public SystemSkillData Skill
	{
		get
		{
			if (AllData == null)
			{
				return null;
			}
			return AllData.skill;
		}
	}

	public SystemShopItemData ShopItem
	{
		get
		{
			if (AllData == null)
			{
				return null;
			}
			return AllData.shopItem;
		}
	}

	public SystemOpenRankingData OpenRanking
	{
		get
		{
			if (AllData == null)
			{
				return null;
			}
			return AllData.openRanking;
		}
	}

	public SystemLeagueData League
	{
		get
		{
			if (AllData == null)
			{
				return null;
			}
			return AllData.league;
		}
	}

	public SystemKakeraViewData KakeraView
	{
		get
		{
			if (AllData == null)
			{
				return null;
			}
			return AllData.kakeraView;
		}
	}

	public SystemGameConfigData GameConfig
	{
		get
		{
			if (AllData == null)
			{
				return null;
			}
			return AllData.gameConfig;
		}
	}

	public SystemGameConfigContributionData GameConfigContribution
	{
		get
		{
			if (AllData == null)
			{
				return null;
			}
			return AllData.gameConfigContribution;
		}
	}

	public SystemGameConfigSakasamaData GameConfigSakasama
	{
		get
		{
			if (AllData == null)
			{
				return null;
			}
			return AllData.gameConfigSakasama;
		}
	}

	public SystemGameConfigPracticeData GameConfigPractice
	{
		get
		{
			if (AllData == null)
			{
				return null;
			}
			return AllData.gameConfigPractice;
		}
	}

	public SystemGameConfigBattleItemData GameConfigBattle
	{
		get
		{
			if (AllData == null)
			{
				return null;
			}
			return AllData.gameConfigBattleItem;
		}
	}

	public SystemGameConfigCharacterData GameConfigCharacter
	{
		get
		{
			if (AllData == null)
			{
				return null;
			}
			return AllData.gameConfigCharacter;
		}
	}

	public SystemEnableCharacter EnableCharacter
	{
		get
		{
			if (AllData == null)
			{
				return null;
			}
			return AllData.enableCharacter;
		}
	}

	public SystemGachaConfigData GachaConfig
	{
		get
		{
			if (AllData == null)
			{
				return null;
			}
			return AllData.gachaConfig;
		}
	}

	public SystemModeSelectConfigData ModeSelectConfig
	{
		get
		{
			if (AllData == null)
			{
				return null;
			}
			return AllData.modeSelectConfig;
		}
	}

	/// <summary>
	/// Neither the default loader nor the local loader fills birthday, so it is set only by server
	/// data.
	/// </summary>
	public List<SystemBirthdayData> Birthday
	{
		get
		{
			if (AllData == null)
			{
				return null;
			}
			return AllData.birthday;
		}
	}

	/// <summary>
	/// Stays null until the coroutine's rank-up request returns without an error status.
	/// </summary>
	public GameGetRankUpData RankUpData
	{
		get
		{
			return MatchingRankUpData;
		}
	}

	/// <summary>
	/// Returns null when the id is missing, or when the stored entry is not a T, because of the as
	/// cast.
	/// </summary>
	public T GetEventData<T>(string event_id) where T : SystemEventDataBase
	{
		if (AllData == null)
		{
			return null;
		}
		if (AllData.eventData.ContainsKey(event_id))
		{
			return AllData.eventData[event_id] as T;
		}
		return null;
	}

	public SystemVerificationData Verification
	{
		get {
			if (AllData == null) {
				return null;
			}
			return AllData.verification;
		}
	}

	public SystemVerificationSpringBoneData VerificationSpringBone
	{
		get {
			if (AllData == null) {
				return null;
			}
			return AllData.verificationSpringBone;
		}
	}
	
	public SystemVerificationAssetLoaderData VerificationAssetLoader
	{
		get {
			if (AllData == null) {
				return null;
			}
			return AllData.verificationAssetLoader;
		}
	}

    public SystemExpBonusData ExpBonus
    {
        get{
            if (AllData == null) {
                return null;
            }
            return AllData.expBonus;
        }
    }
	
	public SystemMissionData Mission
	{
		get {
			if (AllData == null) {
				return null;
			}
			return AllData.mission;
		}
	}

	public static SystemDataManager Instance
	{
		get
		{
			if (_instance == null)
			{
				// Passing the component type to the constructor attaches it at once, and
				// DontDestroyOnLoad keeps the object across scene loads.
				GameObject gameObject = new GameObject("SystemDataManager", typeof(SystemDataManager));
				DontDestroyOnLoad(gameObject);
				_instance = gameObject.GetComponent<SystemDataManager>();
				// Defaults are loaded before Instance first returns, so the section accessors have
				// bundled data even without a fetch.
				_instance.AllData = new SystemAllData();
				_instance.LoadDefaultData(_instance.AllData);
			}
			return _instance;
		}
	}

	private void OnDestroy()
	{
		// Only the registered instance clears the static, so the next Instance access builds a
		// fresh object with default data.
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void GetSystemData(Action<Result> finish)
	{
		Debug.Log(string.Format("{0} GetSystemData", GetType()));
		// A call made while a fetch is running adds its callback to the running fetch instead of
		// starting a second one; all queued callbacks get the same result.
		finishCallback += finish;
		if (coGet == null)
		{
			coGet = StartCoroutine(coGetSystemData());
		}
	}

	private long queryTimestamp;
	/// <summary>
	/// Milliseconds since the Unix epoch, read once and cached: from the Avs clock when
	/// CynebexInstance is active, otherwise from the system UTC clock. The coroutine can overwrite
	/// the cache with a server timestamp.
	/// </summary>
	private long QueryTargetTime
	{
		get
		{
			if (queryTimestamp == 0L)
			{
				if (CynebexInstance.isActive)
				{
					queryTimestamp = (long)Avs.ClockGet.Invoke((CYNEBEX.AvsTypes.AVS_CLOCK)1);
				}
				else
				{
					queryTimestamp = (long)(DateTime.UtcNow - DateTime.Parse("1970/01/01 00:00:00")).TotalMilliseconds;
				}
			}
			return queryTimestamp;
		}
	}

	/// <summary>
	/// Reads the field directly rather than QueryTargetTime, so it shows the epoch until something
	/// sets the value; 86,400,000 ms gives 1970-01-02 00:00 UTC.
	/// </summary>
	public DateTimeOffset TargetTimeUtc => new DateTimeOffset(1970, 1, 1, 0, 0, 0, new TimeSpan(0L)).AddMilliseconds((double) this.queryTimestamp);

	public DateTimeOffset TargetTimeJst
	{
		get
		{
			var jstTimeSpan = new System.TimeSpan(9, 0, 0);
			// With a base at +09:00 plus nine extra hours, a value of 0 gives 1970-01-01 09:00
			// +09:00. That is the same instant as TargetTimeUtc, shown as Japan local time.
			return new DateTimeOffset(1970, 1, 1, 0, 0, 0, new TimeSpan(9, 0, 0)).AddMilliseconds(queryTimestamp + jstTimeSpan.TotalMilliseconds);
		}
	}

	/// <summary>
	/// Outside initial creation, this is replaced as a whole only after Check passes, so a rejected
	/// set never replaces the current one.
	/// </summary>
	private SystemAllData AllData;
	private GameGetRankUpData MatchingRankUpData;

	/// <summary>
	/// The same path strings serve as Resources keys in LoadDefaultData and as relative file paths
	/// in LoadLocalData.
	/// </summary>
	const string PATH_PLAY_STAGE = "system_data/play_stage.json";
	const string PATH_SKILL = "system_data/skill.json";
	const string PATH_SHOP_ITEM = "system_data/shop_item.json";
	const string PATH_OPEN_RANKING = "system_data/open_ranking.json";
	const string PATH_LEAGUE = "system_data/league.json";
	const string PATH_KAKERA_VIEW = "system_data/kakera_view.json";
	const string PATH_GAME_CONFIG = "system_data/game_config.json";
	const string PATH_GAME_CONFIG_CONTRIBUTION = "system_data/game_config_contribution.json";
	const string PATH_GAME_CONFIG_SAKASAMA = "system_data/game_config_sakasama.json";
	const string PATH_GAME_CONFIG_PRACTICE = "system_data/game_config_practice.json";
	const string PATH_GAME_CONFIG_BATTLE_ITEM = "system_data/game_config_battle_item.json";
	/// <summary>
	/// Used only by LoadDefaultData; the character config has no local-file override.
	/// </summary>
	const string PATH_GAME_CONFIG_CHARCTER = "system_data/game_config_character.json";
	const string PATH_GAME_ENABLE_CHARACTER = "system_data/enable_chara.json";
	const string PATH_GACHA_CONFIG = "system_data/gacha_config.json";
	const string PATH_MODE_SELECT_CONFIG = "system_data/mode_select_config.json";
	const string PATH_VERIFICATION = "system_data/verification.json";
	const string PATH_VERIFICATION_SPRING_BONE = "system_data/verification_spring_bone.json";
	const string PATH_VERIFICATION_ASSET_LOADER = "system_data/verification_asset_loader.json";
	const string PATH_VERIFICATION_MISSION = "system_data/verification_mission.json";

	private IEnumerator coGetSystemData()
	{
		// Defer one frame so the handle is stored before coGet is reset below.
		yield return null;
		Result res = Result.Success;

		// Without Ea3 boot, nothing is fetched and the callbacks get Success with the current
		// data.
		if (CynebexInstance.isEa3Boot)
		{
			NetSystemData netSysData = new NetSystemData();
			// The delegate rejects data when the error flag is set or Check fails. In that case
			// the previous AllData and queryTimestamp stay in place.
			yield return netSysData.CoGetSystemData(delegate (SystemAllData _data, long _timestamp)
			{
				if (netSysData.isError || !Check(_data))
				{
					res = Result.Failed;
				}
				else
				{
					AllData = _data;
					queryTimestamp = _timestamp;
				}
			});

			// The season id comes from whichever league data is current after the step above, or 0
			// when there is none. The rank-up request is sent even if that step failed.
			int kRankingSuspendNo = 0;

			var league = League;
			if (league != null)
			{
				kRankingSuspendNo = league.season_id;
			}

			var callback = new CallbackReceiver<XrpcBase, GameGetRankUpData, object>();
			XrpcGameGetRankUpData.Request(kRankingSuspendNo, callback.Callback, null);
			yield return callback;
			// A rank-up error makes the whole fetch fail, even when new system data was already
			// accepted.
			if (callback.result1.Status.HasError())
			{
				res = Result.Failed;
			}
			else
			{
				MatchingRankUpData = callback.result2;
			}
		}

		// Callbacks run after coGet is cleared and before the timestamp is updated.
		Action<Result> callbacks = finishCallback;
		// Clearing the queue and the handle before invoking lets a callback call GetSystemData
		// again and start a fresh fetch, instead of joining this finished one.
		finishCallback = null;
		coGet = null;
		CallbackUtil.InvokeSafety(callbacks, res);

		// Only a successful fetch moves the timestamp, so LsatUpdateSpan keeps counting from the
		// last success.
		if (res == Result.Success)
		{
			timestamp = DateTimeOffset.UtcNow;
		}
	}

	private bool LoadLocalData<T>(ref T dst, string path) where T : class
	{
		// The target is overwritten only when the file exists. It reports true even when LoadJson
		// returned null, so a failed read leaves a null section for Check to reject.
		if (File.Exists(path))
		{
			Debug.Log("load " + path);
			dst = LoadJson<T>(path);
			return true;
		}
		return false;
	}

	private void LoadLocalData()
	{
		// The directory is resolved against the working directory. Starting from defaults means
		// any missing file falls back to the bundled value, and the set is committed only if Check
		// passes.
		if (!Directory.Exists("system_data"))
		{
			return;
		}
		SystemAllData data = new SystemAllData();
		LoadDefaultData(data);
		LoadLocalData(ref data.playStage, PATH_PLAY_STAGE);
		LoadLocalData(ref data.skill, PATH_SKILL);
		LoadLocalData(ref data.shopItem, PATH_SHOP_ITEM);
		LoadLocalData(ref data.openRanking, PATH_OPEN_RANKING);
		LoadLocalData(ref data.league, PATH_LEAGUE);
		LoadLocalData(ref data.kakeraView, PATH_KAKERA_VIEW);
		LoadLocalData(ref data.gameConfig, PATH_GAME_CONFIG);
		LoadLocalData(ref data.gameConfigContribution, PATH_GAME_CONFIG_CONTRIBUTION);
		LoadLocalData(ref data.gameConfigSakasama, PATH_GAME_CONFIG_SAKASAMA);
		LoadLocalData(ref data.gameConfigPractice, PATH_GAME_CONFIG_PRACTICE);
		LoadLocalData(ref data.gameConfigBattleItem, PATH_GAME_CONFIG_BATTLE_ITEM);
		LoadLocalData(ref data.enableCharacter, PATH_GAME_ENABLE_CHARACTER);
		LoadLocalData(ref data.gachaConfig, PATH_GACHA_CONFIG);
		LoadLocalData(ref data.modeSelectConfig, PATH_MODE_SELECT_CONFIG);
		LoadLocalData(ref data.verification, PATH_VERIFICATION);
		LoadLocalData(ref data.verificationSpringBone, PATH_VERIFICATION_SPRING_BONE);
		LoadLocalData(ref data.verificationAssetLoader, PATH_VERIFICATION_ASSET_LOADER);
		LoadLocalData(ref data.mission, PATH_VERIFICATION_MISSION);
		if (Check(data))
		{
			AllData = data;
		}
	}

	private void LoadDefaultData(SystemAllData data)
	{
		// open_ranking, league, gacha_config and enable_chara may be absent from Resources; every
		// other asset here is dereferenced without a null check.
		data.playStage = UnityEngine.JsonUtility.FromJson<SystemPlayStageData>(Resources.Load<TextAsset>(PATH_PLAY_STAGE).text);
		data.skill = UnityEngine.JsonUtility.FromJson<SystemSkillData>(Resources.Load<TextAsset>(PATH_SKILL).text);
		data.shopItem = UnityEngine.JsonUtility.FromJson<SystemShopItemData>(Resources.Load<TextAsset>(PATH_SHOP_ITEM).text);
		TextAsset textAsset = Resources.Load<TextAsset>(PATH_OPEN_RANKING);
		if (textAsset != null)
		{
			data.openRanking = UnityEngine.JsonUtility.FromJson<SystemOpenRankingData>(textAsset.text);
		}
		textAsset = Resources.Load<TextAsset>(PATH_LEAGUE);
		if (textAsset != null)
		{
			data.league = UnityEngine.JsonUtility.FromJson<SystemLeagueData>(textAsset.text);
		}
		data.kakeraView = UnityEngine.JsonUtility.FromJson<SystemKakeraViewData>(Resources.Load<TextAsset>(PATH_KAKERA_VIEW).text);
		data.gameConfig = UnityEngine.JsonUtility.FromJson<SystemGameConfigData>(Resources.Load<TextAsset>(PATH_GAME_CONFIG).text);
		data.gameConfigContribution = UnityEngine.JsonUtility.FromJson<SystemGameConfigContributionData>(Resources.Load<TextAsset>(PATH_GAME_CONFIG_CONTRIBUTION).text);
		data.gameConfigSakasama = UnityEngine.JsonUtility.FromJson<SystemGameConfigSakasamaData>(Resources.Load<TextAsset>(PATH_GAME_CONFIG_SAKASAMA).text);
		data.gameConfigPractice = UnityEngine.JsonUtility.FromJson<SystemGameConfigPracticeData>(Resources.Load<TextAsset>(PATH_GAME_CONFIG_PRACTICE).text);
		data.gameConfigBattleItem = UnityEngine.JsonUtility.FromJson<SystemGameConfigBattleItemData>(Resources.Load<TextAsset>(PATH_GAME_CONFIG_BATTLE_ITEM).text);
		data.gameConfigCharacter = UnityEngine.JsonUtility.FromJson<SystemGameConfigCharacterData>(Resources.Load<TextAsset>(PATH_GAME_CONFIG_CHARCTER).text);
		textAsset = Resources.Load<TextAsset>(PATH_GACHA_CONFIG);
		if (textAsset != null)
		{
			data.gachaConfig = UnityEngine.JsonUtility.FromJson<SystemGachaConfigData>(textAsset.text);
		}
		textAsset = Resources.Load<TextAsset>(PATH_GAME_ENABLE_CHARACTER);
		if (textAsset != null)
		{
			data.enableCharacter = UnityEngine.JsonUtility.FromJson<SystemEnableCharacter>(textAsset.text);
		}
		data.modeSelectConfig = UnityEngine.JsonUtility.FromJson<SystemModeSelectConfigData>(Resources.Load<TextAsset>(PATH_MODE_SELECT_CONFIG).text);
		data.verification = UnityEngine.JsonUtility.FromJson<SystemVerificationData>(Resources.Load<TextAsset>(PATH_VERIFICATION).text);
		data.verificationSpringBone = UnityEngine.JsonUtility.FromJson<SystemVerificationSpringBoneData>(Resources.Load<TextAsset>(PATH_VERIFICATION_SPRING_BONE).text);
		data.verificationAssetLoader = UnityEngine.JsonUtility.FromJson<SystemVerificationAssetLoaderData>(Resources.Load<TextAsset>(PATH_VERIFICATION_ASSET_LOADER).text);
		data.mission = UnityEngine.JsonUtility.FromJson<SystemMissionData>(Resources.Load<TextAsset>(PATH_VERIFICATION_MISSION).text);
		// This checks the AllData field rather than the data argument, and discards the result, so
		// it only logs problems.
		Check(AllData);
	}

	private T LoadJson<T>(string path) where T : class
	{
		try
		{
			using (FileStream fileStream = new FileStream(path, FileMode.Open))
			{
				int num = (int)fileStream.Length;
				byte[] bytes = new byte[num];
				// The whole file is read in a single Read call; a short read returns null instead
				// of parsing partial text.
				if (fileStream.Read(bytes, 0, num) != num)
				{
					return null;
				}
				return UnityEngine.JsonUtility.FromJson<T>(Encoding.UTF8.GetString(bytes));
			}
		}
		catch (IOException exception)
		{
			Debug.LogException(exception);
			return null;
		}
	}

	private static void AssertCheck(bool condition, ref bool ret, string message)
	{
		if (!condition)
		{
			Debug.LogError("SystemData check error [" + message + "]");
		}
		// ret only accumulates failure: conditions true, false, true move it from false to true
		// and keep it there.
		ret |= !condition;
	}

	private static bool Check(SystemAllData data)
	{
		// ret marks failure, so the method returns true only when no assertion failed. A thrown
		// exception stops checking early, and the verdict is whatever ret held at that moment.
		bool ret = false;
		try
		{
			AssertCheck(data != null, ref ret, "dataがnull");
			SystemPlayStageData systemPlayStageData = data.playStage;
			AssertCheck(systemPlayStageData != null, ref ret, "play_stageがnul");
			if (systemPlayStageData != null)
			{
				AssertCheck(systemPlayStageData.stage_data != null, ref ret, "play_stage.stage_dataがnull");
				for (int i = 0; i < systemPlayStageData.stage_data.Count; i++)
				{
					StageData stageData = systemPlayStageData.stage_data[i];
					AssertCheck(!string.IsNullOrEmpty(stageData.stage_id), ref ret, $"play_stage.stage_data.stage_id[{i}]がnull or empty");
					AssertCheck(stageData.stage_battleitem_list_id != null, ref ret, $"play_stage.stage_data.stage_battleitem_list_id[{i}]がnull");
					// Each stage must list exactly three battle-item ids.
					AssertCheck(stageData.stage_battleitem_list_id.Count == 3, ref ret, $"play_stage.stage_data.stage_battleitem_list_id[{i}]のCountが3ではない");
				}
				AssertCheck(!string.IsNullOrEmpty(systemPlayStageData.beginner_stage_id), ref ret, "play_stage.beginner_stage_idがnull or empty");
			}
			AssertCheck(data.skill != null, ref ret, "skillがnull");
			SystemShopItemData shopItem = data.shopItem;
			AssertCheck(shopItem != null, ref ret, "shop_itemがnull");
			if (shopItem != null)
			{
				AssertCheck(shopItem.itemId != null, ref ret, "shop_item.itemIdがnull");
				AssertCheck(shopItem.price != null, ref ret, "shop_item.priceがnull");
				// The item ids and prices are parallel lists paired by index, so their counts must
				// match; the same holds for the new_ lists below.
				AssertCheck(shopItem.itemId.Count == shopItem.price.Count, ref ret, $"shop_item.itemIdとshop_item.priceのCountが一致しない {shopItem.itemId.Count} {shopItem.price.Count}");
				AssertCheck(shopItem.new_item_id != null, ref ret, "shop_item.new_item_idがnull");
				AssertCheck(shopItem.new_price != null, ref ret, "shop_item.new_priceがnull");
				AssertCheck(shopItem.new_item_id.Count == shopItem.new_price.Count, ref ret, $"shop_item.new_item_idとshop_item.new_priceのCountが一致しない {shopItem.new_item_id.Count} {shopItem.new_price.Count}");
			}
			SystemKakeraViewData kakeraView = data.kakeraView;
			AssertCheck(kakeraView != null, ref ret, "kakera_viewがnull");
			if (kakeraView != null)
			{
				AssertCheck(kakeraView.chara_list != null, ref ret, "kakera_view.chara_listがnull");
			}
			// Sections not asserted here, such as league, gachaConfig, enableCharacter and
			// gameConfigCharacter, may still be null after a passing check.
			AssertCheck(data.gameConfig != null, ref ret, "game_config(0)がnull");
			AssertCheck(data.gameConfigContribution != null, ref ret, "game_config(contribution)がnull");
			AssertCheck(data.gameConfigSakasama != null, ref ret, "game_config(sakasama)がnull");
			AssertCheck(data.gameConfigPractice != null, ref ret, "game_config(practice)がnull");
			AssertCheck(data.gameConfigBattleItem != null, ref ret, "game_config(battle_item)がnull");
			AssertCheck(data.modeSelectConfig != null, ref ret, "mode_select_configがnull");
			AssertCheck(data.verification != null, ref ret, "verificationがnull");
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}
		return !ret;
	}
}
