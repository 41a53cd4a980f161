/*
 * Decides how many assist points a player earns when someone else kills an opponent of theirs. It
 * walks an ordered chain of conditions and returns the points of the first one that holds.
 * Per-player skill-assist timers live in ByPlayer records: SetActivateingSkill starts a 3-second
 * timer for two skill types, and OnServerFixiedUpdate counts them down by Time.deltaTime, so it
 * has to run every server physics step for a timer to expire. The checks read player units, the
 * key store, the item store and the buff store from the shared data stores. Boot-skill points come
 * from a separate fixed table keyed by skill type.
 */
using ChaseGame;
using System.Linq;
using UnityEngine;
using BattleBuffConstants = ChaseGame.BattleBuffConstants;

public class ServerAssistKillJudgement : IAssistKillJudgement
{
	// 現状ではサーバだけで処理すべき内容
	const float DISTANCE_JUDGE_NEAR = 10f;	// 近い距離と判定する距離
	const int GAIN_ASSIST_POINT_NEAR_ASSIST = 10;	// 近くにいたアシストのポイント
	const int GAIN_ASSIST_POINT_ABNORMALY_STATES_ASSIST = 10;	// 状態異常アシストのポイント
	const int GAIN_ASSIST_POINT_SKILL_ACTIVATING_ASSIST = 5;	// スキル発動アシストのポイント
	const int GAIN_ASSIST_POINT_ABILITY_BUFF_ASSIST = 5;	// 能力バフアシストのポイント
	const int GAIN_ASSIST_POINT_SKILL_ASSIST = 5;	// スキルアシストポイント

	const int GAIN_ASSIST_POINT_BOOT_SKILL_KURURU_AMORE_OVERDOSE_ASSIST = 8;	// ルルのアタック装着アシストポイント
	const int GAIN_ASSIST_POINT_BOOT_SKILL_PINE_PINEBOMB_ASSIST = 4;	// パインの箱なしの装着アシストポイント
	const int GAIN_ASSIST_POINT_BOOT_SKILL_MIYOMI_CHOKUREI_ASSIST = 4;	// ミヨミの箱なしの装着アシストポイント

	IGameMainDataStores gameMainDataStores;

	/// <summary>
	/// アシスト判定を計算するのに必要なデータ群
	/// </summary>
	ByPlayer[] byPlayers;
	public ServerAssistKillJudgement(IGameMainDataStores iGMDS)
	{
		gameMainDataStores = iGMDS;
		// One record per member, tagged 0 to n-1; an entry number outside that range finds no
		// record, and CalculateAssistKillPoint then returns 0.
		byPlayers = new ByPlayer[iGMDS.BattleTeamStore.Members.Length];
		for(int i = 0; i < byPlayers.Length; i++)
		{
			byPlayers[i] = new ByPlayer(i);
		}
	}

	public void Dispose()
	{
		gameMainDataStores = null;
	}

	public void OnServerFixiedUpdate()
	{
		foreach(var byPlayer in byPlayers)
		{
			// スキルアシストの残り時間を減らす
			if (byPlayer.skillAssistRemainTime > 0f)
			{
				// A timer may dip just below zero; IsAssistingTeamBySkill tests > 0, so that
				// counts as expired.
				byPlayer.skillAssistRemainTime -= Time.deltaTime;
			}
		}
	}

	/// <summary>
	/// The first condition that holds wins, so a player who is both near the victim and buffing the
	/// killer gets only the 10 near points. The near test uses 3D Rigidbody positions within 10
	/// units and counts only while the victim's team key store is not full.
	/// </summary>
	public int CalculateAssistKillPoint(int affecterEntryNumber, int killerEntryNumber, int killTargetEntryNumber)
	{
		int assistPoint = 0;	// アシストに与えるポイント
		int calcPoint = 0;	// 計算結果

		var root = gameMainDataStores.BattlePlayerUnitRoot;
		var masterKeyStore = gameMainDataStores.MasterKeyStore;

		// 最初にアシスト加点者のエントリ番号でプレイヤーデータを取得しておく
		var assister = root.BattlePlayerUnits?.FirstOrDefault(x => x != null && x.EntryNumber == affecterEntryNumber);
		// キルしたプレイヤーをエントリ番号から取得
		var killer = root.BattlePlayerUnits?.FirstOrDefault(x => x != null && x.EntryNumber == killerEntryNumber);
		// キルされた人をエントリ番号から取得
		var killTarget = root.BattlePlayerUnits?.FirstOrDefault(x => x != null && x.EntryNumber == killTargetEntryNumber);

		// 計算途中にアシスト人数などを記録する処理などで必要。なので最初に取得
		var byPlayer = byPlayers.FirstOrDefault(x => x.EntyNumber == affecterEntryNumber);

		// アシスト加点者、キルした人、キルされた人が見つからなかったら０
		// アシストに加点する人とキルした人が同じだったら、関係ないので０
		// アシスト加点者とキルされた人のチームが同じだったら、関係ないので０
		if (assister == null || killTarget == null || killer == null || byPlayer == null)
		{
			// Any missing unit or ByPlayer record gives 0.
			assistPoint = 0;
		}
		else if (affecterEntryNumber == killerEntryNumber || assister.TeamMember.Team == killTarget.TeamMember.Team)
		{
			// The killer themself, or a teammate of the victim, gets 0.
			assistPoint = 0;
		}
		// クリア判定前にまだハンター上限に達してないか
		else if (!masterKeyStore.IsFull(killTarget.TeamMember.Team) && IsNear(assister.Rigidbody.position, killTarget.Rigidbody.position, DISTANCE_JUDGE_NEAR))	// 近くにいたか
		{
			// 逃げ切る前にゲッターが近くにいたら(まだハンターの上限に達してなかったら)
			assistPoint = GAIN_ASSIST_POINT_NEAR_ASSIST;
		}
		else if (affecterEntryNumber == killTarget.Player.StateBehaviour.ShareData.changeStatesCondisionPlayerEntryNumber)	// 今回の状態異常をアタック装着でもらったか・キャラ入れ替わりでもらったか
		{
			// 今回倒されたきっかけの状態異常（ ニャキャりんネコ砂・ナメクジ・密着地雷 ）を
			// アシストがアタックブーツを装着して放ったら
			assistPoint = GAIN_ASSIST_POINT_ABNORMALY_STATES_ASSIST;
		}
		else if(byPlayer.IsAssistingTeamBySkill)	// スキルのアシストタイマー起動中か
		{
			// The timer started by SetActivateingSkill is still running.
			assistPoint = GAIN_ASSIST_POINT_SKILL_ACTIVATING_ASSIST;
		}
		else if(IsPossessItem(killTargetEntryNumber, affecterEntryNumber))	// キルされた人がアシストに地面に突き刺されたら
		{
			// The victim holds a PoisonBottle-type item that the assister sent; this scores the
			// same 5 points as the skill timer.
			assistPoint = GAIN_ASSIST_POINT_SKILL_ACTIVATING_ASSIST;
		}
		///////////////////////////////////////////////////////////////////////
		// スキル・デバフ設置後のアシストか    ルル、マスの足の速さ減らすデバフ
		else if ((calcPoint = CalcAssistPoint(affecterEntryNumber, killTargetEntryNumber, BattleBuffConstants.BuffSource.SKILL)) != 0)
		{
			// Buffs the assister placed on the victim with SKILL source; an enemy speed debuff
			// scores 5.
			assistPoint = calcPoint;
		}
		//////////////////////////////////////////////////////
		// スキル装着後のアシストか    ルル、マスの足の速さ増やすバフ
		else if((calcPoint = CalcAssistPoint(affecterEntryNumber, killerEntryNumber, BattleBuffConstants.BuffSource.SKILL)) != 0)
		{
			// Buffs the assister placed on the killer with SKILL source; a friendly dash boost
			// scores 2 and a common speed boost scores 5.
			assistPoint = calcPoint;
		}
		////////////////////
		// 能力バフが付与されたか
		else if(IsAffected(affecterEntryNumber, killerEntryNumber, BattleBuffConstants.BuffSource.ABILITY))
		{
			// Any ABILITY-source buff from the assister on the killer scores 5.
			assistPoint = GAIN_ASSIST_POINT_ABILITY_BUFF_ASSIST;
		}

		return assistPoint;
	}

	/// <summary>
	/// entryNumber is not used: Chokurei and PineBomb give 4, KururuAmoreOverdose gives 8, and
	/// every other type gives 0.
	/// </summary>
	public int CalculateBootSkillAssistPoint(int entryNumber, GameConstants.SkillType type)
	{
		switch(type)
		{
			case GameConstants.SkillType.Chokurei:
				return GAIN_ASSIST_POINT_BOOT_SKILL_MIYOMI_CHOKUREI_ASSIST;
			case GameConstants.SkillType.PineBomb:
				return GAIN_ASSIST_POINT_BOOT_SKILL_PINE_PINEBOMB_ASSIST;
			case GameConstants.SkillType.KururuAmoreOverdose:
				return GAIN_ASSIST_POINT_BOOT_SKILL_KURURU_AMORE_OVERDOSE_ASSIST;
			default:
				return 0;
		}
	}

	public void SetActivateingSkill(int entryNumber, GameConstants.SkillType type)
	{
		// An unknown entry number is ignored.
		var byPlayer = byPlayers.FirstOrDefault(x => x.EntyNumber == entryNumber);
		if(byPlayer == null)
		{
			return;
		}

		// Any other skill type sets 0, which cancels a timer already running for that player.
		float skillAssistTimeCount = 0f;
		switch(type)
		{
			case GameConstants.SkillType.Chokurei:
				skillAssistTimeCount = 3f;
				break;
			case GameConstants.SkillType.PineBomb:
				skillAssistTimeCount = 3f;
				break;
		}
		byPlayer.skillAssistRemainTime = skillAssistTimeCount;
	}

	bool IsNear(Vector3 pos1, Vector3 pos2, float distance)
	{
		// Squared comparison in 3D, height included, with an inclusive edge: a distance of 10 (100
		// squared) still counts as near.
		return (pos1 - pos2).sqrMagnitude <= distance * distance;
	}

	bool IsPossessItem(int target, int senderEntryNumber)
	{
		// Needs both a recorded sender and a possessed PoisonBottle before the sender is compared.
		var possessSenderEntryNumber = gameMainDataStores.ItemDataStore.GetSenderEntryNumber(target);
		var isPossesedBreak = gameMainDataStores.ItemDataStore.GetPlayerPossessItem(target) == (int)GameConstants.ItemType.PoisonBottle;
		if(!possessSenderEntryNumber.HasValue || !isPossesedBreak)
		{
			return false;
		}

		return (possessSenderEntryNumber.Value == senderEntryNumber);
	}

	bool IsAffected(int affecterEntryNumber, int targetEntryNumber, BattleBuffConstants.BuffSource source)
	{
		// Passing NONE as source matches a buff of any source from this actor.
		var effectInfo = gameMainDataStores.BattleBuffEffectStore.GetBuffList(targetEntryNumber).FirstOrDefault(x => x.ActorEntryNumber == affecterEntryNumber && (x.Source == source || source == BattleBuffConstants.BuffSource.NONE));
		return effectInfo != null;
	}

	int CalcAssistPoint(int affecterEntryNumber, int targetEntryNumber, BattleBuffConstants.BuffSource source)
	{
		// Unlike IsAffected, the source must match exactly; NONE is not treated as a wildcard
		// here.
		var effectInfos = gameMainDataStores.BattleBuffEffectStore.GetBuffList(targetEntryNumber).Where(x => x.ActorEntryNumber == affecterEntryNumber && x.Source == source);

		// Neither result is checked for null, so both entry numbers must exist among the units.
		var affecter = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits.FirstOrDefault(x => x != null && x.EntryNumber == affecterEntryNumber);
		var target = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits.FirstOrDefault(x => x != null && x.EntryNumber == targetEntryNumber);

		int point = 0;
		foreach (var effectInfo in effectInfos)
		{
			// The best single buff counts rather than the sum: a dash boost worth 2 and a common
			// boost worth 5 yield 5.
			int tmpPoint = CalcAssistPointBySkill(effectInfo, affecter.TeamMember.Team == target.TeamMember.Team);
			point = Mathf.Max(point, tmpPoint);
		}
		return point;
	}


	int ASSISTPOINT_COMMON_SPEED_BUFF = 5;
	int ASSISTPOINT_DASH_SPEED_BUFF = 2;
	int ASSISTPOINT_SPEED_DEBUFF = 5;
	int CalcAssistPointBySkill(IBattleBuffInfo info, bool isfriend)
	{
		int point = 0;
		// 効果対象
		if (info.Target == BattleBuffConstants.BuffTarget.MOVE_SPEED)
		{
			// Only MOVE_SPEED buffs score; BuffType is read as an EffectSpeedUpType value.
			switch ((BattleBuffConstants.EffectSpeedUpType)info.BuffType)
			{
				// 速度増加
				case BattleBuffConstants.EffectSpeedUpType.DASH_SPEED:
					// Scores a positive value on a teammate or a negative value on an opponent;
					// the reverse cases, and a value of 0, score 0.
					if (0 < info.Value && isfriend)       //ダッシュ加算
					{
						point = ASSISTPOINT_DASH_SPEED_BUFF;
					}
					else if (info.Value < 0 && !isfriend) // ダッシュデバフ
					{
						point = ASSISTPOINT_SPEED_DEBUFF;
					}
					break;
				// 速度増加(common)
				case BattleBuffConstants.EffectSpeedUpType.COMMON_SPEED:
				case BattleBuffConstants.EffectSpeedUpType.COMMON_SPEED_NON_ADD:
					if (0 < info.Value && isfriend)       //ダッシュと共有
					{
						point = ASSISTPOINT_COMMON_SPEED_BUFF;
					}
					else if (info.Value < 0 && !isfriend) // ダッシュと共有デバフ
					{
						point = ASSISTPOINT_SPEED_DEBUFF;
					}
					break;
				default:
					point = 0;
					break;
			}
		}
		return point;
	}

	/// <summary>
	/// アシストの判定をするために、ほとんどの移動系はないので自分が実装
	/// </summary>
	class ByPlayer
	{
		/// <summary>
		/// プレイヤーのエントリ番号
		/// </summary>
		public int EntyNumber { get; private set; }

		/// <summary>
		/// タイマー起動しているなら trueになる
		/// </summary>
		public bool IsAssistingTeamBySkill { get { return skillAssistRemainTime > 0f; } }

		/// <summary>
		/// スキルのアシストタイマー起動中の時間
		/// </summary>
		public float skillAssistRemainTime = 0f;

		/// <summary>
		/// The timer starts at zero, so the player is not assisting until SetActivateingSkill runs.
		/// </summary>
		public ByPlayer(int entryNumber)
		{
			EntyNumber = entryNumber;
			skillAssistRemainTime = 0f;
		}
	}
}
